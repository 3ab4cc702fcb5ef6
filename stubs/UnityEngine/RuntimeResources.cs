// Part of the stand-in for the Unity engine (not the engine itself): Resources and TextAsset.
// Prefabs are plain text files (<path>.prefab, format in the project notes) read into asset
// objects; texts come from .bytes/.txt; art (fonts, sprites, clips, sprite collections) is a
// blank placeholder made on request, cached per path and type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace UnityEngine {

    public class TextAsset : Object {
        readonly string _text;
        readonly byte[] _bytes;

        public TextAsset() : this("") { }
        public TextAsset(string text) { _text = text ?? ""; _bytes = System.Text.Encoding.UTF8.GetBytes(_text); }
        internal TextAsset(string text, byte[] bytes) { _text = text; _bytes = bytes; }

        public string text { get { return _text; } }
        public byte[] bytes { get { return _bytes; } }
        public override string ToString() { return _text; }
    }

    public static class Resources {
        static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, TextAsset> Texts = new Dictionary<string, TextAsset>();
        static readonly Dictionary<KeyValuePair<string, Type>, Object> Placeholders = new Dictionary<KeyValuePair<string, Type>, Object>();

        internal static void rtReset() {
            Prefabs.Clear();
            Texts.Clear();
            Placeholders.Clear();
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        public static Object Load(string path, Type systemTypeInstance) {
            var type = systemTypeInstance;
            if(path == null || type == null)
                throw new ArgumentNullException(path == null ? "path" : "systemTypeInstance");
            bool isComponent = typeof(Component).IsAssignableFrom(type);
            if(type == typeof(Object) || type == typeof(GameObject) || isComponent) {
                var prefab = LoadPrefab(path);
                if(prefab != null)
                    return isComponent ? (Object)prefab.GetComponent(type) : prefab;
                if(type == typeof(GameObject))
                    return null;
            }
            if(type == typeof(Object) || type == typeof(TextAsset)) {
                var text = LoadText(path);
                if(text != null || type == typeof(TextAsset))
                    return text;
            }
            if(type == typeof(Object) || type.IsAbstract || !typeof(Object).IsAssignableFrom(type))
                return null;
            return Placeholder(path, type);
        }

        static string LastPart(string path) {
            var i = path.LastIndexOf('/');
            return i < 0 ? path : path.Substring(i + 1);
        }

        // A blank object: a Component lives on a hidden asset GameObject named after the path.
        static Object Placeholder(string path, Type type) {
            var key = new KeyValuePair<string, Type>(path, type);
            Object o;
            if(Placeholders.TryGetValue(key, out o))
                return o;
            if(typeof(Component).IsAssignableFrom(type)) {
                var go = new GameObject(LastPart(path), true);
                go.hideFlags = HideFlags.DontSave;
                o = RuntimeCore.AddComponentRaw(go, type);
            }
            else {
                try {
                    o = (Object)Activator.CreateInstance(type, true);
                }
                catch(TargetInvocationException e) {
                    throw e.InnerException;
                }
                o.rtName = LastPart(path);
                if(o is AudioClip)
                    ((AudioClip)o).rtPath = path;
            }
            return Placeholders[key] = o;
        }

        static TextAsset LoadText(string path) {
            TextAsset t;
            if(Texts.TryGetValue(path, out t))
                return t;
            var file = FindFile(path, ".bytes") ?? FindFile(path, ".txt");
            if(file == null)
                return null;
            var bytes = File.ReadAllBytes(file);
            t = new TextAsset(File.ReadAllText(file), bytes) { name = LastPart(path) };
            return Texts[path] = t;
        }

        static GameObject LoadPrefab(string path) {
            GameObject go;
            if(Prefabs.TryGetValue(path, out go))
                return go;
            var file = FindFile(path, ".prefab");
            if(file == null)
                return null;
            go = RuntimePrefab.Parse(File.ReadAllLines(file), path + ".prefab");
            return Prefabs[path] = go;
        }

        // Resources paths are case-insensitive in Unity: exact match first, then any case.
        static string FindFile(string path, string ext) {
            var full = Path.Combine(Host.ResourcesPath, path.Replace('/', Path.DirectorySeparatorChar) + ext);
            if(File.Exists(full))
                return full;
            var dir = Host.ResourcesPath;
            var parts = (path + ext).Split('/');
            for(int i = 0; i < parts.Length; i++) {
                if(!Directory.Exists(dir))
                    return null;
                string found = null;
                var entries = i == parts.Length - 1 ? Directory.GetFiles(dir) : Directory.GetDirectories(dir);
                foreach(var e in entries)
                    if(string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase)) {
                        found = e;
                        break;
                    }
                if(found == null)
                    return null;
                dir = found;
            }
            return dir;
        }
    }

    // Reads the prefab text format into asset objects (no lifecycle: Awake runs on Instantiate's clones).
    internal static class RuntimePrefab {
        static Dictionary<string, Type> _fullNames, _simpleNames;
        static readonly HashSet<Assembly> Indexed = new HashSet<Assembly>();

        sealed class Ctx {
            public int Indent;
            public GameObject Go;
            public Component Comp;
        }

        public static GameObject Parse(string[] lines, string source) {
            GameObject root = null;
            var stack = new List<Ctx>();
            for(int n = 0; n < lines.Length; n++) {
                var raw = lines[n].Replace("\t", "  ");
                var line = raw.Trim();
                if(line.Length == 0 || line.StartsWith("#"))
                    continue;
                int indent = raw.Length - raw.TrimStart().Length;
                while(stack.Count > 0 && stack[stack.Count - 1].Indent >= indent)
                    stack.RemoveAt(stack.Count - 1);
                var top = stack.Count > 0 ? stack[stack.Count - 1] : null;
                GameObject owner = null;
                for(int i = stack.Count - 1; i >= 0 && owner == null; i--)
                    owner = stack[i].Comp == null ? stack[i].Go : null;
                try {
                    if(line.StartsWith("object ")) {
                        var name = line.Substring(7).Trim();
                        if(owner == null && root != null)
                            throw new FormatException("a second root object");
                        var go = new GameObject(name, true);
                        if(owner != null)
                            go.rtTransform.RawSetParent(owner.rtTransform);
                        else
                            root = go;
                        stack.Add(new Ctx { Indent = indent, Go = go });
                    }
                    else if(line.StartsWith("component ")) {
                        if(owner == null)
                            throw new FormatException("component outside an object");
                        var c = RuntimeCore.AddComponentRaw(owner, ComponentType(line.Substring(10).Trim()));
                        stack.Add(new Ctx { Indent = indent, Go = owner, Comp = c });
                    }
                    else {
                        int eq = line.IndexOf('=');
                        if(eq <= 0 || top == null)
                            throw new FormatException("expected `object`, `component` or `name = value`");
                        var key = line.Substring(0, eq).Trim();
                        var value = line.Substring(eq + 1).Trim();
                        if(top.Comp != null)
                            SetMember(top.Comp, key, value);
                        else
                            SetObject(top.Go, key, value);
                    }
                }
                catch(Exception e) {
                    if(e is TargetInvocationException && e.InnerException != null)
                        e = e.InnerException;
                    throw new InvalidDataException(source + ":" + (n + 1) + ": " + e.Message, e);
                }
            }
            if(root == null)
                throw new InvalidDataException(source + ": no object");
            return root;
        }

        static void SetObject(GameObject go, string key, string value) {
            switch(key) {
                case "name": go.rtName = value; break;
                case "tag": go.tag = value; break;
                case "layer": go.layer = int.Parse(value, CultureInfo.InvariantCulture); break;
                case "active": go.rtActiveSelf = ParseBool(value); break;
                case "position":
                case "localPosition": go.rtTransform.rtLocalPosition = (Vector3)Convert(value, typeof(Vector3)); break;
                case "rotation":
                case "localRotation": go.rtTransform.rtLocalRotation = (Quaternion)Convert(value, typeof(Quaternion)); break;
                case "scale":
                case "localScale": go.rtTransform.rtLocalScale = (Vector3)Convert(value, typeof(Vector3)); break;
                default: throw new FormatException("unknown object setting `" + key + "`");
            }
        }

        const BindingFlags Members = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // A field, else a settable property, of the component (any visibility, base classes too).
        static void SetMember(Component c, string key, string value) {
            for(var t = c.GetType(); t != null && t != typeof(object); t = t.BaseType) {
                var f = t.GetField(key, Members);
                if(f != null) {
                    f.SetValue(c, Convert(value, f.FieldType));
                    return;
                }
                var p = t.GetProperty(key, Members);
                if(p != null && p.GetIndexParameters().Length == 0) {
                    var set = p.GetSetMethod(true);
                    if(set == null)
                        throw new FormatException("property `" + key + "` of " + c.GetType().Name + " has no setter");
                    set.Invoke(c, new[] { Convert(value, p.PropertyType) });
                    return;
                }
            }
            throw new FormatException(c.GetType().Name + " has no field or property `" + key + "`");
        }

        static bool ParseBool(string s) {
            if(s == "1")
                return true;
            if(s == "0")
                return false;
            return bool.Parse(s);
        }

        static float[] Floats(string s, int min, int max) {
            var parts = s.Split(new[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if(parts.Length < min || parts.Length > max)
                throw new FormatException("expected " + min + (max > min ? ".." + max : "") + " numbers, got `" + s + "`");
            var r = new float[max];
            for(int i = 0; i < parts.Length; i++)
                r[i] = float.Parse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture);
            if(parts.Length < max && max == 4 && min == 3)
                r[3] = 1f;   // colour alpha
            return r;
        }

        internal static object Convert(string s, Type t) {
            if(t == typeof(string))
                return s;
            var under = Nullable.GetUnderlyingType(t);
            if(under != null)
                return s == "null" || s.Length == 0 ? null : Convert(s, under);
            if(t.IsEnum)
                return Enum.Parse(t, s.Replace('|', ','), true);
            if(t == typeof(bool))
                return ParseBool(s);
            if(t.IsPrimitive || t == typeof(decimal))
                return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            if(t == typeof(Vector2)) {
                var f = Floats(s, 2, 2);
                return new Vector2(f[0], f[1]);
            }
            if(t == typeof(Vector3)) {
                var f = Floats(s, 2, 3);
                return new Vector3(f[0], f[1], f[2]);
            }
            if(t == typeof(Quaternion)) {
                var f = Floats(s, 3, 3);
                return Quaternion.Euler(f[0], f[1], f[2]);
            }
            if(t == typeof(Color)) {
                var f = Floats(s, 3, 4);
                return new Color(f[0], f[1], f[2], f[3]);
            }
            if(t == typeof(Rect)) {
                var f = Floats(s, 4, 4);
                return new Rect(f[0], f[1], f[2], f[3]);
            }
            if(typeof(Object).IsAssignableFrom(t)) {
                if(s.Length == 0 || s == "null")
                    return null;
                var o = Resources.Load(s, t);
                if(ReferenceEquals(o, null))
                    throw new FormatException("no " + t.Name + " at Resources path `" + s + "`");
                return o;
            }
            if(t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))) {
                var et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                var items = s.Length == 0 ? new string[0] : s.Split(',');
                var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(et));
                foreach(var item in items)
                    list.Add(Convert(item.Trim(), et));
                if(!t.IsArray)
                    return list;
                var arr = Array.CreateInstance(et, list.Count);
                list.CopyTo(arr, 0);
                return arr;
            }
            throw new FormatException("cannot read a " + t.Name + " from text");
        }

        // Full name (exact) first, then a simple name only one Component type has: the game
        // assembly first, then (for test code) the other loaded assemblies.
        static Type ComponentType(string name) {
            if(_fullNames == null) {
                _fullNames = new Dictionary<string, Type>();
                _simpleNames = new Dictionary<string, Type>();
                Index(typeof(Object).Assembly);
            }
            Type r;
            if(!_fullNames.ContainsKey(name) && !_simpleNames.ContainsKey(name))
                foreach(var a in AppDomain.CurrentDomain.GetAssemblies())
                    if(a != typeof(Object).Assembly && !a.IsDynamic && Indexed.Add(a))
                        Index(a);
            if(_fullNames.TryGetValue(name, out r))
                return r;
            if(!_simpleNames.TryGetValue(name, out r))
                throw new FormatException("no component type `" + name + "`");
            if(r == null)
                throw new FormatException("component type `" + name + "` is ambiguous: use its full name");
            return r;
        }

        static void Index(Assembly a) {
            Type[] types;
            try {
                types = a.GetTypes();
            }
            catch(ReflectionTypeLoadException e) {
                types = e.Types;
            }
            foreach(var t in types) {
                if(t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsGenericTypeDefinition)
                    continue;
                var full = t.FullName.Replace('+', '.');
                if(!_fullNames.ContainsKey(full))
                    _fullNames[full] = t;
                if(!_simpleNames.ContainsKey(t.Name))
                    _simpleNames[t.Name] = t;
                else if(_simpleNames[t.Name] != null && _simpleNames[t.Name].Assembly == a)
                    _simpleNames[t.Name] = null;
            }
        }
    }
}
