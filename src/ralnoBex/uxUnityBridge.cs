/*
 * Bases for the SDK's bridges to native code. uxUnityBridge is the plain base of the IAP
 * verifiers, which declare their own CreateNativeInstance/DestroyNativeInstance, so it declares
 * neither. uxUnityBridgeBehaviour is the component base of the IAP and game-center managers: Awake
 * creates the native counterpart, OnDestroy releases it, and _bridge holds the native object.
 */
using UnityEngine;

namespace ralnoBex
{
    /// <summary>
    /// Holds the native object a bridge talks to (a Java object on Android).
    /// </summary>
    public class uxNativeBridge
    {
        public AndroidJavaObject Ptr { get; set; }
    }

    /// <summary>
    /// Plain (non-component) bridge base.
    /// </summary>
    public abstract class uxUnityBridge
    {
    }

    /// <summary>
    /// Component bridge base.
    /// </summary>
    public abstract class uxUnityBridgeBehaviour : MonoBehaviour
    {
        // Made with the component, so CreateNativeInstance can store into it during Awake.
        protected uxNativeBridge _bridge = new uxNativeBridge();

        protected virtual void Awake()
        {
            this.CreateNativeInstance();
        }

        protected virtual void Start()
        { }

        protected virtual void OnDestroy()
        {
            this.DestroyNativeInstance();
        }

        protected abstract void CreateNativeInstance();

        protected abstract void DestroyNativeInstance();
    }
}
