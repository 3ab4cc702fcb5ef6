// Part of the stand-in for the Unity engine (not the engine itself): the host API that a
// program or test uses in place of the Unity player (Host), and the runtime core: the object
// registry, the lifecycle (Awake, Start, Update, OnDestroy, ...) and the frame loop.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;

namespace UnityEngine {

    // Something the host can print as being on screen, e.g. `sprite heart (1,1,1,1)`.
    public interface IScreenDrawable {
        string Describe();
    }

    public static class Host {
        public static Action<string> Log = Console.WriteLine;
        public static List<string> Sounds = new List<string>();

        /// <summary>
        /// Unlike Unity's Application.persistentDataPath, which is read-only and chosen by the
        /// platform, this path lies under the temp folder and the host may change it.
        /// </summary>
        static string _persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-data");
        static string _resourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");

        public static string PersistentDataPath { get { return _persistentDataPath; } set { _persistentDataPath = value; } }
        public static string ResourcesPath { get { return _resourcesPath; } }

        // The host:port on this machine that WWW sends every request to, keeping the URL's path.
        public static string WebServer = "127.0.0.1:8765";

        // Forgets all objects (they then compare equal to null), scenes, registered scenes, time,
        // input, resource cache and sounds. Random is left as it is.
        public static void Reset() {
            RuntimeCore.Reset();
            RuntimeScenes.Reset();
            RuntimeInput.Reset();
            Resources.rtReset();
            Shader.rtReset();
            Sounds.Clear();
        }

        /// <summary>
        /// Scenes are built by code registered under a name here, not loaded from scene files as
        /// Unity does.
        /// </summary>
        public static void RegisterScene(string name, Action build) { RuntimeScenes.Register(name, build); }

        // Loads the first scene now (not additively): objects not kept by DontDestroyOnLoad go.
        public static void LoadScene(string name) { RuntimeScenes.LoadNow(name); }

        public static void Frame() { RuntimeCore.Frame(); }

        public static void Wait(float seconds) {
            double target = RuntimeCore.Time + seconds;
            while(RuntimeCore.Time + 1e-6 < target)
                RuntimeCore.Frame();
        }

        public static void SetPointer(Vector2 screenPos, bool pressed) { RuntimeInput.SetPointer(screenPos, pressed); }

        public static void PressKey(KeyCode key) { RuntimeInput.PressKey(key); }

        public static void Pause(bool paused) {
            RuntimeCore.SendToAll(m => m.OnApplicationPause, new object[] { paused });
        }

        public static void Quit() { RuntimeCore.SendToAll(m => m.OnApplicationQuit, null); }

        // One line per active drawable: object path, world position, Describe().
        public static string DescribeScreen() {
            var sb = new StringBuilder();
            foreach(var go in RuntimeCore.ActiveObjects())
                foreach(var c in go.rtComponents) {
                    var d = c as IScreenDrawable;
                    if(d == null || c.rtDestroyed)
                        continue;
                    if(c is Behaviour && !((Behaviour)c).enabled)
                        continue;
                    var p = go.rtTransform.position;
                    sb.Append(RuntimeCore.PathOf(go)).Append(" (").Append(RuntimeCore.Num(p.x)).Append(',')
                      .Append(RuntimeCore.Num(p.y)).Append(',').Append(RuntimeCore.Num(p.z)).Append(") ")
                      .Append(d.Describe()).Append('\n');
                }
            return sb.ToString();
        }
    }

    // The engine messages of one component type, found by name on the runtime type (most derived
    // first, any visibility).
    internal sealed class RuntimeMessages {
        static readonly Dictionary<Type, RuntimeMessages> Cache = new Dictionary<Type, RuntimeMessages>();

        /// <summary>
        /// Only these six messages are looked up, so OnEnable, OnDisable, LateUpdate, FixedUpdate
        /// and the other messages Unity sends are never called here.
        /// </summary>
        public MethodInfo Awake, Start, Update, OnDestroy, OnApplicationPause, OnApplicationQuit;

        public static RuntimeMessages Of(Type t) {
            RuntimeMessages m;
            if(!Cache.TryGetValue(t, out m)) {
                m = new RuntimeMessages {
                    Awake = Find(t, "Awake", Type.EmptyTypes),
                    Start = Find(t, "Start", Type.EmptyTypes),
                    Update = Find(t, "Update", Type.EmptyTypes),
                    OnDestroy = Find(t, "OnDestroy", Type.EmptyTypes),
                    OnApplicationPause = Find(t, "OnApplicationPause", new[] { typeof(bool) }),
                    OnApplicationQuit = Find(t, "OnApplicationQuit", Type.EmptyTypes),
                };
                Cache[t] = m;
            }
            return m;
        }

        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static MethodInfo Find(Type t, string name, Type[] args) {
            for(var x = t; x != null && x != typeof(MonoBehaviour); x = x.BaseType) {
                var m = x.GetMethod(name, Declared, null, args, null);
                if(m != null && !m.IsGenericMethodDefinition)
                    return m;
            }
            return null;
        }

        // SendMessage-style call of a method of that name taking nothing.
        public static void Send(MonoBehaviour target, string name) {
            // A target without such a method gets nothing and no error, whereas Unity's
            // SendMessage logs an error unless DontRequireReceiver is passed. Only this one
            // component is searched, while Unity tries every component on the object.
            var m = Find(target.GetType(), name, Type.EmptyTypes);
            if(m != null)
                RuntimeCore.Invoke(target, m, null);
        }
    }

    internal static class RuntimeCore {
        /// <summary>
        /// Every frame advances game time by exactly this step, however long it really took.
        /// Unity's Time.deltaTime follows the real frame length instead, and Host.Wait likewise
        /// counts frames, not wall-clock time.
        /// </summary>
        public const float DeltaTime = 1f / 60f;

        // Live (scene) objects in creation order; assets are kept apart so Reset can retire them.
        static readonly List<GameObject> Objects = new List<GameObject>();
        static readonly List<GameObject> Assets = new List<GameObject>();
        static readonly List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        static readonly List<Object> PendingDestroy = new List<Object>();
        static int _suspendAwake;
        static bool _objectsDirty;

        [ThreadStatic] static GameObject _constructingFor;

        public static double Time;
        public static long FrameIndex;      // index of the current (or last) frame
        public static bool InFrame;
        public static bool InEndOfFrame;

        public static GameObject ConstructingFor { get { return _constructingFor; } }

        public static void Reset() {
            foreach(var list in new[] { Objects, Assets })
                foreach(var go in list) {
                    go.rtDestroyed = true;
                    foreach(var c in go.rtComponents)
                        c.rtDestroyed = true;
                }
            Objects.Clear();
            Assets.Clear();
            Behaviours.Clear();
            PendingDestroy.Clear();
            RuntimeCoroutines.Reset();
            _suspendAwake = 0;
            Time = 0;
            FrameIndex = 0;
            InFrame = false;
            InEndOfFrame = false;
        }

        // --- registry ---

        public static void Register(GameObject go) {
            if(go.rtAsset) {
                Assets.Add(go);
                return;
            }
            go.rtScene = RuntimeScenes.TargetHandle;
            Objects.Add(go);
        }

        public static IEnumerable<GameObject> LiveObjects() {
            CompactObjects();
            return Objects.ToArray();
        }

        static void CompactObjects() {
            if(_objectsDirty) {
                Objects.RemoveAll(o => o.rtDestroyed);
                _objectsDirty = false;
            }
        }

        public static IEnumerable<GameObject> Roots() {
            foreach(var go in LiveObjects())
                if(!go.rtDestroyed && go.rtTransform.rtParent == null)
                    yield return go;
        }

        // Pre-order: the object, then its children depth-first; inactive branches skipped unless asked.
        public static List<GameObject> Subtree(GameObject root, bool includeInactive) {
            var r = new List<GameObject>();
            if(includeInactive || root.activeInHierarchy)
                AddSubtree(root, includeInactive, r);
            return r;
        }

        static void AddSubtree(GameObject go, bool includeInactive, List<GameObject> r) {
            if(go.rtDestroyed || (!includeInactive && !go.rtActiveSelf))
                return;
            r.Add(go);
            foreach(var c in go.rtTransform.rtChildren.ToArray())
                AddSubtree(c.rtGo, includeInactive, r);
        }

        // Active live objects in hierarchy order (roots in creation order, each tree depth-first).
        public static IEnumerable<GameObject> ActiveObjects() {
            foreach(var root in Roots())
                foreach(var go in Subtree(root, false))
                    yield return go;
        }

        // Components of the given type on active live objects (hierarchy order).
        public static IEnumerable<Object> FindLive(Type type) {
            foreach(var go in ActiveObjects()) {
                foreach(var c in go.rtComponents.ToArray())
                    if(!c.rtDestroyed && type.IsInstanceOfType(c))
                        yield return c;
            }
        }

        public static string PathOf(GameObject go) {
            var s = go.rtName;
            for(var t = go.rtTransform.rtParent; t != null; t = t.rtParent)
                s = t.rtGo.rtName + "/" + s;
            return s;
        }

        public static string Num(float v) {
            var r = Math.Round(v, 2);
            return (r == 0 ? 0 : r).ToString("0.##", CultureInfo.InvariantCulture);
        }

        // --- components and lifecycle ---

        // Creates a component (constructor runs with gameObject already known) without Awake.
        public static Component Construct(Type type, GameObject go) {
            var prev = _constructingFor;
            _constructingFor = go;
            try {
                var c = (Component)Activator.CreateInstance(type, true);
                c.rtGo = go;
                return c;
            }
            catch(TargetInvocationException e) {
                throw e.InnerException;
            }
            finally {
                _constructingFor = prev;
            }
        }

        public static Component AddComponentRaw(GameObject go, Type type) {
            var c = Construct(type, go);
            go.rtComponents.Add(c);
            var mb = c as MonoBehaviour;
            if(mb != null && !go.rtAsset)
                Behaviours.Add(mb);
            return c;
        }

        public static void SuspendAwake() { _suspendAwake++; }
        public static void ResumeAwake() { _suspendAwake--; }

        // Awake on every not-yet-awoken component of the active part of the tree, parent first.
        public static void AwakeTree(GameObject root) {
            if(_suspendAwake > 0 || root.rtAsset || root.rtDestroyed || !root.activeInHierarchy)
                return;
            foreach(var go in Subtree(root, false)) {
                foreach(var c in go.rtComponents.ToArray()) {
                    var mb = c as MonoBehaviour;
                    if(mb == null || mb.rtAwoken || mb.rtDestroyed)
                        continue;
                    mb.rtAwoken = true;
                    var m = RuntimeMessages.Of(mb.GetType()).Awake;
                    if(m != null)
                        Invoke(mb, m, null);
                }
            }
        }

        // After SetActive or reparenting: wake what became active, stop coroutines of what became inactive.
        public static void ActivityChanged(GameObject go, bool wasActive) {
            if(go.rtAsset)
                return;
            bool now = go.activeInHierarchy;
            if(now && !wasActive)
                AwakeTree(go);
            else if(!now && wasActive)
                foreach(var g in Subtree(go, true))
                    foreach(var c in g.rtComponents)
                        if(c is MonoBehaviour)
                            RuntimeCoroutines.StopAll((MonoBehaviour)c);
        }

        public static object Invoke(MonoBehaviour target, MethodInfo m, object[] args) {
            try {
                return m.Invoke(target, args);
            }
            catch(TargetInvocationException e) {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
        }

        public static void SendToAll(Func<RuntimeMessages, MethodInfo> pick, object[] args) {
            foreach(var mb in Behaviours.ToArray()) {
                if(mb.rtDestroyed || !mb.rtAwoken || !mb.rtGo.activeInHierarchy)
                    continue;
                var m = pick(RuntimeMessages.Of(mb.GetType()));
                if(m != null)
                    Invoke(mb, m, args);
            }
        }

        // --- destruction ---

        // Callers destroy scene GameObjects and components other than Transform.
        public static void ScheduleDestroy(Object obj) {
            if(Object.rtAlive(obj) && !PendingDestroy.Contains(obj))
                PendingDestroy.Add(obj);
        }

        public static void DestroyNow(Object obj) {
            if(!Object.rtAlive(obj))
                return;
            var go = obj as GameObject;
            if(go != null)
                DestroyObject(go);
            else if(obj is Component)
                DestroyComponent((Component)obj);
            else
                obj.rtDestroyed = true;
        }

        static void DestroyObject(GameObject go) {
            var all = Subtree(go, true);
            // OnDestroy first (the hierarchy is intact meanwhile), then everything goes at once.
            foreach(var g in all)
                foreach(var c in g.rtComponents.ToArray())
                    CallOnDestroy(c);
            foreach(var g in all) {
                foreach(var c in g.rtComponents) {
                    c.rtDestroyed = true;
                    if(c is MonoBehaviour)
                        RuntimeCoroutines.StopAll((MonoBehaviour)c);
                }
                g.rtDestroyed = true;
            }
            go.rtTransform.RawSetParent(null);
            _objectsDirty = true;
        }

        static void DestroyComponent(Component c) {
            CallOnDestroy(c);
            c.rtDestroyed = true;
            if(c is MonoBehaviour)
                RuntimeCoroutines.StopAll((MonoBehaviour)c);
            if(c.rtGo != null)
                c.rtGo.rtComponents.Remove(c);
        }

        static void CallOnDestroy(Component c) {
            var mb = c as MonoBehaviour;
            if(mb == null || !mb.rtAwoken || mb.rtDestroyed || mb.rtOnDestroyCalled || mb.rtGo.rtAsset)
                return;
            mb.rtOnDestroyCalled = true;
            var m = RuntimeMessages.Of(mb.GetType()).OnDestroy;
            if(m != null)
                Invoke(mb, m, null);
        }

        // --- the frame ---

        public static void Frame() {
            InFrame = true;
            FrameIndex++;
            try {
                RuntimeInput.BeginFrame();
                StartPass();
                UpdatePass();
                RuntimeCoroutines.ResumeDue();
                RuntimeScenes.BuildPending();
                // Nothing is drawn before this phase. In Unity, WaitForEndOfFrame resumes only
                // after all cameras and GUI have rendered the frame.
                InEndOfFrame = true;
                RuntimeCoroutines.ResumeEndOfFrame();
                while(PendingDestroy.Count > 0) {
                    var list = PendingDestroy.ToArray();
                    PendingDestroy.Clear();
                    foreach(var o in list)
                        DestroyNow(o);
                }
                Behaviours.RemoveAll(b => b.rtDestroyed);
                CompactObjects();
            }
            finally {
                InEndOfFrame = false;
                InFrame = false;
                RuntimeInput.EndFrame();
                Time += DeltaTime;
            }
        }

        static bool Runs(MonoBehaviour mb) {
            return !mb.rtDestroyed && mb.rtAwoken && mb.rtEnabled && mb.rtGo.activeInHierarchy;
        }

        // Start once for enabled components on active objects (including ones created meanwhile).
        static void StartPass() {
            for(int i = 0; i < Behaviours.Count; i++) {
                var mb = Behaviours[i];
                if(mb.rtStarted || !Runs(mb))
                    continue;
                mb.rtStarted = true;
                var m = RuntimeMessages.Of(mb.GetType()).Start;
                if(m != null)
                    Invoke(mb, m, null);
            }
        }

        static void UpdatePass() {
            foreach(var mb in Behaviours.ToArray()) {
                if(!mb.rtStarted || !Runs(mb))
                    continue;
                var m = RuntimeMessages.Of(mb.GetType()).Update;
                if(m != null)
                    Invoke(mb, m, null);
            }
        }
    }
}
