/*
 * Store verifier whose create and destroy hooks do nothing; the Android manager also ignores any
 * verifier that is added.
 */
namespace ralnoBex.InAppPurchases
{
    public class uxIapStoreVerifier : uxIapVerifier
    {
        #region uxUnityBridge implementation
        protected internal override void CreateNativeInstance()
        { }

        protected internal override void DestroyNativeInstance()
        { }
        #endregion
    }
}
