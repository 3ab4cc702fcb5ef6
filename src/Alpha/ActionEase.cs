/*
 * Eases wrap another finite action and reshape its normalized time with a curve: exponential
 * in, out and in-out, bounce out, back out (overshoots, then settles) and rate out (t^(1/rate)).
 * Every curve maps 0 to 0 and 1 to exactly 1, so the wrapped action ends on its end value.
 */
using System;

namespace Alpha {

    public abstract class ActionEase : ActionFiniteTime {
        readonly ActionFiniteTime _action;

        protected ActionEase(ActionFiniteTime action) : base(action.Duration) {
            _action = action;
        }

        protected internal override void Start(IActionTarget target) {
            base.Start(target);
            _action.Start(target);
        }

        protected internal override void Stop() {
            base.Stop();
            _action.Stop();
        }

        public override void Update(float t) {
            _action.Update(Ease(t));
        }

        protected abstract float Ease(float t);
    }

    public class ActionEaseExponentialIn : ActionEase {
        public ActionEaseExponentialIn(ActionFiniteTime action) : base(action) {
        }

        protected override float Ease(float t) {
            return In(t);
        }

        // 2^(10t) rescaled to run exactly from 0 to 1.
        internal static float In(float t) {
            if(t <= 0f)
                return 0f;
            if(t >= 1f)
                return 1f;
            return (float)((Math.Pow(2.0, 10.0 * t) - 1.0) / 1023.0);
        }
    }

    public class ActionEaseExponentialOut : ActionEase {
        public ActionEaseExponentialOut(ActionFiniteTime action) : base(action) {
        }

        protected override float Ease(float t) {
            return Out(t);
        }

        internal static float Out(float t) {
            return 1f - ActionEaseExponentialIn.In(1f - t);
        }
    }

    public class ActionEaseExponentialInOut : ActionEase {
        public ActionEaseExponentialInOut(ActionFiniteTime action) : base(action) {
        }

        protected override float Ease(float t) {
            if(t < 0.5f)
                return 0.5f * ActionEaseExponentialIn.In(t * 2f);
            return 0.5f + 0.5f * ActionEaseExponentialOut.Out(t * 2f - 1f);
        }
    }

    public class ActionEaseBounceOut : ActionEase {
        public ActionEaseBounceOut(ActionFiniteTime action) : base(action) {
        }

        protected override float Ease(float t) {
            return Bounce(t);
        }

        // Falls to 1 and bounces three times, each bounce lower.
        static float Bounce(float t) {
            if(t <= 0f)
                return 0f;
            if(t >= 1f)
                return 1f;
            if(t < 1f / 2.75f)
                return 7.5625f * t * t;
            if(t < 2f / 2.75f) {
                t -= 1.5f / 2.75f;
                return 7.5625f * t * t + 0.75f;
            }
            if(t < 2.5f / 2.75f) {
                t -= 2.25f / 2.75f;
                return 7.5625f * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }

    /// <summary>
    /// Goes past the end and comes back; the larger the overshoot, the further (1.70158 = 10%).
    /// </summary>
    public class ActionEaseBackOut : ActionEase {
        readonly float _overshoot;

        public ActionEaseBackOut(ActionFiniteTime action, float overshoot) : base(action) {
            _overshoot = overshoot;
        }

        protected override float Ease(float t) {
            t -= 1f;
            return t * t * ((_overshoot + 1f) * t + _overshoot) + 1f;
        }
    }

    /// <summary>
    /// t^(1/rate): a rate above 1 starts fast and slows down, below 1 starts slow.
    /// </summary>
    public class ActionEaseRateOut : ActionEase {
        readonly float _rate;

        public ActionEaseRateOut(ActionFiniteTime action, float rate) : base(action) {
            _rate = rate;
        }

        protected override float Ease(float t) {
            return (float)Math.Pow(t, 1.0 / _rate);
        }
    }
}
