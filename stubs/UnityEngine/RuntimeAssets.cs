// Part of the stand-in for the Unity engine (not the engine itself): asset types — Font,
// Sprite, Texture2D, Shader, Material, Mesh and AudioClip. Nothing is rendered or decoded:
// they are blank placeholders that keep what the code sets.
using System;
using System.Collections.Generic;

namespace UnityEngine {

    public class Font : Object {
        public Font() { }
        public Font(string name) { rtName = name; }
    }

    public class Texture : Object {
        internal int rtWidth = 16, rtHeight = 16;
        public int width { get { return rtWidth; } }
        public int height { get { return rtHeight; } }
    }

    public class Texture2D : Texture {
        readonly TextureFormat _format;

        internal Texture2D() { }

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGB24, false) { }

        public Texture2D(int width, int height, TextureFormat format, bool mipmap) {
            rtWidth = width;
            rtHeight = height;
            _format = format;
        }

        public TextureFormat format { get { return _format; } }

        // Nothing to read on this host: the texture stays blank.
        public void ReadPixels(Rect source, int destX, int destY) { }
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
    }

    // A placeholder sprite is 16x16.
    public class Sprite : Object {
        Texture2D _texture;
        Rect _rect;
        Vector2 _pivot;
        float _pixelsPerUnit = 100f;

        internal Sprite() {
            _texture = new Texture2D(16, 16);
            _rect = new Rect(0f, 0f, 16f, 16f);
            _pivot = new Vector2(8f, 8f);
        }

        public Texture2D texture { get { return _texture; } }
        public Rect textureRect { get { return _rect; } }
        public Rect rect { get { return _rect; } }
        public Vector2 pivot { get { return _pivot; } }
        public float pixelsPerUnit { get { return _pixelsPerUnit; } }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
            return Create(texture, rect, pivot, 100f, 0, SpriteMeshType.FullRect);
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) {
            return Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.FullRect);
        }

        // pivot is normalised (0..1) as in Unity; Sprite.pivot is in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) {
            var s = new Sprite();
            s._texture = texture;
            s._rect = rect;
            s._pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s._pixelsPerUnit = pixelsPerUnit;
            return s;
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
        Shader _shader;
        Color _color = Color.white;

        internal Material() : this((Shader)null) { }

        public Material(Shader shader) {
            _shader = shader;
            rtName = shader == null ? "Default-Material" : shader.name;
        }

        public Material(Material source) {
            _shader = source._shader;
            _color = source._color;
            rtName = source.rtName;
        }

        public Shader shader { get { return _shader; } set { _shader = value; } }
        public Color color { get { return _color; } set { _color = value; } }
    }

    // Keeps its arrays (copies in and out, as Unity); bounds follow the vertices.
    public class Mesh : Object {
        Vector3[] _vertices = new Vector3[0];
        Vector2[] _uv = new Vector2[0];
        int[] _triangles = new int[0];
        internal Color[] rtColors = new Color[0];
        Bounds _bounds;

        public Vector3[] vertices {
            get { return (Vector3[])_vertices.Clone(); }
            set { _vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        public Vector2[] uv {
            get { return (Vector2[])_uv.Clone(); }
            set { _uv = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public int[] triangles {
            get { return (int[])_triangles.Clone(); }
            set { _triangles = value == null ? new int[0] : (int[])value.Clone(); }
        }

        public Color[] colors {
            get { return (Color[])rtColors.Clone(); }
            set { rtColors = value == null ? new Color[0] : (Color[])value.Clone(); }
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
