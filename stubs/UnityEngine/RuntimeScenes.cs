// Part of the stand-in for the Unity engine (not the engine itself): scenes. A scene is what the
// host registered under its name (a callback creating the root objects); loading it runs that
// callback, then Awake on what it made, as a Unity scene load does.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement {

    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene {
        internal readonly int rtHandle;

        internal Scene(int handle) { rtHandle = handle; }
    }

    public static class SceneManager {
        // Built on the next frame; the operation is done once the scene's objects exist.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) {
            return RuntimeScenes.Request(sceneName, mode);
        }

        // In load order.
        public static Scene GetSceneAt(int index) { return RuntimeScenes.Loaded[index]; }

        // Moves the source scene's root objects into the destination and drops the source.
        public static void MergeScenes(Scene sourceScene, Scene destinationScene) {
            foreach(var go in RuntimeCore.LiveObjects())
                if(go.rtScene == sourceScene.rtHandle)
                    go.rtScene = destinationScene.rtHandle;
            RuntimeScenes.Loaded.Remove(sourceScene);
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
            get { return _building != 0 ? _building : Loaded.Count > 0 ? Loaded[0].rtHandle : 0; }
        }

        public static void Register(string name, Action build) { Registered[name] = build; }

        public static void LoadNow(string name) { Load(LoadSceneMode.Single, Registered[name]); }

        // Callers load registered scenes.
        public static AsyncOperation Request(string name, LoadSceneMode mode) {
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
                Load(p.Mode, Registered[p.Name]);
                p.Op.rtDone = true;
            }
        }

        static void Load(LoadSceneMode mode, Action build) {
            if(mode == LoadSceneMode.Single) {
                foreach(var go in RuntimeCore.Roots())
                    if(go.rtScene != DontDestroyHandle)
                        RuntimeCore.DestroyNow(go);
                Loaded.Clear();
            }
            var scene = new Scene(++_nextHandle);
            Loaded.Add(scene);
            var before = new HashSet<GameObject>(RuntimeCore.LiveObjects(), ReferenceEqualityComparer.Instance);
            int prev = _building;
            _building = scene.rtHandle;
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
                if(!before.Contains(go) && !go.rtDestroyed)
                    RuntimeCore.AwakeTree(go.rtTransform.root.rtGo);
        }
    }
}
