using System;
using UnityEngine;

namespace ralnoBex.InAppPurchases
{
    public abstract class uxIapManager : uxUnityBridgeBehaviourSingleton<uxIapManager>
    {
        private const string bridgeName = "uxIapManager";

        private bool    _started;

        #region Coupling
        protected uxIapManager()
            : base()
        { }

        public static uxIapManager Instance
        {
            get
            {
#if   UNITY_ANDROID && !UNITY_EDITOR
                uxIapManager instance = uxIapManager.GetInstance<uxIapManager_GP>( bridgeName );
#elif UNITY_EDITOR || ( UNITY_IOS && !UNITY_ANDROID )
                uxIapManager instance = uxIapManager.GetInstance<uxIapManager_NA>( bridgeName );
#else
#warning uxIapManager: Unsupported platform ( not android. not iOS ). Using dummy instance.
                uxIapManager instance = uxIapManager.GetInstance<uxIapManager_NA>( bridgeName );
#endif
                return instance;
            }
        }
        #endregion

        #region Protected methods
        protected abstract void StartSdkImpl();

        protected abstract bool CanMakePaymentImpl
        {
            get;
        }

        protected abstract void AddVerifierImpl( uxIapVerifier verifier );

        protected abstract void PurchaseProductImpl( uxIapProduct product, IapEventHandler callback );

        protected abstract void RestorePurchasesImpl( IapEventHandler callback );

        protected abstract void RequestProductsDataImpl( uxIapProduct[] products, string[] productIds, bool reset, IapEventHandler callback );

        protected static string[] GetProductIdsArray( uxIapProduct[] products, bool reset = false )
        {
            var ids = new string[ products.Length ];
            for ( int i = 0; i < products.Length; i++ )
            {
                ids[ i ] = products[ i ].Id;
                products[ i ].State = uxIapProductState.OutOfDate;
                if ( reset )
                {
                    products[ i ].Reset();
                }
            }

            return ids;
        }

        protected static uxIapProduct[] GetProductsArray( params string[] productIds )
        {
            var p = new uxIapProduct[ productIds.Length ];
            for ( int i = 0; i < productIds.Length; i++ )
            {
                p[ i ] = new uxIapProduct( productIds[ i ], uxIapProductType.Undefined );
            }

            return p;
        }
        #endregion

        #region Public methods
        public bool IsStarted
        {
            get
            {
                return this._started;
            }
        }

        protected bool CheckStarted( bool value, bool throwError = true )
        {
            if ( value == _started ) { return true; }

            if ( throwError )
            {
                throw new InvalidOperationException( _started ? "It is not permitted to call this method after SDK has been started" :
                                                               "It is not permitted to call this method before SDK has been started" );
            }

            return false;
        }


        public uxIapManager StartSdk()
        {
            if ( this._started ) { return this; }

            var settings = uxAssembly.Instance.InAppPurchases;
            if ( settings == null || !settings.Enabled )
            {
                Debug.Log( "uxIapManager is disabled" );
            }
            else
            {
                this.StartSdkImpl();
            }
            this._started = true;

            return this;
        }

        public bool CanMakePayment
        {
            get
            {
                return this.CheckStarted( true, false ) && this.CanMakePaymentImpl;
            }
        }

        public void AddVerifier( uxIapVerifier verifier )
        {
            this.CheckStarted( false );
            if ( verifier != null )
            {
                this.AddVerifierImpl( verifier );
            }
        }

        public void RestorePurchases( IapEventHandler callback )
        {
            this.CheckStarted( true );
            this.RestorePurchasesImpl( callback );
        }

        public void PurchaseProduct( uxIapProduct product, IapEventHandler callback )
        {
            this.CheckStarted( true );
            if ( product == null )
            {
                throw new NullReferenceException( "uxIapManager.PurchaseProduct: product cannot be null" );
            }
            if ( callback == null )
            {
                throw new NullReferenceException( "uxIapManager.PurchaseProduct: callback cannot be null" );
            }
            if ( product.ProductType == uxIapProductType.Undefined )
            {
                throw new InvalidOperationException( "uxIapManager.PurchaseProduct: product type is not specified" );
            }

            if ( !this.CanMakePaymentImpl )
            {
                callback( this, new IapEventArgs( IapResultCodes.CannotMakePayment ) );
                return;
            }

            this.PurchaseProductImpl( product, callback );
        }

        public void PurchaseConsumable( string productId, IapEventHandler callback )
        {
            this.PurchaseProduct( new uxIapProduct( productId, uxIapProductType.Consumable ), callback );
        }

        public void PurchaseNotConsumable( string productId, IapEventHandler callback )
        {
            this.PurchaseProduct( new uxIapProduct( productId, uxIapProductType.NotConsumable ), callback );
        }

        public void RequestProductsData( uxIapProduct[] products, bool reset, IapEventHandler callback )
        {
            this.CheckStarted( true );

            this.RequestProductsDataImpl( products, uxIapManager.GetProductIdsArray( products ), reset, callback );
        }

        public void RequestProductsData( uxIapProduct[] products, IapEventHandler callback )
        {           
            this.RequestProductsData( products, true, callback );
        }

        public void RequestProductsData( string[] productIds, bool reset, IapEventHandler callback )
        {
            this.CheckStarted( true );

            this.RequestProductsDataImpl( uxIapManager.GetProductsArray( productIds ), productIds, reset, callback );
        }

        public void RequestProductsData( string[] productIds, IapEventHandler callback )
        {
            this.CheckStarted( true );

            this.RequestProductsDataImpl( uxIapManager.GetProductsArray( productIds ), productIds, true, callback );
        }
        #endregion
    }
}
