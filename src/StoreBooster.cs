/*
 * A collectable booster with a price. Load passes false to the base loader and stores the price,
 * which defaults to 0. CreateLabel adds a floating text label that bobs 20 units up and down, a
 * second each way.
 */
using Alpha;

using UnityEngine;

public class StoreBooster : CollectableBooster
{
	public int Price;

	public virtual void Load(ObjectType type, int price = 0)
	{
		base.Load(type, false);
		Price = price;
	}

    protected virtual void CreateLabel(string text, Color color)
    {
        KSpriteButton labelSprite = new GameObject("Label").AddComponent<KSpriteButton>();
        labelSprite.CollectionPath = "Atlases/Objects Data/Objects";
        labelSprite.NormalSpritePath = "label";
        labelSprite.FontPath = "Fonts/MACHIN-3";
        labelSprite.FontSize = 35;
        labelSprite.TextOffsetX = 1;
        labelSprite.TextOffsetY = 5;
        labelSprite.Text = text;
        labelSprite.Color = color;
        labelSprite.NormalColor = color;
        labelSprite.enabled = false;
        labelSprite.Load();
        labelSprite.transform.SetParent(this.transform);
        // The label sits its own height plus 35 units above the booster and, as a child, moves
        // with it.
        labelSprite.transform.localPosition = new Vector3(0, labelSprite.Size.y + 35, 0);
        labelSprite.RunAction(new ActionRepeatForever(new ActionSequence(new ActionPositionBy(new Vector3(0, 20, 0), 1), new ActionPositionBy(new Vector3(0, -20, 0), 1))));
    }
}
