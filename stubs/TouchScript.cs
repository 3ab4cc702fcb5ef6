// Stands in for TouchScript, the touch and gesture library the game reads input with: the touch
// manager, its layers, the input sources and the gestures src/ uses. One pointer (the host's,
// through Input) while a MouseInput is enabled; MobileInput delivers nothing on this host.
using System;
using System.Collections.Generic;
using TouchScript.Gestures;
using TouchScript.InputSources;
using TouchScript.Layers;
using UnityEngine;

namespace TouchScript {
    public interface ITouchManager {
        IList<TouchLayer> Layers { get; }
        bool AddLayer(TouchLayer layer, int index);
        void ChangeLayerIndex(int at, int to);
    }

    public class Tags {
    }

    // The pointer's touch: where it began, was and is, the layer and object it hit, and the gestures
    // it feeds (the hit object's, then its parents').
    internal class TouchPoint {
        public TouchManager Manager;
        public Vector2 Start, Previous, Position;
        public TouchLayer Layer;
        public readonly List<Gesture> Gestures = new List<Gesture>();

        // Once one gesture recognizes, the others on this touch fail; press and release keep
        // reporting their own down and up.
        public void Recognized(Gesture by) {
            foreach (var g in Gestures)
                if (g != by && g != null && g.Exclusive && g.Active)
                    g.SetState(Gesture.GestureState.Failed);
        }
    }

    // Reads the pointer through an enabled input source each frame, finds what it touches through
    // the layers in order (the first hit takes the touch) and feeds the gestures.
    public class TouchManager : MonoBehaviour, ITouchManager {
        internal static TouchManager _instance;
        readonly List<TouchLayer> _layers = new List<TouchLayer>();
        TouchPoint _touch;

        // Set by Awake: the SceneController prefab wakes it before its layers.
        public static ITouchManager Instance { get { return _instance; } }

        public IList<TouchLayer> Layers { get { return _layers; } }

        // Puts the layer at index, moving it there when it is already listed.
        public bool AddLayer(TouchLayer layer, int index) {
            _layers.Remove(layer);
            _layers.Insert(Math.Max(0, Math.Min(index, _layers.Count)), layer);
            return true;
        }

        public void ChangeLayerIndex(int at, int to) {
            var layer = _layers[at];
            _layers.RemoveAt(at);
            _layers.Insert(to, layer);
        }

        void Awake() {
            _instance = this;
        }

        void Update() {
            MouseInput source = null;
            foreach (var s in FindObjectsOfType<MouseInput>())
                if (s.isActiveAndEnabled) {
                    source = s;
                    break;
                }
            if (source == null)
                return;
            Vector2 pos = Input.mousePosition;
            if (Input.GetMouseButtonDown(0)) {
                Begin(pos);
            } else if (_touch != null && Input.GetMouseButton(0)) {
                Move(pos);
            }
            if (_touch != null && Input.GetMouseButtonUp(0)) {
                Move(pos);
                End();
            }
        }

        // The object under a screen point: the first layer in order that hits something.
        internal Transform Hit(Vector2 screenPos, out TouchLayer hitLayer) {
            foreach (var layer in _layers.ToArray()) {
                Transform target;
                if (layer != null && layer.isActiveAndEnabled && layer.Hit(screenPos, out target)) {
                    hitLayer = layer;
                    return target;
                }
            }
            hitLayer = null;
            return null;
        }

        void Begin(Vector2 pos) {
            var touch = new TouchPoint { Manager = this, Start = pos, Previous = pos, Position = pos };
            var target = Hit(pos, out touch.Layer);
            if (target != null) {
                for (var t = target; t != null; t = t.parent)
                    foreach (var g in t.GetComponents<Gesture>())
                        if (g.enabled)
                            touch.Gestures.Add(g);
            }
            _touch = touch;
            foreach (var g in touch.Gestures)
                g.Prepare(touch);
            foreach (var g in touch.Gestures.ToArray())
                if (g != null && g.Active)
                    g.TouchBegan(touch);
        }

        void Move(Vector2 pos) {
            if (pos == _touch.Position)
                return;
            _touch.Previous = _touch.Position;
            _touch.Position = pos;
            foreach (var g in _touch.Gestures.ToArray())
                if (g != null && g.Active)
                    g.TouchMoved(_touch);
        }

        void End() {
            var touch = _touch;
            _touch = null;
            foreach (var g in touch.Gestures.ToArray())
                if (g != null && g.Active)
                    g.TouchEnded(touch);
        }
    }
}

namespace TouchScript.Layers {
    // Finds what a screen point touches.
    public abstract class TouchLayer : MonoBehaviour {
        internal abstract bool Hit(Vector2 screenPos, out Transform target);
        internal abstract Vector3 ToWorld(Vector2 screenPos);
    }

    // Hits, on active objects, the front-most enabled Collider2D (nearest the camera by z; on a
    // tie the later in hierarchy order) on a layer the camera on this object renders, whose box
    // holds the touch point in world space.
    public class CameraLayer2D : TouchLayer {
        void Awake() {
            var manager = TouchManager.Instance;
            manager.AddLayer(this, manager.Layers.Count);
        }

        void OnDestroy() {
            TouchManager._instance.Layers.Remove(this);
        }

        internal override Vector3 ToWorld(Vector2 screenPos) {
            var cam = GetComponent<Camera>();
            return cam.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, 0f));
        }

        internal override bool Hit(Vector2 screenPos, out Transform target) {
            target = null;
            var cam = GetComponent<Camera>();
            Vector2 point = ToWorld(screenPos);
            Collider2D best = null;
            foreach (var c in FindObjectsOfType<Collider2D>()) {
                if (!c.isActiveAndEnabled || (cam.cullingMask & (1 << c.gameObject.layer)) == 0 || !c.OverlapPoint(point))
                    continue;
                float z = c.transform.position.z, bestZ = best == null ? 0f : best.transform.position.z;
                if (best == null || z < bestZ || (z == bestZ && Precedes(best.transform, c.transform)))
                    best = c;
            }
            if (best == null)
                return false;
            target = best.transform;
            return true;
        }

        // Whether a comes before b in hierarchy order (both under one root, as on this host's
        // screens): parents before children and siblings by index.
        static bool Precedes(Transform a, Transform b) {
            List<int> pa = Path(a), pb = Path(b);
            for (int i = 0; i < pa.Count && i < pb.Count; i++)
                if (pa[i] != pb[i])
                    return pa[i] < pb[i];
            return pa.Count < pb.Count;
        }

        // Sibling indices from the root down to t.
        static List<int> Path(Transform t) {
            var path = new List<int>();
            for (; t.parent != null; t = t.parent) {
                var p = t.parent;
                for (int i = 0; i < p.childCount; i++)
                    if (p.GetChild(i) == t) {
                        path.Insert(0, i);
                        break;
                    }
            }
            return path;
        }
    }
}

namespace TouchScript.InputSources {
    // The host's pointer (Input) while enabled.
    public class MouseInput : MonoBehaviour {
    }

    // Touch screen input: there is none on this host, so it delivers nothing.
    public class MobileInput : MonoBehaviour {
    }
}

namespace TouchScript.Gestures {
    public class GestureStateChangeEventArgs : EventArgs {
        public GestureStateChangeEventArgs(Gesture.GestureState state) {
            State = state;
        }

        public Gesture.GestureState State { get; private set; }
    }

    // Recognizes something in the touches that begin on its object or its children.
    public abstract class Gesture : MonoBehaviour {
        public enum GestureState { Possible, Began, Changed, Ended, Failed }

        // Most movement (pixels) a tap allows; a pan begins past it.
        internal const float MovementThreshold = 10f;

        GestureState _state;
        TouchPoint _touch;

        public GestureState State { get { return _state; } }

        public event EventHandler<GestureStateChangeEventArgs> StateChanged;

        // Whether its recognizing makes the others on the touch fail, and theirs makes it fail.
        internal virtual bool Exclusive { get { return true; } }

        internal bool Active {
            get { return _state == GestureState.Possible || _state == GestureState.Began || _state == GestureState.Changed; }
        }

        internal virtual void Prepare(TouchPoint touch) {
            _touch = touch;
            _state = GestureState.Possible;
        }

        internal void SetState(GestureState state) {
            if (Exclusive && (state == GestureState.Began || state == GestureState.Ended) && _touch != null)
                _touch.Recognized(this);
            _state = state;
            if (state == GestureState.Ended)
                OnRecognized();
            if (StateChanged != null)
                StateChanged(this, new GestureStateChangeEventArgs(state));
        }

        internal virtual void OnRecognized() { }
        internal virtual void TouchBegan(TouchPoint touch) { }
        internal virtual void TouchMoved(TouchPoint touch) { }
        internal virtual void TouchEnded(TouchPoint touch) { }
    }

    // Ends (recognized) as soon as the touch goes down.
    public class PressGesture : Gesture {
        internal override bool Exclusive { get { return false; } }

        internal override void TouchBegan(TouchPoint touch) {
            SetState(GestureState.Ended);
        }
    }

    // Ends (recognized) when the touch goes up.
    public class ReleaseGesture : Gesture {
        internal override bool Exclusive { get { return false; } }

        internal override void TouchEnded(TouchPoint touch) {
            SetState(GestureState.Ended);
        }
    }

    // Ends with Tapped when the touch goes up on its object or a child, having moved little.
    public class TapGesture : Gesture {
        public event EventHandler<EventArgs> Tapped;

        internal override void TouchMoved(TouchPoint touch) {
            var d = touch.Position - touch.Start;
            if (d.x * d.x + d.y * d.y > MovementThreshold * MovementThreshold)
                SetState(GestureState.Failed);
        }

        internal override void TouchEnded(TouchPoint touch) {
            TouchLayer layer;
            for (var t = touch.Manager.Hit(touch.Position, out layer); t != null; t = t.parent)
                if (t == transform) {
                    SetState(GestureState.Ended);
                    return;
                }
            SetState(GestureState.Failed);
        }

        internal override void OnRecognized() {
            if (Tapped != null)
                Tapped(this, EventArgs.Empty);
        }
    }
}

namespace TouchScript.Gestures.Simple {
    // Begins once the touch moves past the threshold (along ThresholdAxis), changes as it moves and
    // ends with PanCompleted when it goes up. The deltas are the movement since the last change.
    public class SimplePanGesture : Gesture {
        public enum Axis { Both, OnlyX, OnlyY }

        public Axis ThresholdAxis;

        public Vector3 WorldDeltaPosition { get; private set; }
        public Vector3 LocalDeltaPosition { get; private set; }

        public event EventHandler<EventArgs> PanCompleted;

        internal override void Prepare(TouchPoint touch) {
            base.Prepare(touch);
            WorldDeltaPosition = Vector3.zero;
            LocalDeltaPosition = Vector3.zero;
        }

        internal override void TouchMoved(TouchPoint touch) {
            if (State == GestureState.Possible) {
                var d = touch.Position - touch.Start;
                float moved = ThresholdAxis == Axis.OnlyX ? Math.Abs(d.x)
                    : ThresholdAxis == Axis.OnlyY ? Math.Abs(d.y) : (float)Math.Sqrt(d.x * d.x + d.y * d.y);
                if (moved <= MovementThreshold)
                    return;
                SetDelta(touch, touch.Start);
                SetState(GestureState.Began);
            } else {
                SetDelta(touch, touch.Previous);
                SetState(GestureState.Changed);
            }
        }

        internal override void TouchEnded(TouchPoint touch) {
            SetState(State == GestureState.Possible ? GestureState.Failed : GestureState.Ended);
        }

        internal override void OnRecognized() {
            if (PanCompleted != null)
                PanCompleted(this, EventArgs.Empty);
        }

        // World movement from a screen point to the touch's position, and the same in the parent's space.
        void SetDelta(TouchPoint touch, Vector2 from) {
            Vector3 a = touch.Layer.ToWorld(from), b = touch.Layer.ToWorld(touch.Position);
            WorldDeltaPosition = b - a;
            var parent = transform.parent;
            LocalDeltaPosition = parent == null ? WorldDeltaPosition
                : parent.worldToLocalMatrix.MultiplyPoint3x4(b) - parent.worldToLocalMatrix.MultiplyPoint3x4(a);
        }
    }
}

namespace TouchScript.Gestures {
    public class PanGesture : Simple.SimplePanGesture {
    }
}
