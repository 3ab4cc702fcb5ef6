// Part of the stand-in for the Unity engine (not the engine itself): Resources and TextAsset.
// Prefabs are plain text files (<path>.prefab, format in the project notes) read into asset
// objects; texts come from .bytes/.txt; art (fonts, sprites, clips, sprite collections) is a
// blank placeholder made on request, cached per path and type.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine {

    public class TextAsset : Object {
        readonly string _text;

        internal TextAsset(string text) { _text = text; }

        public string text { get { return _text; } }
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

        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

        // Callers ask for GameObjects and components of existing prefabs, texts and placeholders.
        public static Object Load(string path, Type type) {
            bool isComponent = typeof(Component).IsAssignableFrom(type);
            if(type == typeof(GameObject) || isComponent) {
                var prefab = LoadPrefab(path);
                if(prefab != null)
                    return isComponent ? (Object)prefab.GetComponent(type) : prefab;
            }
            if(type == typeof(TextAsset))
                return LoadText(path);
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
            if(typeof(Component).IsAssignableFrom(type))
                o = RuntimeCore.AddComponentRaw(new GameObject(LastPart(path), true), type);
            else {
                o = (Object)Activator.CreateInstance(type, true);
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
            t = new TextAsset(File.ReadAllText(file));
            return Texts[path] = t;
        }

        static GameObject LoadPrefab(string path) {
            GameObject go;
            if(Prefabs.TryGetValue(path, out go))
                return go;
            var file = FindFile(path, ".prefab");
            if(file == null)
                return null;
            go = RuntimePrefab.Parse(File.ReadAllLines(file));
            return Prefabs[path] = go;
        }

        static string FindFile(string path, string ext) {
            var full = Path.Combine(Host.ResourcesPath, path.Replace('/', Path.DirectorySeparatorChar) + ext);
            return File.Exists(full) ? full : null;
        }
    }

    // Reads the prefab text format into asset objects (no lifecycle: Awake runs on Instantiate's clones).
    internal static class RuntimePrefab {
        sealed class Ctx {
            public int Indent;
            public GameObject Go;
            public Component Comp;
        }

        public static GameObject Parse(string[] lines) {
            var stack = new List<Ctx>();
            foreach(var raw in lines) {
                var line = raw.Trim();
                if(line.StartsWith("#"))
                    continue;
                int indent = raw.Length - raw.TrimStart().Length;
                while(stack.Count > 0 && stack[stack.Count - 1].Indent >= indent)
                    stack.RemoveAt(stack.Count - 1);
                var top = stack.Count > 0 ? stack[stack.Count - 1] : null;
                if(line.StartsWith("object ")) {
                    var go = new GameObject(line.Substring(7), true);
                    if(top != null)
                        go.rtTransform.RawSetParent(top.Go.rtTransform);
                    stack.Add(new Ctx { Indent = indent, Go = go });
                }
                else if(line.StartsWith("component ")) {
                    var c = RuntimeCore.AddComponentRaw(top.Go, ComponentType(line.Substring(10)));
                    stack.Add(new Ctx { Indent = indent, Go = top.Go, Comp = c });
                }
                else {
                    int eq = line.IndexOf('=');
                    var key = line.Substring(0, eq).Trim();
                    var value = line.Substring(eq + 1).Trim();
                    if(top.Comp != null) {
                        // A public field of the component (base classes too).
                        var f = top.Comp.GetType().GetField(key);
                        f.SetValue(top.Comp, Convert(value, f.FieldType));
                    }
                    else if(key == "tag")
                        top.Go.tag = value;
                    else if(key == "layer")
                        top.Go.layer = (int)Convert(value, typeof(int));
                    else    // position
                        top.Go.rtTransform.rtLocalPosition = (Vector3)Convert(value, typeof(Vector3));
                }
            }
            return stack[0].Go;
        }

        // Numbers and strings as written, Vector2/Vector3 as "x y [z]", Objects as Resources paths.
        static object Convert(string s, Type t) {
            if(t == typeof(string) || t.IsPrimitive)
                return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
            if(typeof(Object).IsAssignableFrom(t))
                return Resources.Load(s, t);
            var f = Array.ConvertAll(s.Split(' '), x => float.Parse(x, CultureInfo.InvariantCulture));
            return t == typeof(Vector2) ? (object)new Vector2(f[0], f[1]) : new Vector3(f[0], f[1], f[2]);
        }

        // A Component type of the game assembly by full or simple name.
        static Type ComponentType(string name) {
            foreach(var t in typeof(Object).Assembly.GetTypes())
                if((t.FullName == name || t.Name == name) && typeof(Component).IsAssignableFrom(t))
                    return t;
            return null;
        }
    }
}
