// Part of the stand-in for the Unity engine (not the engine itself): scenes. A scene is what the
// host registered under its name (a callback creating the root objects); loading it runs that
// callback, then Awake on what it made, as a Unity scene load does.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement {

    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene {
        readonly string _name;
        readonly int _handle;

        internal Scene(string name, int handle) { _name = name; _handle = handle; }

        public string name { get { return _name; } }
        public int handle { get { return _handle; } }
        public bool isLoaded { get { return RuntimeScenes.IndexOf(_handle) >= 0; } }
        public bool IsValid() { return _handle != 0; }

        public GameObject[] GetRootGameObjects() {
            var r = new List<GameObject>();
            foreach(var go in RuntimeCore.Roots())
                if(go.rtScene == _handle)
                    r.Add(go);
            return r.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a._handle == b._handle; }
        public static bool operator !=(Scene a, Scene b) { return a._handle != b._handle; }
        public override bool Equals(object o) { return o is Scene && ((Scene)o)._handle == _handle; }
        public override int GetHashCode() { return _handle; }
    }

    public static class SceneManager {
        public static int sceneCount { get { return RuntimeScenes.Loaded.Count; } }

        // Built on the next frame; the operation is done once the scene's objects exist.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) {
            return RuntimeScenes.Request(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        // In load order.
        public static Scene GetSceneAt(int index) {
            if(index < 0 || index >= RuntimeScenes.Loaded.Count)
                throw new ArgumentException("Invalid scene index " + index);
            return RuntimeScenes.Loaded[index];
        }

        public static Scene GetActiveScene() {
            return RuntimeScenes.Loaded.Count > 0 ? RuntimeScenes.Loaded[0] : default(Scene);
        }

        // Moves the source scene's root objects into the destination and drops the source.
        public static void MergeScenes(Scene sourceScene, Scene destinationScene) {
            if(sourceScene == destinationScene || !sourceScene.isLoaded || !destinationScene.isLoaded)
                throw new ArgumentException("MergeScenes: both scenes must be loaded and different");
            foreach(var go in RuntimeCore.LiveObjects())
                if(go.rtScene == sourceScene.handle)
                    go.rtScene = destinationScene.handle;
            RuntimeScenes.Loaded.RemoveAt(RuntimeScenes.IndexOf(sourceScene.handle));
        }
    }
}

namespace UnityEngine {
    using UnityEngine.SceneManagement;

    internal static class RuntimeScenes {
        public const int DontDestroyHandle = -1;

        sealed class Pending {
            public string Name;
            public LoadSceneMode Mode;
            public AsyncOperation Op;
            public long Frame;
        }

        static readonly Dictionary<string, Action> Registered = new Dictionary<string, Action>();
        static readonly List<Pending> Requests = new List<Pending>();
        public static readonly List<Scene> Loaded = new List<Scene>();
        static int _nextHandle;
        static int _building;      // handle of the scene being built, 0 if none

        public static void Reset() {
            Registered.Clear();
            Requests.Clear();
            Loaded.Clear();
            _building = 0;
        }

        // New root objects go to the scene being built, else the first loaded scene.
        public static int TargetHandle {
            get { return _building != 0 ? _building : Loaded.Count > 0 ? Loaded[0].handle : 0; }
        }

        public static int IndexOf(int handle) {
            for(int i = 0; i < Loaded.Count; i++)
                if(Loaded[i].handle == handle)
                    return i;
            return -1;
        }

        public static void Register(string name, Action build) { Registered[name] = build; }

        public static void LoadNow(string name) {
            Action build;
            if(!Registered.TryGetValue(name, out build))
                throw new ArgumentException("Scene '" + name + "' is not registered");
            Load(name, LoadSceneMode.Single, build);
        }

        public static AsyncOperation Request(string name, LoadSceneMode mode) {
            if(!Registered.ContainsKey(name)) {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            Requests.Add(new Pending { Name = name, Mode = mode, Op = op, Frame = RuntimeCore.FrameIndex });
            return op;
        }

        // Frame phase: requests made before this frame are built now.
        public static void BuildPending() {
            foreach(var p in Requests.ToArray()) {
                if(p.Frame >= RuntimeCore.FrameIndex)
                    continue;
                Requests.Remove(p);
                Load(p.Name, p.Mode, Registered[p.Name]);
                p.Op.rtDone = true;
            }
        }

        static void Load(string name, LoadSceneMode mode, Action build) {
            if(mode == LoadSceneMode.Single) {
                foreach(var go in RuntimeCore.Roots())
                    if(go.rtScene != DontDestroyHandle)
                        RuntimeCore.DestroyNow(go);
                Loaded.Clear();
            }
            var scene = new Scene(name, ++_nextHandle);
            Loaded.Add(scene);
            var before = new HashSet<GameObject>(RuntimeCore.LiveObjects(), ReferenceEqualityComparer.Instance);
            int prev = _building;
            _building = scene.handle;
            RuntimeCore.SuspendAwake();
            try {
                build();
            }
            finally {
                RuntimeCore.ResumeAwake();
                _building = prev;
            }
            // Awake on what the build made, once all of it exists (roots in creation order).
            foreach(var go in RuntimeCore.LiveObjects())
                if(!before.Contains(go) && !go.rtDestroyed) {
                    var root = go.rtTransform.root.rtGo;
                    RuntimeCore.AwakeTree(root);
                }
        }
    }
}
