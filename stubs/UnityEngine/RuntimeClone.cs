// Part of the stand-in for the Unity engine (not the engine itself): Object.Instantiate.
// Clones a whole GameObject tree (callers clone prefabs: a GameObject or a component of one);
// component fields are copied by reflection (values, strings, Object references remapped into
// the clone; other reference types, such as arrays and lists, are left as the constructor made
// them, as the prefabs' are). Awake runs on the clone only once the whole tree exists.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

    internal static class RuntimeClone {
        static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();

        public static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation) {
            var go = original as GameObject;
            var comp = original as Component;
            var src = go ?? comp.rtGo;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            RuntimeCore.SuspendAwake();
            try {
                root = CloneTree(src, null, map);
                foreach(var pair in new List<KeyValuePair<Object, Object>>(map))
                    if(pair.Key is Component && !(pair.Key is Transform))
                        CopyFields((Component)pair.Key, (Component)pair.Value, map);
                root.rtName = src.rtName + "(Clone)";
                if(placed) {
                    root.rtTransform.rtLocalPosition = position;
                    root.rtTransform.rtLocalRotation = rotation;
                }
            }
            finally {
                RuntimeCore.ResumeAwake();
            }
            RuntimeCore.AwakeTree(root);
            return go != null ? root : map[comp];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
            var g = new GameObject(src.rtName, false);
            g.tag = src.tag;
            g.layer = src.layer;
            g.rtActiveSelf = src.rtActiveSelf;
            var t = g.rtTransform;
            t.rtLocalPosition = src.rtTransform.rtLocalPosition;
            t.rtLocalRotation = src.rtTransform.rtLocalRotation;
            t.rtLocalScale = src.rtTransform.rtLocalScale;
            t.RawSetParent(parent);
            map[src] = g;
            map[src.rtTransform] = t;
            foreach(var c in src.rtComponents) {
                if(c is Transform || c.rtDestroyed)
                    continue;
                var nc = RuntimeCore.AddComponentRaw(g, c.GetType());
                if(c is Behaviour)
                    ((Behaviour)nc).rtEnabled = ((Behaviour)c).rtEnabled;
                map[c] = nc;
            }
            foreach(var child in src.rtTransform.rtChildren)
                CloneTree(child.rtGo, t, map);
            return g;
        }

        // Instance fields declared below the engine's base classes.
        static FieldInfo[] FieldsOf(Type type) {
            FieldInfo[] fs;
            if(FieldCache.TryGetValue(type, out fs))
                return fs;
            var list = new List<FieldInfo>();
            for(var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                    && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                list.AddRange(t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic));
            return FieldCache[type] = list.ToArray();
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map) {
            foreach(var f in FieldsOf(src.GetType())) {
                bool copied;
                var v = Remap(f.GetValue(src), map, out copied);
                if(copied)
                    f.SetValue(dst, v);
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map, out bool copied) {
            copied = true;
            if(v == null || v is string || v.GetType().IsValueType)
                return v;
            var o = v as Object;
            Object m;
            if(!ReferenceEquals(o, null))
                return map.TryGetValue(o, out m) ? m : o;
            copied = false;
            return null;
        }
    }
}
