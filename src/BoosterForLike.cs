/*
 * A store booster marked with an "f" label. When the player touches it, it opens a page through
 * Help, records IsLiked and then removes itself.
 */
using UnityEngine;

public class BoosterForLike : StoreBooster
{
    override public void Load(AbstractObject.ObjectType type, int price = 0)
    {
        base.Load(type, price);
        CreateLabel("f", Palette.Facebook);
    }

    override public void InteractWith(AbstractObject obj)
    {
        // Contact from anything other than the player does nothing.
        if (obj is Player)
        {
            Help.OpenIxlariaFbPage();
            GameData.Instance.IsLiked = true;
            base.InteractWith(obj);
            Destroy(gameObject);
        }
    }
}
