// Part of the stand-in for the Unity engine (not the engine itself): the object model —
// Object (with Unity's destroyed-equals-null semantics), GameObject, Component, Transform,
// Behaviour and MonoBehaviour. The lifecycle and the frame loop live in RuntimeHost.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

    /// <summary>
    /// Each type keeps its state in internal rt fields that the runtime reads and writes directly,
    /// while creation, destruction, searches and coroutines are handed to RuntimeCore, RuntimeClone
    /// and RuntimeCoroutines.
    /// </summary>
    public class Object {
        static int rtNextId;
        internal readonly int rtId = ++rtNextId;
        internal string rtName = "";
        internal bool rtDestroyed;

        // A component's name is its GameObject's, as in Unity.
        public string name {
            get { var c = this as Component; return c != null && c.rtGo != null ? c.rtGo.rtName : rtName; }
            set { var c = this as Component; if(c != null && c.rtGo != null) c.rtGo.rtName = value; else rtName = value; }
        }

        // No object here is hidden or kept out of saving.
        public HideFlags hideFlags { get { return 0; } }

        internal static bool rtAlive(Object o) { return !ReferenceEquals(o, null) && !o.rtDestroyed; }

        // Unity's CompareBaseObjects: a destroyed object equals null; otherwise reference identity.
        static bool Compare(Object a, Object b) {
            bool an = ReferenceEquals(a, null), bn = ReferenceEquals(b, null);
            if(an && bn)
                return true;
            if(bn)
                return a.rtDestroyed;
            if(an)
                return b.rtDestroyed;
            return ReferenceEquals(a, b);
        }

        public static implicit operator bool(Object o) { return rtAlive(o); }
        public static bool operator ==(Object a, Object b) { return Compare(a, b); }
        public static bool operator !=(Object a, Object b) { return !Compare(a, b); }

        public override bool Equals(object other) {
            var o = other as Object;
            if(other != null && ReferenceEquals(o, null))
                return false;
            return Compare(this, o);
        }

        public override int GetHashCode() { return rtId; }

        // --- statics ---

        public static T Instantiate<T>(T original) where T : Object {
            return (T)RuntimeClone.Instantiate(original, false, default(Vector3), default(Quaternion));
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            return RuntimeClone.Instantiate(original, true, position, rotation);
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) { RuntimeCore.ScheduleDestroy(obj); }

        public static void DestroyImmediate(Object obj) { RuntimeCore.DestroyNow(obj); }

        // Callers pass a root GameObject.
        public static void DontDestroyOnLoad(Object target) { ((GameObject)target).rtScene = RuntimeScenes.DontDestroyHandle; }

        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }

        public static Object FindObjectOfType(Type type) {
            foreach(var o in RuntimeCore.FindLive(type))
                return o;
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object {
            var r = new List<T>();
            foreach(var o in RuntimeCore.FindLive(typeof(T)))
                r.Add((T)o);
            return r.ToArray();
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> rtComponents = new List<Component>();
        internal Transform rtTransform;
        internal bool rtActiveSelf = true;
        internal bool rtAsset;      // prefab or placeholder asset: no lifecycle, not found by Find*
        internal int rtScene;       // scene handle (meaningful on roots)
        string _tag = "Untagged";
        int _layer;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, false) { }

        internal GameObject(string name, bool asset) {
            rtName = name;
            rtAsset = asset;
            rtTransform = (Transform)RuntimeCore.Construct(typeof(Transform), this);
            rtComponents.Add(rtTransform);
            RuntimeCore.Register(this);
        }

        public Transform transform { get { return rtTransform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// This stub accepts any string as a tag, unlike Unity, which throws for a tag that is not
        /// defined.
        /// </summary>
        public string tag { get { return _tag; } set { _tag = value; } }
        /// <summary>
        /// Any int is stored as the layer here, while Unity rejects values outside 0 to 31.
        /// </summary>
        public int layer { get { return _layer; } set { _layer = value; } }
        public bool activeSelf { get { return rtActiveSelf; } }

        public bool activeInHierarchy {
            get {
                for(var t = rtTransform; t != null; t = t.rtParent)
                    if(!t.rtGo.rtActiveSelf)
                        return false;
                return true;
            }
        }

        public void SetActive(bool value) {
            if(value == rtActiveSelf)
                return;
            bool was = activeInHierarchy;
            rtActiveSelf = value;
            RuntimeCore.ActivityChanged(this, was);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        // Awake runs before this returns when the object is active in the hierarchy.
        public Component AddComponent(Type componentType) {
            var c = RuntimeCore.AddComponentRaw(this, componentType);
            if(c is BoxCollider2D)
                ((BoxCollider2D)c).FitRenderer();
            RuntimeCore.AwakeTree(this);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

        public Component GetComponent(Type type) {
            foreach(var c in rtComponents)
                if(!c.rtDestroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>() {
            var r = new List<T>();
            foreach(var c in rtComponents)
                if(!c.rtDestroyed && c is T)
                    r.Add((T)(object)c);
            return r.ToArray();
        }

        public T GetComponentInChildren<T>() {
            foreach(var go in RuntimeCore.Subtree(this, false))
                foreach(var c in go.rtComponents)
                    if(!c.rtDestroyed && c is T)
                        return (T)(object)c;
            return default(T);
        }

        public T[] GetComponentsInChildren<T>() {
            var r = new List<T>();
            foreach(var go in RuntimeCore.Subtree(this, false))
                foreach(var c in go.rtComponents)
                    if(!c.rtDestroyed && c is T)
                        r.Add((T)(object)c);
            return r.ToArray();
        }

        // First active object (hierarchy order) with that name.
        public static GameObject Find(string name) {
            // Only the exact name is compared, so a path such as "a/b", which Unity resolves
            // through the hierarchy, finds nothing here.
            foreach(var go in RuntimeCore.ActiveObjects())
                if(go.rtName == name)
                    return go;
            return null;
        }

        // Calls the named method (no arguments) on every MonoBehaviour of this object and its active
        // children; callers pass DontRequireReceiver.
        public void BroadcastMessage(string methodName, SendMessageOptions options) {
            foreach(var go in RuntimeCore.Subtree(this, false))
                foreach(var c in go.rtComponents.ToArray()) {
                    var mb = c as MonoBehaviour;
                    if(mb != null && !mb.rtDestroyed)
                        RuntimeMessages.Send(mb, methodName);
                }
        }
    }

    public class Component : Object {
        internal GameObject rtGo;

        public Component() { rtGo = RuntimeCore.ConstructingFor; }

        public GameObject gameObject { get { return rtGo; } }
        public Transform transform { get { return rtGo == null ? null : rtGo.rtTransform; } }

        public T GetComponent<T>() { return rtGo.GetComponent<T>(); }
        public T[] GetComponents<T>() { return rtGo.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return rtGo.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return rtGo.GetComponentsInChildren<T>(); }
    }

    public class Behaviour : Component {
        internal bool rtEnabled = true;

        /// <summary>
        /// Setting enabled only flips the flag in this stub, while Unity also calls OnEnable or
        /// OnDisable when the value changes.
        /// </summary>
        public bool enabled { get { return rtEnabled; } set { rtEnabled = value; } }
        public bool isActiveAndEnabled { get { return rtEnabled && rtGo != null && rtGo.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour {
        internal bool rtAwoken;
        internal bool rtStarted;
        internal bool rtOnDestroyCalled;

        // Runs the routine to its first yield now; it stops when this object is destroyed or deactivated.
        public Coroutine StartCoroutine(IEnumerator routine) { return RuntimeCoroutines.Start(this, routine); }

        public void StopCoroutine(Coroutine routine) { RuntimeCoroutines.Stop(routine); }
    }

    public class Transform : Component {
        internal Vector3 rtLocalPosition;
        internal Quaternion rtLocalRotation = Quaternion.identity;
        internal Vector3 rtLocalScale = Vector3.one;
        internal Transform rtParent;
        internal readonly List<Transform> rtChildren = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition { get { return rtLocalPosition; } set { rtLocalPosition = value; } }
        public Quaternion localRotation { get { return rtLocalRotation; } set { rtLocalRotation = value; } }
        public Vector3 localScale { get { return rtLocalScale; } set { rtLocalScale = value; } }

        static bool Unrotated(Quaternion q) { return q.x == 0f && q.y == 0f && q.z == 0f; }

        bool ChainUnrotated() {
            for(var t = this; t != null; t = t.rtParent)
                if(!Unrotated(t.rtLocalRotation))
                    return false;
            return true;
        }

        // Exact arithmetic when no rotation is involved (the usual 2D case), matrices otherwise.
        public Vector3 position {
            get {
                if(rtParent == null)
                    return rtLocalPosition;
                if(rtParent.ChainUnrotated())
                    return rtParent.position + Vector3.Scale(rtParent.lossyScale, rtLocalPosition);
                return rtParent.localToWorldMatrix.MultiplyPoint3x4(rtLocalPosition);
            }
            set {
                if(rtParent == null) {
                    rtLocalPosition = value;
                    return;
                }
                var s = rtParent.lossyScale;
                if(rtParent.ChainUnrotated() && s.x != 0f && s.y != 0f && s.z != 0f) {
                    var d = value - rtParent.position;
                    rtLocalPosition = new Vector3(d.x / s.x, d.y / s.y, d.z / s.z);
                }
                else
                    rtLocalPosition = rtParent.worldToLocalMatrix.MultiplyPoint3x4(value);
            }
        }

        public Quaternion rotation {
            get { return rtParent == null ? rtLocalRotation : rtParent.rotation * rtLocalRotation; }
            set { rtLocalRotation = rtParent == null ? value : Quaternion.Inverse(rtParent.rotation) * value; }
        }

        // Product of the local scales (exact without rotation; Unity approximates likewise).
        public Vector3 lossyScale {
            get { return rtParent == null ? rtLocalScale : Vector3.Scale(rtParent.lossyScale, rtLocalScale); }
        }

        public Matrix4x4 localToWorldMatrix {
            get {
                var m = Matrix4x4.TRS(rtLocalPosition, rtLocalRotation, rtLocalScale);
                return rtParent == null ? m : rtParent.localToWorldMatrix * m;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Transform parent {
            get { return rtParent; }
            set { SetParent(value); }
        }

        public Transform root {
            get {
                var t = this;
                while(t.rtParent != null)
                    t = t.rtParent;
                return t;
            }
        }

        // Keeps the world position, rotation and (approximately) scale, as Unity.
        public void SetParent(Transform parent) {
            bool was = rtGo.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            if(parent == null)
                rtGo.rtScene = root.rtGo.rtScene;   // a new root stays in its old root's scene
            RawSetParent(parent);
            rotation = wr;
            position = wp;
            var ps = parent == null ? Vector3.one : parent.lossyScale;
            rtLocalScale = new Vector3(ps.x != 0f ? ws.x / ps.x : rtLocalScale.x,
                                       ps.y != 0f ? ws.y / ps.y : rtLocalScale.y,
                                       ps.z != 0f ? ws.z / ps.z : rtLocalScale.z);
            RuntimeCore.ActivityChanged(rtGo, was);
        }

        internal void RawSetParent(Transform parent) {
            if(rtParent != null)
                rtParent.rtChildren.Remove(this);
            rtParent = parent;
            if(parent != null)
                parent.rtChildren.Add(this);
        }

        public int childCount { get { return rtChildren.Count; } }

        public Transform GetChild(int index) { return rtChildren[index]; }

        // Direct child by name.
        public Transform Find(string name) {
            // Unity's Transform.Find also accepts paths separated by '/', but this stub compares
            // the whole string against each direct child's name.
            foreach(var c in rtChildren)
                if(c.rtGo.rtName == name)
                    return c;
            return null;
        }

        public Transform FindChild(string name) { return Find(name); }

        // Space.Self, as Unity's default: the move is turned by the rotation (not scaled).
        public void Translate(float x, float y, float z) { position = position + rotation * new Vector3(x, y, z); }
    }
}
