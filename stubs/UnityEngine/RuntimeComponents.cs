// Part of the stand-in for the Unity engine (not the engine itself): the built-in components —
// Camera, 2D colliders, renderers (which keep what they would draw and describe it for
// Host.DescribeScreen), TextMesh and AudioSource.
using System;
using System.Globalization;

namespace UnityEngine {

    // Orthographic, one world unit a pixel, no rotation. A plain camera has the screen centre at
    // its position; with originBottomLeft (set by tk2dCamera) the screen's bottom-left.
    public class Camera : Behaviour {
        public int cullingMask = -1;
        public float depth;
        internal bool originBottomLeft;

        Vector3 Origin() {
            var p = transform.position;
            return originBottomLeft ? p : new Vector3(p.x - Screen.width / 2f, p.y - Screen.height / 2f, p.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) {
            var o = Origin();
            return new Vector3(o.x + position.x, o.y + position.y, o.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) {
            var o = Origin();
            return new Vector3(position.x - o.x, position.y - o.y, position.z - o.z);
        }

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main {
            get {
                foreach(Camera c in RuntimeCore.FindLive(typeof(Camera)))
                    if(c.enabled && c.gameObject.tag == "MainCamera")
                        return c;
                return null;
            }
        }
    }

    public abstract class Collider2D : Behaviour {
        public bool isTrigger;
        public Vector2 offset;

        // The touch layer asks only enabled colliders on active objects, as Unity's physics.
        public abstract bool OverlapPoint(Vector2 point);
    }

    // A box centred at transform.position + offset (scaled by the lossy scale); rotation ignored.
    public class BoxCollider2D : Collider2D {
        public Vector2 size = new Vector2(1f, 1f);

        public override bool OverlapPoint(Vector2 point) {
            var s = transform.lossyScale;
            var p = transform.position;
            float cx = p.x + offset.x * s.x, cy = p.y + offset.y * s.y;
            float hw = Math.Abs(size.x * s.x) / 2f, hh = Math.Abs(size.y * s.y) / 2f;
            return point.x >= cx - hw && point.x <= cx + hw && point.y >= cy - hh && point.y <= cy + hh;
        }

        // As Unity on AddComponent: the box fits the bounds of the object's renderer, if any: a tk2d
        // sprite's (in Unity, the mesh tk2d builds) or a mesh renderer's mesh.
        internal void FitRenderer() {
            var sprite = GetComponent<tk2dBaseSprite>();
            var f = GetComponent<MeshFilter>();
            Bounds b;
            if(sprite != null)
                b = sprite.GetBounds();
            else if(f != null && f.rtMesh != null && GetComponent<Renderer>() != null)
                b = f.rtMesh.bounds;
            else
                return;
            size = new Vector2(b.size.x, b.size.y);
            offset = new Vector2(b.center.x, b.center.y);
        }
    }

    public class Renderer : Component {
        int _sortingOrder;

        public int sortingOrder { get { return _sortingOrder; } set { _sortingOrder = value; } }

        public Material sharedMaterial { get; set; }

        // Callers set it before reading it, so it is the renderer's own material.
        public Material material { get { return sharedMaterial; } set { sharedMaterial = value; } }

        internal static string Rgba(Color c) {
            return string.Format(CultureInfo.InvariantCulture, "({0:0.##},{1:0.##},{2:0.##},{3:0.##})", c.r, c.g, c.b, c.a);
        }
    }

    public class MeshFilter : Component {
        internal Mesh rtMesh;

        // The first read without a mesh set makes a new one.
        public Mesh mesh {
            get { return rtMesh ?? (rtMesh = new Mesh()); }
            set { rtMesh = value; }
        }
    }

    // Draws its MeshFilter's mesh: described as `mesh` and the vertex colour tinted by the material.
    public class MeshRenderer : Renderer, IScreenDrawable {
        public string Describe() {
            var colors = GetComponent<MeshFilter>().rtMesh.rtColors;
            var c = colors.Length > 0 ? colors[0] : Color.white;
            var m = sharedMaterial;
            if(m != null)
                c = new Color(c.r * m.color.r, c.g * m.color.g, c.b * m.color.b, c.a * m.color.a);
            return "mesh " + Rgba(c);
        }
    }

    public class SpriteRenderer : Renderer, IScreenDrawable {
        Sprite _sprite;
        Color _color = Color.white;

        public Sprite sprite { get { return _sprite; } set { _sprite = value; } }
        public Color color { get { return _color; } set { _color = value; } }

        public string Describe() { return "sprite " + (_sprite == null ? "none" : _sprite.name) + " " + Rgba(_color); }
    }

    // The engine's text renderer.
    public class TextMesh : Component, IScreenDrawable {
        string _text = "";
        Color _color = Color.white;
        int _fontSize;
        Font _font;

        public string text { get { return _text; } set { _text = value; } }
        public Color color { get { return _color; } set { _color = value; } }
        public int fontSize { get { return _fontSize; } set { _fontSize = value; } }
        public Font font { get { return _font; } set { _font = value; } }

        public string Describe() { return "text \"" + _text + "\" " + Renderer.Rgba(_color); }
    }

    // Plays are recorded in Host.Sounds (the clip's Resources path); isPlaying lasts clip.length game seconds, or until Stop when looping.
    public class AudioSource : Behaviour {
        public AudioClip clip;
        public bool loop;
        bool _playing;
        double _startedAt;

        public bool isPlaying {
            get {
                return _playing && (loop || RuntimeCore.Time < _startedAt + clip.length);
            }
        }

        public void Play() {
            Host.Sounds.Add(clip.rtPath);
            _playing = true;
            _startedAt = RuntimeCore.Time;
        }

        public void Stop() { _playing = false; }
    }
}
