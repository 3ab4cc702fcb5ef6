/*
 * Builds the animated offer dialogs: a coloured background, spinning rays behind an icon, a title,
 * body text, a close button and one or two action buttons stacked below. CreateDialog stores the
 * button-count flag in a static field before adding the component, because Load and
 * CreateBackground read that field rather than a parameter. Buttons that carry a GameOffer close
 * the dialog only when the offer is accepted. Plain buttons close it on press, the first with
 * Positive and the second with Negative. Preset factories build the piggy, boosters-bundle and
 * rate-it dialogs, and the sale variants add a marker.
 */
using System;
using UnityEngine;
using Alpha;
using ralnoBex.InAppPurchases;
using ralnoBex;

public class PurchaseDialog: BaseAnimationDialog {

    public const int TOP_BOTTON_MARGIN = 120;
	public const int LEFT_RIGHT_MARGIN = 45;
	/// <summary>
	/// Shared by every instance; only the latest CreateDialog call sets it.
	/// </summary>
	protected static bool _isBothButtons = true;
	
	public KText Title;
	public KSpriteButton CloseButton;

	protected Mesh _back;
	protected KSprite _art;
	protected KText _text;
	protected KSprite _radialRays;

	public DialogButton ButtonOne;
	public DialogButton ButtonTwo;

	protected GameOffer _offer1	= null;
	protected GameOffer _offer2	= null;

	public override Vector2 Size {
		get { return _back.bounds.size; }
	}

	/// <summary>
	/// With no buttons passed, Load creates bare DialogButtons; CreateRateItDialog loads its first
	/// button's label after creation.
	/// </summary>
	public static PurchaseDialog CreateDialog(string title, string text, string icon, DialogHandler onClose, bool bothButtons = true, Color? backColour = null) {
		_isBothButtons = bothButtons;
		PurchaseDialog dialog = (new GameObject(title)).AddComponent<PurchaseDialog>();
		dialog.Load(title, icon, text, null, null, backColour);
		if (onClose != null) {
			dialog.OnCloseHandler += onClose;
		}
		return dialog;
	}
	/// <summary>
	/// Supplied buttons are reparented and positioned by Load; null for either falls back to a new
	/// DialogButton.
	/// </summary>
	public static PurchaseDialog CreateDialog(string title, string text, string icon, DialogHandler onClose, bool bothButtons = true, DialogButton button1 = null, DialogButton button2 = null, Color? backColour = null) {
        _isBothButtons = bothButtons;
        PurchaseDialog dialog = (new GameObject(title)).AddComponent<PurchaseDialog>();
        dialog.Load(title, icon, text, button1, button2, backColour);
        if (onClose != null) {
            dialog.OnCloseHandler += onClose;
        }
        return dialog;
    }

	public static PurchaseDialog CreatePiggyOffer(bool sale = false, DialogHandler onClose = null) {

		PurchaseDialog dialog = null;
		if (sale) {
			// The sale variant passes both the sale and the regular product with the Save50 flag,
			// and false for bothButtons so only one button is made. It then adds the SALE marker.
			dialog = CreateDialog(Help.GetText("Booster.Pig.Title"), Help.GetText("Booster.Pig.Description"), "pig", onClose, false, 
				InAppOfferButton.Create(uxAssembly.Instance.IapPiggySale, uxIapProductType.NotConsumable, uxAssembly.Instance.IapPiggy,
					                    Vector2.zero,
										InAppOfferFlags.Autoload | InAppOfferFlags.Save50).Button,
                                     null, new Color32 (15, 187, 1, 255));
			dialog.CreateSaleMarker();
		} else {
			
			dialog = CreateDialog(Help.GetText("Booster.Pig.Title"), Help.GetText("Booster.Pig.Description"), "pig", onClose, false,
				InAppOfferButton.Create(uxAssembly.Instance.IapPiggy, uxIapProductType.NotConsumable, null,
					                    Vector2.zero,
               							InAppOfferFlags.Autoload).Button,
				null,
                new Color(237f/255f, 27f/255f, 92f/255f));
		}
		return dialog;
	}

    public static PurchaseDialog CreateBoostersBundleOffer(bool sale = false, DialogHandler onClose = null) {

        PurchaseDialog dialog = null;
        if (sale) {
            // Same structure as the piggy offer, but the bundle product is consumable, so it can
            // be bought again.
            dialog = CreateDialog("POWERFUL BOX!", "21 BOOSTERS!", "boostersBundle", onClose, false,
                InAppOfferButton.Create(uxAssembly.Instance.IapBoostersBundleSale, uxIapProductType.Consumable, uxAssembly.Instance.IapBoostersBundle,
                    Vector2.zero,
                    InAppOfferFlags.Autoload | InAppOfferFlags.Save50).Button,
                null, new Color32(15, 187, 1, 255));
            dialog.CreateSaleMarker();
        } else {

            dialog = CreateDialog("POWERFUL BOX!", "21 BOOSTERS!", "boostersBundle", onClose, false,
                InAppOfferButton.Create(uxAssembly.Instance.IapBoostersBundle, uxIapProductType.Consumable, null,
                    Vector2.zero,
                    InAppOfferFlags.Autoload).Button,
                null,
                new Color(237f / 255f, 27f / 255f, 92f / 255f));
        }
        return dialog;
    }

    public static PurchaseDialog CreateRateItDialog(DialogHandler onClose = null) {
        // The Color32 argument binds to the six-parameter overload, where it fills backColour;
        // only ButtonOne exists because bothButtons is false.
        var dialog = CreateDialog(Help.GetText("RateIt.Title"), Help.GetText("RateIt.Description"), "BigStar", onClose, false,
                                 new Color32(204, 0, 255, 255));
        dialog.ButtonOne.Load(Help.GetText("RateIt.RateButton.Text"), DialogButton.Type.Simple, "button_blue");
        return dialog;
    }

	protected virtual void Load(string title, string icon, string text, DialogButton button1, DialogButton button2, Color? backColour) {

		gameObject.layer = Help.UI_LAYER;
		
		CreateBackground(backColour);
		// Horizontal centre of the background; the widgets below are centred on it.
		float left_x = _back.bounds.min.x + _back.bounds.size.x / 2;

		_radialRays = (new GameObject("Rays")).AddComponent<KSprite>();
		_radialRays.transform.parent = transform;
		_radialRays.gameObject.layer = Help.UI_LAYER;
		_radialRays.Load(
			"Atlases/Dialogs Data/Dialogs",
			"RadialRays"
		);
		// The rays' centre is half their height below the background top, so their top meets the
		// top edge; the art shares that centre at a z lower by 0.1.
		_radialRays.Position = new Vector3(left_x, _back.bounds.max.y - _radialRays.Size.y / 2, -1);
        _radialRays.RunAction(new Alpha.ActionRepeatForever(new ActionRotateBy(new Vector3(0, 0, -10), 1)));
		
		_art = (new GameObject("Art")).AddComponent<KSprite>();
		_art.transform.parent = transform;
		_art.gameObject.layer = Help.UI_LAYER;
		_art.Load(
			"Atlases/Dialogs Data/Dialogs",
			icon
		);
		_art.Position = _radialRays.Position + new Vector3(0, 0, -0.1f);

		Title = (new GameObject("Title")).AddComponent<KText>();
		Title.FontPath = "Fonts/MACHIN-3";
		Title.FontSize = 55;
		Title.Color = new Color(0.96f, 1f, 0.52f);
		Title.Text = title;
		Title.Load();
		Title.transform.parent = transform;
		Title.gameObject.layer = Help.UI_LAYER;
		// Vertical chain: the title is 200 below the art, the text 70 below the title, ButtonOne
		// 120 below the text and ButtonTwo 120 below ButtonOne.
		Title.Position = _art.Position + new Vector3(0, -200, -0.1f);

		_text = (new GameObject("Text")).AddComponent<KText>();
		_text.FontPath = "Fonts/MACHIN-3";
		_text.FontSize = 33;
		_text.Color = Color.white;
        _text.SpacingY = 30;
        // The text wraps at 60 narrower than the background.
        _text.MaxWidth = _back.bounds.size.x - 60;
		_text.Text = text;
		_text.Load();
		_text.gameObject.layer = Help.UI_LAYER;
		_text.transform.parent = transform;
		_text.Position = Title.Position + new Vector3(0, -70, -0.1f);

		CloseButton = (new GameObject("CloseButton")).AddComponent<KSpriteButton>();
		CloseButton.transform.parent = transform;
		CloseButton.gameObject.layer = Help.UI_LAYER;
		CloseButton.SortingOrder = 1;
		CloseButton.CollectionPath = "Atlases/Dialogs Data/Dialogs";
		CloseButton.NormalSpritePath = "CloseButton";
		CloseButton.NormalColor = Palette.FreeYellow;
		CloseButton.Load();
		CloseButton.Position = new Vector3(_back.bounds.max.x - CloseButton.Size.x, _back.bounds.max.y - CloseButton.Size.y, -1);
		CloseButton.OnPressed += (object sender, System.EventArgs e) => { OnCloseHandler(DefaultCloseAnswer); };
		
		ButtonOne = ((button1 != null) ? button1 : (new GameObject("ButtonOne")).AddComponent<DialogButton>());
		ButtonOne.transform.parent = transform;
		ButtonOne.Position = new Vector3(left_x, _text.Position.y - TOP_BOTTON_MARGIN, -1);

		// A supplied offer button carries its own GameOffer, and its layer is set through the
		// offer. The dialog closes with Positive only on Accepted, so other results leave it open.
		_offer1 = ButtonOne.GetComponent<GameOffer>();
		if (_offer1 != null) {
			_offer1.Layer = Help.UI_LAYER;
			_offer1.OfferResult += delegate(GameOffer sender, GameOfferResultCode result) {
				if (result == GameOfferResultCode.Accepted) {
					OnCloseHandler(DialogResult.Positive);
				}
			};
		} else {
			ButtonOne.gameObject.layer = Help.UI_LAYER;
			ButtonOne.SortingOrder = 1;
			ButtonOne.OnPressed += (object sender, System.EventArgs e) => { OnCloseHandler(DialogResult.Positive); };
		}

		// ButtonTwo is created only when the static flag is set; otherwise it stays null.
		if (_isBothButtons) {
			ButtonTwo = ((button2 != null) ? button2 : (new GameObject("ButtonTwo")).AddComponent<DialogButton>());
			ButtonTwo.transform.parent = transform;
			ButtonTwo.Position = ButtonOne.Position + new Vector3(0, -120, 0);

			_offer2 = ButtonTwo.GetComponent<GameOffer>();
			if (_offer2 != null) {
				_offer2.Layer = Help.UI_LAYER;
				// An accepted second offer closes with Negative, matching the plain second button.
				_offer2.OfferResult += delegate(GameOffer sender, GameOfferResultCode result) {
					if (result == GameOfferResultCode.Accepted) {
						OnCloseHandler(DialogResult.Negative);
					}
				};
			} else {
				ButtonTwo.gameObject.layer = Help.UI_LAYER;
				ButtonTwo.SortingOrder = 1;
				ButtonTwo.OnPressed += (object sender, System.EventArgs e) => { OnCloseHandler(DialogResult.Negative); };
			}
		}
	}
	
	private void CreateBackground(Color? backColour) {
		
		// Height shrinks by rows times 120: by 240 with both buttons and by 348 with one. For
		// example, a screen height of 1136 gives 896 or 788.
		float rows = _isBothButtons ? 2f : 2.9f;
		Vector2 size = new Vector2(Help.ScreenSize.x - 90, Help.ScreenSize.y - rows * TOP_BOTTON_MARGIN);
		// A null backColour falls back to white.
		Color color = !backColour.HasValue ? Color.white : backColour.Value;
		RectMesh rm = gameObject.AddComponent<RectMesh>();
		rm.Build(size, color);
		_back = rm.Mesh;
	}

	/// <summary>
	/// Has to run after Load, since it reads _back for placement.
	/// </summary>
	private void CreateSaleMarker() {
		RectMesh r = (new GameObject("Sale")).AddComponent<RectMesh>();
		KText t = (new GameObject("Text")).AddComponent<KText>();
		t.FontPath = "Fonts/MACHIN-3";
		t.FontSize = 60;
		t.Color = new Color32(255, 85, 0, 255);
		t.Text = "SALE";
		t.Load();
		t.gameObject.layer = Help.UI_LAYER;
		t.transform.parent = r.transform;
		t.transform.localPosition = new Vector3(0, 0, -0.1f);
		Vector2 size = t.Size;
		size.x *= 1.4f;
		// The badge is 1.4 times the text width, with a height of 0.8 of that width; text 100 wide
		// gives a 140 by 112 badge.
		size.y = size.x * 0.8f;
		r.Build(size, new Color32(235, 227, 0, 255));
		r.gameObject.layer = Help.UI_LAYER;
		r.transform.parent = transform;
		r.transform.localRotation = Quaternion.Euler(0, 0, 30);
		// Tilted 30 degrees and placed 60 right of the left edge and 30 below the top, since min.y
		// plus the height is the top.
		r.transform.localPosition = new Vector3(_back.bounds.min.x + 60, _back.bounds.min.y + _back.bounds.size.y - 30, -0.1f);
	}

	public KText Text {
		get { return _text; }
	}

	public override System.Action OnBackButtonPressed {
		// Returns null while either offer is in progress, taking away the back action
		// mid-purchase.
		get { return ((_offer1 != null) && _offer1.IsInProgress) || ((_offer2 != null) && _offer2.IsInProgress) ? null : base.OnBackButtonPressed; }
	}
}
