/*
 * Drives the native Android billing helper through a Java bridge. Each store operation calls a
 * native method that returns a request id, and the id, callback and any products are kept in
 * _requests until the native side answers. Answers arrive as JSON strings in the handlers at the
 * bottom. Each handler matches the id, translates the native result code into IapResultCodes,
 * fills in product data and invokes the callback once. CanMakePayment stays false until
 * StartSdkImpl has run and OnStarted has reported success.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using NiceJson;

namespace ralnoBex.InAppPurchases
{
    class uxIapManager_GP : uxIapManager
    {
        #region class Request
        /// <summary>
        /// A pending native call. Products and Reset are read when product details come back, and
        /// Products is also handed back with a purchase result.
        /// </summary>
        private class Request
        {
            public int              RequestId;
            public bool             Reset;
            public uxIapProduct[]   Products;
            public IapEventHandler  callback;
        } 
        #endregion

        #region Constants
        //Keys
        private const string    JSON_KEY_REQUEST_ID        = "requestId";
        /// <summary>
        /// Keys read from the native JSON replies; requestId links each reply to its entry in
        /// _requests.
        /// </summary>
        private const string    JSON_KEY_RESULT_CODE       = "resultCode";
        private const string    JSON_KEY_RESULT_MESSAGE    = "resultMessage";
        private const string    JSON_KEY_DATA              = "data";
        private const string    JSON_KEY_PRODUCT_ID        = "productId";
        private const string    JSON_KEY_PRICE             = "price";

        //Response codes
        public const int IAP_OK                     = 0;
        /// <summary>
        /// Native result codes translated by GetResultCode. Codes with no case there, such as
        /// IAP_DEVELOPER_ERROR and IAP_ERROR, become UnknownException.
        /// </summary>
        public const int IAP_USER_CANCELED          = 1;
        public const int IAP_BILLING_UNAVAILABLE    = 3;
        public const int IAP_ITEM_UNAVAILABLE       = 4;
        public const int IAP_DEVELOPER_ERROR        = 5;
        public const int IAP_ERROR                  = 6;
        public const int IAP_ITEM_ALREADY_OWNED     = 7;
        public const int IAP_ITEM_NOT_OWNED         = 8;

        //Additional error codes
        public const int IAP_UNKNOWN_EXCEPTION          = -1000;
        /// <summary>
        /// Negative codes from the native layer. Only IAP_NOT_SUPPORTED_EXCEPTION,
        /// IAP_INVALID_OPERATION_EXCEPTION, IAP_BUSY and IAP_VERIFICATION_FAILED have their own
        /// mapping.
        /// </summary>
        public const int IAP_REMOTE_EXCEPTION           = -1001;
        public const int IAP_INVALID_OPERATION_EXCEPTION = -1002;
        public const int IAP_OBJECT_DISPOSED_EXCEPTION   = -1003;
        public const int IAP_BAD_RESPONSE_EXCEPTION      = -1004;
        public const int IAP_NOT_SUPPORTED_EXCEPTION     = -1005;
        public const int IAP_BUSY                        = -1100;

        public const int IAP_VERIFICATION_FAILED    = -1101;
        #endregion

        //Поля
        private bool _canMakePayment = false;

        /// <summary>
        /// Pending requests keyed by the id the native call returned. An entry is added right after
        /// the call and removed when its reply is parsed; a reused id makes Dictionary.Add throw.
        /// </summary>
        Dictionary<int, Request> _requests = new Dictionary<int, Request>();

        #region uxUnityBridge implementation
        protected override void CreateNativeInstance()
        {
            // The using block disposes only the class wrapper. The object returned by getInstance
            // is kept in _bridge.Ptr, and every later native call goes through it.
            using ( var obj = new AndroidJavaClass( "com.ralnobex.iap.googleplay.IapHelper" ) )
            {
                this._bridge.Ptr = obj.CallStatic<AndroidJavaObject>( "getInstance" );
            }
        }

        protected override void DestroyNativeInstance()
        {
            this._bridge.Ptr = null;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Преобразовать код из нативного формата в формат uxIapManager
        /// </summary>
        private IapResultCodes GetResultCode( int nativeCode )
        {
            // Several native codes collapse into one managed code: IAP_BUSY and IAP_ITEM_NOT_OWNED
            // both give Failed.
            switch ( nativeCode )
            {
                case IAP_OK:
                    return IapResultCodes.Ok;

                case IAP_BUSY:
                    return IapResultCodes.Failed;

                case IAP_ITEM_NOT_OWNED:
                    return IapResultCodes.Failed;

                case IAP_USER_CANCELED:
                    return IapResultCodes.Cancelled;


                case IAP_VERIFICATION_FAILED:
                    return IapResultCodes.VerificationFailed;

                case IAP_BILLING_UNAVAILABLE:
                    return IapResultCodes.ServiceUnavailabe;
                case IAP_ITEM_UNAVAILABLE:
                    return IapResultCodes.ItemUnavailable;
                case IAP_ITEM_ALREADY_OWNED:
                    return IapResultCodes.ItemAlreadyOwned;

                case IAP_NOT_SUPPORTED_EXCEPTION:
                    return IapResultCodes.NotSupported;

                case IAP_INVALID_OPERATION_EXCEPTION:
                    return IapResultCodes.InvalidOperationException;

                default:
                    return IapResultCodes.UnknownException;
            }
        }

        private IapEventArgs CreateEventArgs( JsonNode json )
        {
            // A reply without resultCode reads as -1, which has no case and becomes
            // UnknownException. A missing message stays null.
            var r = this.GetResultCode( json.GetInt( JSON_KEY_RESULT_CODE, -1 ) );
            return new IapEventArgs( r, json.GetString( JSON_KEY_RESULT_MESSAGE, null ) );
        }

        /// <summary>
        /// Returns true only when the message is non-empty, carries a requestId of 0 or more that
        /// is still pending, and that request has a callback. A matching entry is removed even when
        /// its callback is null, so each reply is answered at most once. json may be set even when
        /// the result is false.
        /// </summary>
        private bool ParseResponse( string msg, out JsonNode json, out Request req )
        {
            req = null;

            json = null;
            req  = null;

            if ( string.IsNullOrEmpty( msg ) ) { return false; }

            json = JsonNode.ParseJsonString( msg );
            int reqId = json.GetInt( JSON_KEY_REQUEST_ID, -1 );

            if ( reqId >= 0 )
            {
                if ( this._requests.TryGetValue( reqId, out req ) )
                {
                    this._requests.Remove( reqId );
                    if ( req.callback != null )
                    {
                        return true;
                    }
                }
            }

            return false; 
        }

        private Request AddRequest( int reqId, IapEventHandler callback )
        {
            var r = new Request();
            r.RequestId = reqId;
            r.callback  = callback;

            this._requests.Add( r.RequestId, r );

            return r;
        }
        #endregion

        #region Protected methods
        protected override void StartSdkImpl()
        {
            // Starts the native helper. Its result comes back later through OnStarted, and
            // payments stay disabled until then.
            this._bridge.Ptr.Call( "start" );
        }

        protected override void AddVerifierImpl( uxIapVerifier verifier )
        {
        }

        protected override bool CanMakePaymentImpl
        {
            get
            {
                return this._canMakePayment;
            }
        }

        //products -> список продуктов, из которых произошел запрос
        protected override void RequestProductsDataImpl( uxIapProduct[] products, string[] productIds, bool reset, IapEventHandler callback )
        {
            // The id array is wrapped in object[] so it reaches Java as one string-array argument
            // instead of being spread over the params list.
            var reqId = this._bridge.Ptr.Call<int>( "requestProductsDetails", new object[] { productIds } );
            
            // The request is stored after the native call has produced its id. The products and
            // reset flag are kept for OnProductsDetailsResponse.
            var r   = this.AddRequest( reqId, callback );
            r.Products = products;
            r.Reset    = reset;
        }
    
        protected override void PurchaseProductImpl( uxIapProduct product, IapEventHandler callback )
        {
            int reqId = -1;
            switch ( product.ProductType )
            {
                case uxIapProductType.Consumable   :
                    reqId = this._bridge.Ptr.Call<int>( "purchaseConsumable",    product.Id, null );
                    break;

                case uxIapProductType.NotConsumable:
                    reqId = this._bridge.Ptr.Call<int>( "purchaseNonConsumable", product.Id, null );
                    break;

                // Any type other than Consumable or NotConsumable is answered at once with
                // BadRequestException and leaves no pending request.
                default:
                    if ( callback != null )
                    {
                        callback( this, new IapEventArgs( IapResultCodes.BadRequestException, string.Format( "Product type {0} is not supported", product.ProductType ) ) );
                    }
                    return;
            }

            var r      = this.AddRequest( reqId, callback );
            // Kept so OnPurchasingResponse can return the product that was bought.
            r.Products = new uxIapProduct[] { product };
        }

        protected override void RestorePurchasesImpl( IapEventHandler callback )
        {
            // No products are stored here; OnPurchasedItemsResponse builds them from the reply.
            var reqId = this._bridge.Ptr.Call<int>( "requestPurchasedItems" );
            this.AddRequest( reqId, callback );
        }
        #endregion

        #region Обработчики нативных ответов
        private void OnStarted( string msg )
        {
            // The start reply is a bare integer, not JSON. IAP_OK turns payments on, and any other
            // parsed code turns them off.
            int result = -1;
            int.TryParse( msg, out result );
            this._canMakePayment = ( result == uxIapManager_GP.IAP_OK );
        }

        /// <summary>
        /// Answers RequestProductsDataImpl. With Reset set, every requested product is cleared
        /// first, whether or not the call succeeded. Each data entry whose productId matches a
        /// requested product then gets its price text and the state Updated; Price itself is left
        /// unchanged. For example, with a request for a and b and data only for a, a ends Updated
        /// and b stays OutOfDate. Entries for unknown ids are skipped.
        /// </summary>
        private void OnProductsDetailsResponse( string msg )
        {
            JsonNode response;
            Request  req;
            if ( !this.ParseResponse( msg, out response, out req ) ) { return; }

            var args      = this.CreateEventArgs( response );
            args.Products = req.Products;
            if ( req.Reset )
            {
                for ( int i = 0; i < req.Products.Length; i++ )
                {
                    req.Products[ i ].Reset();
                }
            }

            if ( args.IsSucceeded )
            {
                var arr = response.GetArray( JSON_KEY_DATA );
                if ( arr != null )
                {
                    for ( int i = 0; i < arr.Count; i++ )
                    {
                        // From here on, response refers to the current array element rather than
                        // the whole reply.
                        response = arr[ i ];
                        
                        var productId = (string)response[ JSON_KEY_PRODUCT_ID ];

                        var product             = args.FindProduct( productId );
                        if ( product == null ) { continue; }

                        product.FormattedPrice  = (string)response[ JSON_KEY_PRICE ];
                        product.State           = uxIapProductState.Updated;
                    }
                }
            }

            req.callback( this, args );
        }

        /// <summary>
        /// Purchase replies carry no product data; the product stored at purchase time is handed
        /// back with the translated result.
        /// </summary>
        private void OnPurchasingResponse( string msg )
        {
            JsonNode response;
            Request req;
            if ( !this.ParseResponse( msg, out response, out req ) ) { return; }

            var args = this.CreateEventArgs( response );
            args.Products = req.Products;

            req.callback( this, args );
        }

        /// <summary>
        /// Restore replies list owned product ids as plain strings, and each becomes a
        /// NotConsumable product with no price. On failure, or when there is no data, Products
        /// stays null.
        /// </summary>
        private void OnPurchasedItemsResponse( string msg )
        {
            JsonNode response;
            Request req;
            if ( !this.ParseResponse( msg, out response, out req ) ) { return; }

            var args = this.CreateEventArgs( response );
            if ( args.IsSucceeded )
            {
                var arr = response.GetArray( JSON_KEY_DATA );

                if ( arr != null )
                {
                    var l = new List<uxIapProduct>( arr.Count );
                    for ( int i = 0; i < arr.Count; i++ )
                    {
                        l.Add( new uxIapProduct( (string)arr[ i ], uxIapProductType.NotConsumable ) );
                    }
                    args.Products = l.ToArray();
                }
            }

            req.callback( this, args );
        } 
        #endregion
    }
}
