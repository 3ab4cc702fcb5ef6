/*
 * Local verifier with no native counterpart; both lifecycle hooks are empty.
 */
namespace ralnoBex.InAppPurchases
{
    public class uxIapLocalVerifier : uxIapVerifier
    {
        protected internal override void CreateNativeInstance()
        {
        }

        protected internal override void DestroyNativeInstance()
        {
        }
    }
}
