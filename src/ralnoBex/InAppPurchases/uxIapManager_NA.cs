using System;
using System.Collections;

using UnityEngine;

namespace ralnoBex.InAppPurchases
{
    class uxIapManager_NA : uxIapManager
    {
        #region uxUnityBridge implementation
        protected override void CreateNativeInstance()
        { }

        protected override void DestroyNativeInstance()
        { }
        #endregion

        #region Protected methods
        protected override void StartSdkImpl()
        { }

        protected override bool CanMakePaymentImpl
        {
            get
            {
                // Returning true lets PurchaseProduct reach this stub, so callers get NotSupported
                // rather than CannotMakePayment.
                return true;
            }
        }

        protected override void AddVerifierImpl( uxIapVerifier verifier )
        { }

        protected override void PurchaseProductImpl( uxIapProduct product, IapEventHandler callback )
        {
            this.ReturnResult( callback, new uxIapProduct[] { product } );
        }

        protected override void RequestProductsDataImpl( uxIapProduct[] products, string[] productIds, bool reset, IapEventHandler callback )
        {
            this.ReturnResult( callback, products );
        }

        protected override void RestorePurchasesImpl( IapEventHandler callback )
        {
            // A null argument to a params parameter is passed as a null array, so restore results
            // have Products set to null.
            this.ReturnResult( callback, null );
        }

        private void ReturnResult( IapEventHandler callback, params uxIapProduct[] products )
        {
            var args = new IapEventArgs( IapResultCodes.NotSupported );
            args.Products = products;
            // The coroutine stops if this component is destroyed, and the callback is then never
            // invoked.
            this.StartCoroutine( this.ReturnResultRoutine( UnityEngine.Random.Range( 1.0f, 5.0f ), callback, args ) );
        }

        private IEnumerator ReturnResultRoutine( float delay, IapEventHandler callback, IapEventArgs args )
        {
            yield return new WaitForSeconds( delay );
            callback( this, args );
        }
        #endregion
    }
}
