// Part of the stand-in for the Unity engine (not the engine itself): enums, attributes,
// UnityException, the Android Java bridge (compile-only) and types named only by signatures.
using System;

namespace UnityEngine {

    public enum KeyCode { Escape = 27 }

    public enum HideFlags { DontSave = 52 }

    public enum SendMessageOptions { DontRequireReceiver = 1 }

    public enum TextureFormat { RGB24 = 3 }

    public enum SpriteMeshType { FullRect = 0 }

    // Editor and serialization metadata: no effect here.
    public sealed class AddComponentMenu : Attribute {
        public AddComponentMenu(string menuName) { }
    }

    public sealed class HideInInspector : Attribute { }

    public sealed class SerializeField : Attribute { }

    public class UnityException : Exception {
        public UnityException(string message) : base(message) { }
    }

    // There is no Java VM on this host: creating a wrapper throws, so the calls never run.
    public class AndroidJavaObject : IDisposable {
        protected AndroidJavaObject() { throw NoJava(); }

        internal static NotSupportedException NoJava() { return new NotSupportedException("Android Java calls are not available on this host"); }

        public void Dispose() { }
        public void Call(string methodName, params object[] args) { throw NoJava(); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { throw NoJava(); }
        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { throw NoJava(); }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) { }
    }

    // Named only by the TouchScript hit interfaces in src/TouchScript/Hit; never created.
    public class Collider : Component { }
    public class Rigidbody : Component { }
    public class Rigidbody2D : Component { }
    public struct RaycastHit { }
    public struct RaycastHit2D { }
}

namespace UnityEngine.SocialPlatforms {
    // Help.Audio has `using UnityEngine.SocialPlatforms;` but uses nothing from it; a namespace
    // exists in C# only if something is declared in it, so this empty class keeps it.
    internal static class NamespaceAnchor { }
}
