/*
 * Actions that change a target's position, rotation, scale or colour over their duration. "To"
 * actions read the start value when they start (their first update) and interpolate to the end
 * value; "By" actions move by a delta. Whether position and rotation are local or world is up to
 * the target (ActionsLocalMode). Interpolation is unclamped, so an overshooting ease overshoots.
 */
using System;
using UnityEngine;

namespace Alpha {

    public class ActionPositionTo : ActionFiniteTime {
        readonly Vector3 _end;
        Vector3 _start;

        public ActionPositionTo(Vector3 position, float duration) : base(duration) {
            _end = position;
        }

        public ActionPositionTo(float x, float y, float z, float duration)
            : this(new Vector3(x, y, z), duration) {
        }

        protected internal override void Start(IActionTarget target) {
            base.Start(target);
            _start = target.Position;
        }

        public override void Update(float t) {
            Target.Position = _start + (_end - _start) * t;
        }
    }

    /// <summary>
    /// Adds only the part of the delta for the time since its last update, so it combines with
    /// other movement of the same target.
    /// </summary>
    public class ActionPositionBy : ActionFiniteTime {
        readonly Vector3 _delta;
        float _last;

        public ActionPositionBy(Vector3 delta, float duration) : base(duration) {
            _delta = delta;
        }

        public ActionPositionBy(float x, float y, float z, float duration)
            : this(new Vector3(x, y, z), duration) {
        }

        protected internal override void Start(IActionTarget target) {
            base.Start(target);
            _last = 0f;
        }

        public override void Update(float t) {
            Target.Position = Target.Position + _delta * (t - _last);
            _last = t;
        }
    }

    /// <summary>
    /// Falls to the position under constant acceleration, landing after fallTime and resting there
    /// for the rest of the duration (the longer of the two). Callers pass bounce as false.
    /// </summary>
    public class ActionPositionDropTo : ActionFiniteTime {
        readonly Vector3 _end;
        readonly float _fallTime;
        Vector3 _start;

        public ActionPositionDropTo(Vector3 position, float fallTime, float duration, bool bounce)
            : base(Math.Max(fallTime, duration)) {
            _end = position;
            _fallTime = fallTime;
        }

        protected internal override void Start(IActionTarget target) {
            base.Start(target);
            _start = target.Position;
        }

        public override void Update(float t) {
            float u = _fallTime > 0f ? Math.Min(1f, t * Duration / _fallTime) : 1f;
            Target.Position = _start + (_end - _start) * (u * u);
        }
    }

    /// <summary>
    /// Moves to the position in a number of parabolic hops of the given height.
    /// </summary>
    public class ActionJumpTo : ActionFiniteTime {
        readonly Vector3 _end;
        readonly int _jumps;
        readonly float _height;
        Vector3 _start;

        public ActionJumpTo(Vector3 position, int jumps, float height, float duration) : base(duration) {
            _end = position;
            _jumps = jumps;
            _height = height;
        }

        protected internal override void Start(IActionTarget target) {
            base.Start(target);
            _start = target.Position;
        }

        public override void Update(float t) {
            // Progress within the current hop, 0..1; the hop peaks at its middle.
            float f = (t * _jumps) % 1f;
            var p = _start + (_end - _start) * t;
            p.y += _height * 4f * f * (1f - f);
            Target.Position = p;
        }
    }

    /// <summary>
    /// Turns each Euler angle the short way round to the given one.
    /// </summary>
    public class ActionRotateTo : ActionFiniteTime {
        readonly Vector3 _end;
        Vector3 _start;
        Vector3 _delta;

        public ActionRotateTo(Vector3 rotation, float duration) : base(duration) {
            _end = rotation;
        }

        protected internal override void Start(IActionTarget target) {
            base.Start(target);
            _start = target.Rotation;
            _delta = new Vector3(DeltaAngle(_start.x, _end.x), DeltaAngle(_start.y, _end.y), DeltaAngle(_start.z, _end.z));
        }

        public override void Update(float t) {
            Target.Rotation = _start + _delta * t;
        }

        // Signed shortest turn from one angle to another, in -180..180 degrees.
        static float DeltaAngle(float from, float to) {
            float d = (to - from) % 360f;
            if(d > 180f)
                d -= 360f;
            else if(d < -180f)
                d += 360f;
            return d;
        }
    }

    public class ActionRotateBy : ActionFiniteTime {
        readonly Vector3 _delta;
        Vector3 _start;

        public ActionRotateBy(Vector3 delta, float duration) : base(duration) {
            _delta = delta;
        }

        protected internal override void Start(IActionTarget target) {
            base.Start(target);
            _start = target.Rotation;
        }

        public override void Update(float t) {
            Target.Rotation = _start + _delta * t;
        }
    }

    /// <summary>
    /// Scales the chosen axes to a uniform scale, or X and Y to separate values (the four-argument
    /// form, where Z has no value and is left alone). Axes not chosen keep their scale.
    /// </summary>
    public class ActionScaleTo : ActionFiniteTime {
        readonly Vector3 _end;
        readonly Axes _axes;
        Vector3 _start;

        public ActionScaleTo(float scale, float duration) : this(scale, duration, Axes.All) {
        }

        public ActionScaleTo(float scale, float duration, Axes axes) : base(duration) {
            _end = new Vector3(scale, scale, scale);
            _axes = axes;
        }

        public ActionScaleTo(float x, float y, float duration, Axes axes) : base(duration) {
            _end = new Vector3(x, y, 0f);
            _axes = axes & (Axes.X | Axes.Y);
        }

        protected internal override void Start(IActionTarget target) {
            base.Start(target);
            _start = target.Scale;
        }

        public override void Update(float t) {
            var s = Target.Scale;
            if((_axes & Axes.X) != 0)
                s.x = _start.x + (_end.x - _start.x) * t;
            if((_axes & Axes.Y) != 0)
                s.y = _start.y + (_end.y - _start.y) * t;
            if((_axes & Axes.Z) != 0)
                s.z = _start.z + (_end.z - _start.z) * t;
            Target.Scale = s;
        }
    }

    public class ActionColorTo : ActionFiniteTime {
        readonly Color _end;
        Color _start;

        public ActionColorTo(Color color, float duration) : base(duration) {
            _end = color;
        }

        protected internal override void Start(IActionTarget target) {
            base.Start(target);
            _start = target.Color;
        }

        public override void Update(float t) {
            Target.Color = new Color(
                _start.r + (_end.r - _start.r) * t,
                _start.g + (_end.g - _start.g) * t,
                _start.b + (_end.b - _start.b) * t,
                _start.a + (_end.a - _start.a) * t);
        }
    }

    /// <summary>
    /// Fades the alpha of the target's colour; the other channels stay as they are.
    /// </summary>
    public class ActionOpacityTo : ActionFiniteTime {
        readonly float _end;
        float _start;

        public ActionOpacityTo(float opacity, float duration) : base(duration) {
            _end = opacity;
        }

        protected internal override void Start(IActionTarget target) {
            base.Start(target);
            _start = target.Color.a;
        }

        public override void Update(float t) {
            var c = Target.Color;
            c.a = _start + (_end - _start) * t;
            Target.Color = c;
        }
    }
}
