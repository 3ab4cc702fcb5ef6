/*
 * Base types of the action system. An Action runs on one IActionTarget inside the ActionManager
 * and is advanced by game time with Step; it starts (binds its target and reads its start values)
 * on its first update, not when it is created. ActionFiniteTime lasts a fixed duration and turns
 * elapsed time into a normalized time 0..1 for Update, which composites and eases also call
 * directly. Step returns the part of dt left over after the action ended, so that a sequence can
 * hand it on to the next child and timing stays exact in game time.
 */
using System;

namespace Alpha {

    public abstract class Action {
        IActionTarget _target;
        bool _stopped;

        protected Action() {
            Tag = -1;
        }

        /// <summary>
        /// Lets a target stop its actions by number (IActionTarget.StopAction(int)); -1 = no tag.
        /// </summary>
        public int Tag { get; set; }

        public IActionTarget Target {
            get { return _target; }
        }

        public abstract bool IsDone { get; }

        /// <summary>
        /// True once the action was removed from the manager before it ended.
        /// </summary>
        protected bool IsStopped {
            get { return _stopped; }
        }

        /// <summary>
        /// Binds the target and resets the action for a fresh run. Called right before its first
        /// update, so "To" actions read their start values then.
        /// </summary>
        protected internal virtual void Start(IActionTarget target) {
            _target = target;
            _stopped = false;
        }

        /// <summary>
        /// Called when the action is removed before its end; composites pass it on to the children
        /// so that nothing more runs in the current update.
        /// </summary>
        protected internal virtual void Stop() {
            _stopped = true;
        }

        /// <summary>
        /// Advances by dt seconds of game time and returns the time left over after the action
        /// ended (0 while it runs).
        /// </summary>
        protected internal abstract float Step(float dt);
    }

    public abstract class ActionFiniteTime : Action {
        // Slack for sums of float frame times, so an end at exactly t is not missed by rounding.
        internal const float Epsilon = 1e-5f;

        readonly float _duration;
        float _elapsed;
        bool _done;

        protected ActionFiniteTime(float duration) {
            _duration = duration;
        }

        public float Duration {
            get { return _duration; }
        }

        public override bool IsDone {
            get { return _done; }
        }

        protected internal override void Start(IActionTarget target) {
            base.Start(target);
            _elapsed = 0f;
            _done = false;
        }

        protected internal override float Step(float dt) {
            if(_done)
                return dt;
            _elapsed += dt;
            if(_elapsed >= _duration - Epsilon) {
                // Ends this tick: the state at t = 1 is applied once and the rest of dt is returned.
                float left = Math.Max(0f, _elapsed - _duration);
                _elapsed = _duration;
                _done = true;
                Update(1f);
                return left;
            }
            Update(_elapsed / _duration);
            return 0f;
        }

        /// <summary>
        /// Applies the state at normalized time t: 0 = start, 1 = end. Eases may pass values
        /// outside 0..1 (overshoot).
        /// </summary>
        public abstract void Update(float t);
    }

    /// <summary>
    /// An action of zero duration that does its work once per run.
    /// </summary>
    public abstract class ActionInstant : ActionFiniteTime {
        bool _fired;

        protected ActionInstant() : base(0f) {
        }

        protected internal override void Start(IActionTarget target) {
            base.Start(target);
            _fired = false;
        }

        public override void Update(float t) {
            if(_fired || IsStopped)
                return;
            _fired = true;
            Execute();
        }

        protected abstract void Execute();
    }
}
