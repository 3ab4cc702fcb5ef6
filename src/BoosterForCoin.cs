/*
 * A store booster priced in coins. Its label shows the price, and when the player reaches it a
 * purchase dialog opens. The dialog's result decides whether the base booster effect applies and
 * the booster is destroyed.
 */
using UnityEngine;

public class BoosterForCoin : StoreBooster
{
	//<summary>
	//Loads data
	//</summary>
    public override void Load(AbstractObject.ObjectType type, int price = 0)
    {
        base.Load(type, price);
        CreateLabel(Price.ToString(), Palette.MoneyGreen);
    }

    /// <summary>
    /// Opens window to buy object
    /// </summary>
    public override void InteractWith(AbstractObject obj)
    {
        if (obj is Player)
        {
            DialogHandler _DialogHandler = new DialogHandler((result) =>
            {
                if (result == DialogResult.Cancel)
                    return;
                if (result == DialogResult.Negative)
                {
                    // A Negative result is the coin purchase; if the player lacks coins the
                    // handler returns and nothing changes.
                    if (GameData.Instance.Coins < Price)
                        return;
                    GameData.Instance.Coins -= Price;
                }
                // Any other result that is not Cancel reaches this point without deducting coins.
                base.InteractWith(obj);
                Object.Destroy(gameObject);
            });
            PurchaseDialog _dialog = PurchaseDialog.CreateDialog(Title, Description, Icon, _DialogHandler, true, VideoOfferButton.Create(Vector2.zero, InAppOfferFlags.Autoload).Button, null, new Color(0.05f, 0.65f, 0.458f));
            _dialog.ButtonTwo.Load(string.Empty, DialogButton.Type.Coins, "button_blue", Price);
            Alpha.SceneController.Instance.DialogsPool.ShowDialog(_dialog);
        }
    }
}
