/*
 * Abstract verifier bridge; each subclass creates and releases its own native counterpart.
 */
namespace ralnoBex.InAppPurchases
{
    public abstract class uxIapVerifier : uxUnityBridge
    {
        #region uxUnityBridge implementation
        protected internal abstract void CreateNativeInstance();

        protected internal abstract void DestroyNativeInstance();
        #endregion
    }
}
