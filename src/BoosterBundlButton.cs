/*
 * Shows a tappable boosters-bundle sprite that opens the bundle purchase dialog; a positive dialog
 * result records the purchase, turns off ads and fades the button out while detaching its tap
 * handler.
 */
using System;
using UnityEngine;
using TouchScript.Gestures;
using Event = Alpha.Event;
using Alpha;

public class BoosterBundlButton : ActionWrapper
{
	private KSprite _bundleSprite;
    TapGesture tap;

	public BoosterBundlButton(){
	}

	protected void Awake()
	{
		_bundleSprite = new GameObject("bundleButton").AddComponent<KSprite>();
		_bundleSprite.Load("Atlases/Dialogs Data/Dialogs", "boostersBundle");
		_bundleSprite.transform.parent = this.transform;
		_bundleSprite.Scale = new Vector3(0.65f, 0.65f, 1f); 
		_bundleSprite.Position = new Vector3(-25f, 50f);
		BoxCollider2D collider = _bundleSprite.gameObject.AddComponent<BoxCollider2D> ();
        tap = _bundleSprite.gameObject.AddComponent<TapGesture>();
        tap.Tapped += tappedHandler;
		                                   
	}


    void tappedHandler(object sender, EventArgs e)
    {
        DialogHandler onClose = delegate(DialogResult dialogResult) {
            if (dialogResult == DialogResult.Positive)
            {
                GameData.Instance.BoosterBandleBoughted = true;
                Help.DisableAds();
                // With the handler detached, later taps on the faded sprite no longer open the
                // dialog.
                tap.Tapped -= tappedHandler;
                _bundleSprite.RunAction(new ActionOpacityTo(0f, 0.1f));
            }
        };

        
        // The sale variant is chosen when Sessions modulo 10 is 5, e.g. sessions 5, 15 or 25;
        // session 16 gives the regular offer.
        var offer = GameData.Instance.Sessions % 10 == 5 ? true : false;
        var dialog = PurchaseDialog.CreateBoostersBundleOffer(offer, onClose);
        SceneController.Instance.DialogsPool.ShowDialog(dialog);
    }
}
