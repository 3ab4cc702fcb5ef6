using System;
using UnityEngine;
using ralnoBex.InAppPurchases;

/// <summary>
/// In-app offer.
/// </summary>
public class InAppOffer : GameOffer
{
    protected uxIapProduct _product;
    protected uxIapProduct _additionalProduct;

    private bool _hasProductInfo;

    /// <summary>
    /// Initializes a new instance of the <see cref="InAppOffer"/> class.
    /// </summary>
    public InAppOffer()
    { // required for NGUI
    }


    /// <summary>
    /// Creates an in-app offer for the specified product.
    /// </summary>
    /// <param name="productId">Product identifier.</param>
    /// <param name="ptype">Product type.</param>
    /// <param name="additionalProductId">Product identifier of an additional product.</param>
    /// <param name="flags">Flags of the behavior.</param>
    public static InAppOffer Create(string productId, uxIapProductType ptype, string additionalProductId = null, InAppOfferFlags flags = InAppOfferFlags.Autoload)
    {
        var offer = new GameObject("InAppOffer").AddComponent<InAppOffer>();
        uxIapProduct additionalProduct = null;
        if (!string.IsNullOrEmpty(additionalProductId))
        {
            additionalProduct = new uxIapProduct(additionalProductId, ptype);
        }
        offer.Load(new uxIapProduct(productId, ptype), additionalProduct, Vector2.zero, flags);

        return offer;
    }


    public override int Layer
    {
        get
        { // must be override to make childs the same layer. use this method to set them
            return gameObject.layer;
        }

        set
        { // we use this method rather because we want set childs to the same layer too
            Alpha.RuntimeTools.SetLayer(gameObject, value, true);
        }
    }


    /// <summary>
    /// Gets the product info.
    /// </summary>
    public uxIapProduct Product
    {
        get
        {
            return _product;
        }
    }


    /// <summary>
    /// Gets the additional product info.
    /// </summary>
    public uxIapProduct AdditionalProduct
    {
        get
        {
            return _additionalProduct;
        }
    }


    /// <summary>
    /// Gets a value indicating whether this instance has loaded product info.
    /// </summary>
    public bool HasProductInfo
    {
        get
        {
            return _hasProductInfo;
        }
    }


    /// <summary>
    /// Should not be used. Call Load(...) rather
    /// </summary>
    public override void Load()
    {
        throw new NotSupportedException(); // call Load(...) rather
    }


    /// <summary>
    /// Load the specified product, additionalProduct and size.
    /// </summary>
    /// <param name="product">Product.</param>
    /// <param name="additionalProduct">Additional product.</param>
    /// <param name="size">Size.</param>
    public virtual void Load(uxIapProduct product, uxIapProduct additionalProduct, Vector2 size, InAppOfferFlags flags)
    {
        if (size == Vector2.zero)
        {
            size = OfferDefaultSize;
        }

        _size = size;
        _product = product;
        _additionalProduct = additionalProduct;

        if ((flags & InAppOfferFlags.Autoload) != 0)
        {
            RequestProductsData();
        }

        _isLoaded = true;
    }


    /// <summary>
    /// Request product data in abundle. Use enableObject/disableObject for process control in offer components.
    /// </summary>
    /// <param name="offers">Offer to be loaded</param>
    public static void RequestProductsInfo(params InAppOffer[] offers)
    {
        if (GameOffer.IsAllForFree)
        {
            for (int i = 0; i < offers.Length; ++i)
            {
                offers[i].SetProductAsFree();
            }

            return;
        }

        var products = new uxIapProduct[offers.Length];
        for (int i = 0; i < offers.Length; ++i)
        {
            products[i] = offers[i].Product;
            offers[i].LockInterface();
        }

        uxIapManager.Instance.RequestProductsData(products, (sender, args) =>
            {
                for (int i = 0; i < offers.Length; ++i)
                {
                    var success = false;
                    if (args.IsSucceeded)
                    {
                        success = (offers[i].Product.State == uxIapProductState.Updated);
                    }

                    var productArgs = new IapEventArgs(success ? IapResultCodes.Ok : IapResultCodes.Failed);
                    productArgs.Products = new uxIapProduct[] { offers[i].Product };

                    offers[i].OnProductsDataResponse(sender, productArgs);
                }
            });
    }


    /// <summary>
    /// Request product data for processing in-app purchases
    /// </summary>
    public void RequestProductsData()
    {
        if (GameOffer.IsAllForFree)
        {
            SetProductAsFree();
            return;
        }

        LockInterface();

        if (_additionalProduct != null)
        {
            uxIapManager.Instance.RequestProductsData(new uxIapProduct[] { _product, _additionalProduct }, OnProductsDataResponse);
        }
        else
        {
            uxIapManager.Instance.RequestProductsData(new uxIapProduct[] { _product }, OnProductsDataResponse);
        }
    }


    private void SetProductAsFree()
    {
        _hasProductInfo = true;
        _product.FormattedPrice = "Free";

        var args = new IapEventArgs(IapResultCodes.Ok);
        args.Products = new uxIapProduct[] { _product };

        OnProductsDataResponse(this, args);
    }


    protected virtual void OnProductsDataResponse(object sender, IapEventArgs args)
    {
        if (!args.IsSucceeded)
        {
            _hasProductInfo = false;
            _product.FormattedPrice = "N/A";
        }
        else
        {
            _hasProductInfo = true;
        }

        UnlockInterface();
    }


    /// <summary>
    /// Purchase product
    /// </summary>
    public void Purchase()
    {
        if (GameOffer.IsAllForFree)
        {
            OnPurchaseResponse(this, new IapEventArgs(IapResultCodes.Ok));
            return;
        }

        _inProgress = true;

        OnBeforeAccepting();
        uxIapManager.Instance.PurchaseProduct(this._product, OnPurchaseResponse);
    }


    protected virtual void OnPurchaseResponse(object sender, IapEventArgs args)
    {
        _inProgress = false;

        OnOfferResult(args.ResultCode == IapResultCodes.Ok ? GameOfferResultCode.Accepted : GameOfferResultCode.Rejected);
        if (args.ResultCode == IapResultCodes.Ok)
        {
            SoundManager.Instance.PlaySfx(Audio.PurchaseSfx);
        }
    }
}
