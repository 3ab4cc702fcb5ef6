// Part of the stand-in for the Unity engine (not the engine itself): asset types — Font,
// Sprite, Texture2D, Shader, Material, Mesh and AudioClip. Nothing is rendered or decoded:
// they are blank placeholders that keep what the code sets.
using System;
using System.Collections.Generic;

namespace UnityEngine {

    public class Font : Object {
    }

    public class Texture2D : Object {
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { }

        // Nothing to read on this host: the texture stays blank.
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }
    }

    // A placeholder sprite is 16x16.
    public class Sprite : Object {
        Texture2D _texture = new Texture2D(16, 16, TextureFormat.RGB24, false);
        Rect _rect = new Rect(0f, 0f, 16f, 16f);

        internal Sprite() { }

        public Texture2D texture { get { return _texture; } }
        public Rect textureRect { get { return _rect; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) {
            return new Sprite { _texture = texture, _rect = rect };
        }
    }

    public class Shader : Object {
        static readonly Dictionary<string, Shader> Found = new Dictionary<string, Shader>();

        internal Shader() { }

        internal static void rtReset() { Found.Clear(); }

        // Any name gives a placeholder shader of that name (the same one each time).
        public static Shader Find(string name) {
            Shader s;
            if(!Found.TryGetValue(name, out s))
                Found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object {
        Color _color = Color.white;

        public Material(Shader shader) { }

        public Color color { get { return _color; } set { _color = value; } }
    }

    // Keeps its arrays (copies in and out, as Unity); bounds follow the vertices.
    public class Mesh : Object {
        Vector3[] _vertices = new Vector3[0];
        internal Color[] rtColors = new Color[0];
        Bounds _bounds;

        public Vector3[] vertices { set { _vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }

        // Nothing is drawn: texture coordinates and triangles are not kept.
        public Vector2[] uv { set { } }
        public int[] triangles { set { } }

        public Color[] colors {
            get { return (Color[])rtColors.Clone(); }
            set { rtColors = (Color[])value.Clone(); }
        }

        public Bounds bounds { get { return _bounds; } }

        public void RecalculateBounds() {
            if(_vertices.Length == 0) {
                _bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach(var v in _vertices) {
                min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
                max = Vector3.Max(max, v);
            }
            _bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        public void RecalculateNormals() { }
    }

    // A placeholder clip lasts 30 s.
    public class AudioClip : Object {
        internal string rtPath;     // Resources path when loaded from there
        internal AudioClip() { }
        public float length { get { return 30f; } }
    }
}
