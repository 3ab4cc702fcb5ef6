/*
 * Turns an in-app offer into a tappable price button. Awake attaches a DialogButton: a press buys
 * the product once price data is loaded, and otherwise asks for the data again. Load may add a
 * crossed-out old price, then lets the base offer store the size and request product data. While a
 * request is pending, the button is disabled and shows a spinner. The response writes the prices
 * before unlocking the button. A purchase result plays a sound on success or slides in an error
 * banner on rejection.
 */
using System;
using UnityEngine;
using ralnoBex.InAppPurchases;

public class InAppOfferButton : InAppOffer
{
    private DialogButton _button;
    private OldPriceLabel _oldPriceLabel;
    private UIWaitingIndicator _indicator;

    public InAppOfferButton() { } // required for NGUI


    /// <summary>
    /// Creates an in app offer button
    /// </summary>
    /// <param name="productId">Product identifier</param>
    /// <param name="ptype">Product type</param>
    /// <param name="additionalProductId">Product identifier of an additional product for saving money offers</param>
    /// <param name="size">Set button size (if it is not specified the standart button size will be used)</param>
    /// <param name="flags">Flasg of the behavior</param>
    /// <returns></returns>
    public static InAppOfferButton Create(string productId, uxIapProductType ptype, string additionalProductId, Vector2 size, InAppOfferFlags flags = InAppOfferFlags.Autoload)
    {
        // AddComponent runs Awake immediately, so the DialogButton exists before Load parents the
        // old price label to it.
        var offer = new GameObject("InAppOfferButton").AddComponent<InAppOfferButton>();
        uxIapProduct additionalProduct = null;
        if (!string.IsNullOrEmpty(additionalProductId))
        {
            additionalProduct = new uxIapProduct(additionalProductId, ptype);
        }
        offer.Load(new uxIapProduct(productId, ptype), additionalProduct, size, flags);

        return offer;
    }


    protected override void Awake()
    {
        base.Awake();

        _button = gameObject.AddComponent<DialogButton>();
        _button.Layer = Help.UI_LAYER;
        _button.Load(string.Empty, DialogButton.Type.Present, "button_blue");
        _button.OnPressed += (sender, args) => {
            // Requesting again lets a later tap recover after a failed load left the price as N/A.
            if (HasProductInfo)
            {
                Purchase();
            }
            else
            {
                RequestProductsData();
            }
        };
    }


    /// <summary>
    /// Load the specified product, additionalProduct and size.
    /// </summary>
    /// <param name="product">Product.</param>
    /// <param name="additionalProduct">Additional product.</param>
    /// <param name="size">Size.</param>
    /// <param name="flags">Flags</param>
    public override void Load(uxIapProduct product, uxIapProduct additionalProduct, Vector2 size, InAppOfferFlags flags)
    {
        // The label is created before base.Load because that call can answer synchronously. In
        // all-free mode, SetProductAsFree runs OnProductsDataResponse at once, and that response
        // writes this label's text.
        if ((flags & InAppOfferFlags.Save50) != 0)
        {
            _oldPriceLabel = new GameObject("OldPrice").AddComponent<OldPriceLabel>();
            _oldPriceLabel.FontPath = "Fonts/MACHIN-3";
            _oldPriceLabel.FontSize = 50;
            _oldPriceLabel.Color = Color.black;
            // This runs before the label's Load, so its resize step finds no line yet and returns
            // early.
            _oldPriceLabel.Text = string.Empty;
            _oldPriceLabel.Load();
            _oldPriceLabel.transform.parent = _button.transform;
        }

        base.Load(product, additionalProduct, size, flags);

        // Runs after base.Load so the button picks up the final _size, including a zero size
        // replaced by OfferDefaultSize.
        UpdateView();
    }


    /// <summary>
    /// Gets the button.
    /// </summary>
    public DialogButton Button
    {
        get
        {
            return _button;
        }
    }


    protected override void UpdateView()
    {
        _button.Size = _size;

        if (_oldPriceLabel != null)
        {
            // Places the label's centre a quarter of the width left of centre, on the button's top
            // edge, in front of it. A 200 by 80 button gives (-50, 40, -0.5).
            _oldPriceLabel.transform.localPosition = new Vector3(-_button.Size.x * 0.25f, _button.Size.y * 0.5f, -0.5f);
        }
    }


    public override Vector2 Size
    {
        get
        {
            return base.Size;
        }

        set
        {
            base.Size = value;
            UpdateView();
        }
    }


    protected override void LockInterface()
    {
        // The indicator doubles as the locked flag, so a second call while locked does nothing.
        if (_indicator != null)
        { // it's already disabled
            return;
        }

        _button.State = KButton.States.Disabled;
        _button.Label.gameObject.SetActive(false);

        _indicator = (new GameObject("Waiting")).AddComponent<UIWaitingIndicator>();
        _indicator.LayerId = Layer;
        _indicator.transform.parent = _button.transform;
        _indicator.transform.localPosition = new Vector3(0, -8f, -0.1f);
        _indicator.transform.localScale = new Vector3(1, 1, 1);
        _indicator.Color = new Color(0, 0, 0, 1);
    }


    protected override void UnlockInterface()
    {
        if (_indicator == null)
        { // it's already enabled
            return;
        }

        _button.State = KButton.States.Normal;
        UnityEngine.Object.Destroy(_indicator.gameObject); // raises OnDestroy(), so, thus we have removed fade-out clip;
        _indicator = null;
        _button.Label.gameObject.SetActive(true);
    }


    protected override void OnProductsDataResponse(object sender, IapEventArgs args)
    {
        base.OnProductsDataResponse(sender, args);

        // Shows "Free" in all-free mode, "N/A" after a failed request, and otherwise the store's
        // formatted price.
        _button.Text = _product.FormattedPrice;

        if (_oldPriceLabel != null)
        {
            if (AdditionalProduct != null)
            {
                // The additional product's price becomes the struck-through old price. Unlike the
                // main price, it is not replaced by N/A on failure.
                _oldPriceLabel.Text = _additionalProduct.FormattedPrice;
            }
            else
            {
                _oldPriceLabel.Text = string.Empty;
            }
        }
    }


    protected override void OnOfferResult(GameOfferResultCode result)
    {
        if (result == GameOfferResultCode.Accepted)
        {
            // InAppOffer.OnPurchaseResponse plays PurchaseSfx after this returns, so a successful
            // purchase plays both clips.
            SoundManager.Instance.PlaySfx(Audio.BoosterBoughtSfx);
        }
        else if (result == GameOfferResultCode.Rejected)
        {
            ShowPopupMessage();
        }

        base.OnOfferResult(result);
    }

    public static void ShowPopupMessage(string message = null)
    {
        if (message == null)
        {
            message = "It is not possible to fulfill the request. Please try again later.";
        }

        // Builds a banner as wide as the screen and 80 units tall: a colored background quad with
        // centred white text, all on layer 9.
        var rootObj = new GameObject("Message").AddComponent<KGUI>();
        rootObj.gameObject.layer = 9;
        rootObj.Size = new UnityEngine.Vector2(Help.ScreenSize.x, 80);

        var backRect = new GameObject("Message").AddComponent<RectMesh>();
        backRect.gameObject.layer = 9;
        backRect.Build(rootObj.Size, new Color32(73, 16, 67, 255));
        backRect.transform.parent = rootObj.transform;
        backRect.transform.localPosition = Vector3.zero;

        var text = new GameObject("Text").AddComponent<KText>();
        text.gameObject.layer = 9;
        text.transform.parent = rootObj.transform;
        text.transform.localPosition = new Vector3(0, 0, -0.1f);
        text.FontPath = "Fonts/MACHIN-3";
        text.FontSize = 22;
        text.Color = Color.white;
        text.Text = message;

        // display it :)
        var pos = Help.ScreenCenter;
        // The banner's centre sits 40 above the top of the target screen, so its lower edge lines
        // up with that top edge.
        pos.y = Help.TargetScreenSize.y + rootObj.Size.y / 2;
        pos.z = -1f;
        // After placement, the banner slides down 80 over 0.5 s, stays 3 s, slides back up over
        // 0.5 s and destroys itself, about 4 s in all.
        rootObj.transform.localPosition = pos;

        // animate it
        rootObj.RunAction(new Alpha.ActionSequence(
            new Alpha.ActionEaseExponentialOut(new Alpha.ActionPositionBy(new Vector3(0, -rootObj.Size.y, 0), 0.5f)),
            new Alpha.ActionDelay(3),
            new Alpha.ActionEaseExponentialIn(new Alpha.ActionPositionBy(new Vector3(0, rootObj.Size.y, 0), 0.5f)),
            new Alpha.ActionDestroy(rootObj.gameObject)
        ));
    }
}
