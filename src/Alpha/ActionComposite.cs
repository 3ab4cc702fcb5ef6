/*
 * Actions that run other actions: a sequence runs its children one after another, a union runs
 * them side by side, a repeat runs one action a number of times and a repeat-forever without end.
 * They work from absolute time within themselves, so a child that ends mid-tick hands the rest of
 * the tick to the next one. A delay simply lasts its duration.
 */
using System;

namespace Alpha {

    public class ActionSequence : ActionFiniteTime {
        readonly ActionFiniteTime[] _actions;
        // End time of each child, counted from the start of the sequence.
        readonly float[] _ends;
        int _index;
        bool _childStarted;

        public ActionSequence(params ActionFiniteTime[] actions) : base(TotalDuration(actions)) {
            _actions = actions;
            _ends = new float[_actions.Length];
            float end = 0f;
            for(int i = 0; i < _actions.Length; i++) {
                end += _actions[i].Duration;
                _ends[i] = end;
            }
        }

        static float TotalDuration(ActionFiniteTime[] actions) {
            float d = 0f;
            foreach(var a in actions)
                d += a.Duration;
            return d;
        }

        protected internal override void Start(IActionTarget target) {
            base.Start(target);
            _index = 0;
            _childStarted = false;
        }

        protected internal override void Stop() {
            base.Stop();
            if(_childStarted && _index < _actions.Length)
                _actions[_index].Stop();
        }

        public override void Update(float t) {
            float time = t * Duration;
            while(_index < _actions.Length && !IsStopped) {
                var a = _actions[_index];
                if(!_childStarted) {
                    // Starting here, at the moment the previous child ended, gives "To" actions the
                    // right start values.
                    a.Start(Target);
                    _childStarted = true;
                }
                if(time >= _ends[_index] - Epsilon) {
                    a.Update(1f);
                    _index++;
                    _childStarted = false;
                    continue;
                }
                if(a.Duration > 0f)
                    a.Update(Math.Max(0f, (time - (_ends[_index] - a.Duration)) / a.Duration));
                return;
            }
        }
    }

    public class ActionUnion : ActionFiniteTime {
        readonly ActionFiniteTime[] _actions;

        public ActionUnion(params ActionFiniteTime[] actions) : base(LongestDuration(actions)) {
            _actions = actions;
        }

        static float LongestDuration(ActionFiniteTime[] actions) {
            float d = 0f;
            foreach(var a in actions)
                d = Math.Max(d, a.Duration);
            return d;
        }

        protected internal override void Start(IActionTarget target) {
            base.Start(target);
            foreach(var a in _actions)
                a.Start(target);
        }

        protected internal override void Stop() {
            base.Stop();
            foreach(var a in _actions)
                a.Stop();
        }

        public override void Update(float t) {
            float time = t * Duration;
            foreach(var a in _actions) {
                if(IsStopped)
                    return;
                // The longest children follow the union's own time (an ease may overshoot it);
                // shorter ones hold their end state once they are over.
                if(a.Duration >= Duration)
                    a.Update(t);
                else
                    a.Update(a.Duration > 0f ? Math.Min(1f, time / a.Duration) : 1f);
            }
        }
    }

    public class ActionRepeat : ActionFiniteTime {
        readonly ActionFiniteTime _action;
        readonly int _times;
        int _count;

        public ActionRepeat(ActionFiniteTime action, int times) : base(action.Duration * times) {
            _action = action;
            _times = times;
        }

        protected internal override void Start(IActionTarget target) {
            base.Start(target);
            _count = 0;
            _action.Start(target);
        }

        protected internal override void Stop() {
            base.Stop();
            _action.Stop();
        }

        public override void Update(float t) {
            float time = t * Duration;
            float d = _action.Duration;
            while(_count < _times && !IsStopped) {
                if(time >= d * (_count + 1) - Epsilon) {
                    _action.Update(1f);
                    _count++;
                    // Each run starts afresh, so "To" actions read their start values again.
                    if(_count < _times && !IsStopped)
                        _action.Start(Target);
                    continue;
                }
                _action.Update(Math.Max(0f, (time - d * _count) / d));
                return;
            }
        }
    }

    /// <summary>
    /// Never ends; it leaves the manager only when stopped or when its target is destroyed.
    /// </summary>
    public class ActionRepeatForever : Action {
        readonly ActionFiniteTime _action;

        public ActionRepeatForever(ActionFiniteTime action) {
            _action = action;
        }

        public override bool IsDone {
            get { return false; }
        }

        protected internal override void Start(IActionTarget target) {
            base.Start(target);
            _action.Start(target);
        }

        protected internal override void Stop() {
            base.Stop();
            _action.Stop();
        }

        protected internal override float Step(float dt) {
            float left = _action.Step(dt);
            while(_action.IsDone && !IsStopped) {
                _action.Start(Target);
                // An action without duration runs once a tick rather than endlessly.
                if(_action.Duration <= 0f)
                    break;
                left = _action.Step(left);
            }
            return 0f;
        }
    }

    public class ActionDelay : ActionFiniteTime {
        public ActionDelay(float duration) : base(duration) {
        }

        public override void Update(float t) {
        }
    }
}
