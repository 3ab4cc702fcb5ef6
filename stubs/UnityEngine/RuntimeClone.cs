// Part of the stand-in for the Unity engine (not the engine itself): Object.Instantiate.
// Clones a whole GameObject tree; component fields are copied by reflection (values, strings,
// Object references remapped into the clone, arrays and List<T> copied element by element;
// delegates and other plain reference types are left as the constructor made them). Awake runs
// on the clone only once the whole tree exists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {

    internal static class RuntimeClone {
        static readonly Dictionary<Type, FieldInfo[]> FieldCache = new Dictionary<Type, FieldInfo[]>();

        public static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation) {
            if(ReferenceEquals(original, null) || original.rtDestroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject;
            var comp = original as Component;
            if(go == null && comp == null) {
                var copy = original.rtShallowClone();
                copy.rtName = original.rtName + "(Clone)";
                return copy;
            }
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
            return go != null ? root : (Object)map[comp];
        }

        static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map) {
            var g = new GameObject(src.rtName, false);
            g.tag = src.tag;
            g.layer = src.layer;
            g.hideFlags = src.hideFlags;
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
                nc.hideFlags = c.hideFlags;
                if(c is Behaviour)
                    ((Behaviour)nc).rtEnabled = ((Behaviour)c).rtEnabled;
                map[c] = nc;
            }
            foreach(var child in src.rtTransform.rtChildren)
                CloneTree(child.rtGo, t, map);
            return g;
        }

        // Instance fields declared below the engine's base classes, except [NonSerialized] and delegates.
        static FieldInfo[] FieldsOf(Type type) {
            FieldInfo[] fs;
            if(FieldCache.TryGetValue(type, out fs))
                return fs;
            var list = new List<FieldInfo>();
            for(var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour)
                    && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach(var f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if(!f.IsDefined(typeof(NonSerializedAttribute), false) && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        list.Add(f);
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
            if(!ReferenceEquals(o, null)) {
                Object m;
                return map.TryGetValue(o, out m) ? m : o;
            }
            var arr = v as Array;
            if(arr != null)
                return RemapArray(arr, map);
            var type = v.GetType();
            if(type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) {
                var list = (IList)Activator.CreateInstance(type);
                foreach(var e in (IList)v)
                    list.Add(RemapElement(e, map));
                return list;
            }
            copied = false;
            return null;
        }

        // Inside arrays and lists: Object elements remapped, anything else kept as it is.
        static object RemapElement(object e, Dictionary<Object, Object> map) {
            var o = e as Object;
            Object m;
            return !ReferenceEquals(o, null) && map.TryGetValue(o, out m) ? m : e;
        }

        static Array RemapArray(Array a, Dictionary<Object, Object> map) {
            var copy = (Array)a.Clone();
            if(a.Length == 0 || a.GetType().GetElementType().IsValueType)
                return copy;
            var idx = new int[a.Rank];
            for(int n = 0; n < a.Length; n++) {
                int r = n;
                for(int d = a.Rank - 1; d >= 0; d--) {
                    int len = a.GetLength(d);
                    idx[d] = a.GetLowerBound(d) + r % len;
                    r /= len;
                }
                copy.SetValue(RemapElement(a.GetValue(idx), map), idx);
            }
            return copy;
        }
    }
}
