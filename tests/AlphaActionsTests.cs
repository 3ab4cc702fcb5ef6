/*
 * Alpha actions driven through ActionManager directly: exact timing of sequences (leftover time
 * goes on to the next child), unions, repeats and eases reaching their end values, callbacks run
 * once and in order, and stopping by action, tag, target and destroyed target.
 */
using System.Collections.Generic;
using Alpha;
using UnityEngine;
using Xunit;

namespace Tests {

    public class AlphaActionsTests {
        // A plain action target that runs its actions on the given manager.
        class Target : IActionTarget {
            readonly ActionManager _manager;

            public Target(ActionManager manager) {
                _manager = manager;
                Scale = new Vector3(1f, 1f, 1f);
                Color = new Color(1f, 1f, 1f, 1f);
            }

            public Vector3 Scale { get; set; }
            public Vector3 Position { get; set; }
            public Vector3 Rotation { get; set; }
            public Color Color { get; set; }
            public bool ActionsLocalMode { get; set; }
            public bool Visible { get; set; }
            public void RunAction(Alpha.Action action) { _manager.AddAction(this, action); }
            public void StopAction(Alpha.Action action) { _manager.RemoveAction(this, action); }
            public void StopAction(int tag) { _manager.RemoveAction(this, tag); }
            public void StopAllActions() { _manager.RemoveTarget(this); }
        }

        // A target that is an engine object, for the destroyed-target rule.
        class ObjectTarget : MonoBehaviour, IActionTarget {
            public Vector3 Scale { get; set; }
            public Vector3 Position { get; set; }
            public Vector3 Rotation { get; set; }
            public Color Color { get; set; }
            public bool ActionsLocalMode { get; set; }
            public bool Visible { get; set; }
            public void RunAction(Alpha.Action action) { }
            public void StopAction(Alpha.Action action) { }
            public void StopAction(int tag) { }
            public void StopAllActions() { }
        }

        readonly ActionManager _m = new ActionManager();
        readonly List<string> _log = new List<string>();

        ActionCallFunc Log(string s) {
            return new ActionCallFunc(x => _log.Add(s));
        }

        // Ticks n frames of dt seconds.
        void Tick(int n, float dt) {
            for(int i = 0; i < n; i++)
                _m.Update(dt);
        }

        static void Near(float expected, float actual, float tolerance = 1e-3f) {
            Assert.InRange(actual, expected - tolerance, expected + tolerance);
        }

        [Fact]
        public void SequenceFiresCallbacksOnceAtExactTimesAndPassesLeftoverTime() {
            // MovingObject.MakeStep: Delay(t/2), CallFunc, Delay(t/2), CallFunc at 60 fps, t = 0.2.
            var t = new Target(_m);
            t.RunAction(new ActionSequence(new ActionDelay(0.1f), Log("half"), new ActionDelay(0.1f), Log("end")));
            Tick(5, 1f / 60f);
            Assert.Empty(_log);
            Tick(1, 1f / 60f);
            Assert.Equal(new[] { "half" }, _log);
            Tick(5, 1f / 60f);
            Assert.Equal(new[] { "half" }, _log);
            Tick(1, 1f / 60f);
            Assert.Equal(new[] { "half", "end" }, _log);
            Tick(30, 1f / 60f);
            Assert.Equal(new[] { "half", "end" }, _log);

            // A child ending mid-tick hands the rest of the tick to the next one; "To" actions
            // read their start when they start, not when built.
            var u = new Target(_m);
            u.RunAction(new ActionSequence(
                new ActionPositionTo(new Vector3(10f, 0f, 0f), 0.3f),
                new ActionPositionTo(new Vector3(20f, 0f, 0f), 0.3f),
                Log("a"), Log("b")));
            u.Position = new Vector3(-20f, 0f, 0f);
            Tick(1, 0.15f);
            Near(-5f, u.Position.x);
            Tick(2, 0.25f);   // 0.65 s: both moves over
            Near(20f, u.Position.x);
            Assert.Equal(new[] { "half", "end", "a", "b" }, _log);
        }

        [Fact]
        public void UnionRunsChildrenSideBySideAndEasesReachTheirEnd() {
            var t = new Target(_m);
            t.RunAction(new ActionEaseExponentialInOut(new ActionUnion(
                new ActionPositionTo(new Vector3(100f, 0f, 0f), 1f),
                new ActionScaleTo(2f, 0.5f, Axes.X | Axes.Y),
                new ActionOpacityTo(0f, 1f),
                Log("union"))));
            Tick(2, 0.25f);
            Near(50f, t.Position.x);          // in-out is half way at half time
            Near(2f, t.Scale.x);               // the shorter child is over and holds
            Near(1f, t.Scale.z);               // Z not chosen
            Tick(1, 0.25f);
            Assert.InRange(t.Position.x, 95f, 99.9f);   // fast start of the second half
            Tick(1, 0.25f);
            Assert.Equal(new Vector3(100f, 0f, 0f), t.Position);
            Assert.Equal(0f, t.Color.a);
            Assert.Equal(1f, t.Color.r);
            Assert.Equal(new[] { "union" }, _log);   // an instant child runs once

            // Each ease wraps a 1 s move by 10: value at half time, largest value, end value.
            var eases = new Dictionary<string, ActionFiniteTime> {
                { "in", new ActionEaseExponentialIn(new ActionPositionBy(10f, 0f, 0f, 1f)) },
                { "out", new ActionEaseExponentialOut(new ActionPositionBy(new Vector3(10f, 0f, 0f), 1f)) },
                { "bounce", new ActionEaseBounceOut(new ActionPositionBy(10f, 0f, 0f, 1f)) },
                { "back", new ActionEaseBackOut(new ActionPositionBy(10f, 0f, 0f, 1f), 1.70158f) },
                { "rate", new ActionEaseRateOut(new ActionPositionBy(10f, 0f, 0f, 1f), 0.5f) },
            };
            var targets = new Dictionary<string, Target>();
            var max = new Dictionary<string, float>();
            var half = new Dictionary<string, float>();
            foreach(var e in eases) {
                targets[e.Key] = new Target(_m);
                targets[e.Key].RunAction(e.Value);
                max[e.Key] = 0f;
            }
            for(int i = 1; i <= 70; i++) {
                _m.Update(1f / 60f);
                foreach(var e in targets) {
                    max[e.Key] = System.Math.Max(max[e.Key], e.Value.Position.x);
                    if(i == 30)
                        half[e.Key] = e.Value.Position.x;
                }
            }
            Assert.InRange(half["in"], 0f, 0.5f);
            Assert.InRange(half["out"], 9.5f, 10f);
            Near(2.5f, half["rate"]);           // t^(1/0.5)
            Near(7.656f, half["bounce"], 0.01f);  // on the way up from the first bounce
            Assert.InRange(max["back"], 10.5f, 11.5f);   // about 10% overshoot
            foreach(var e in targets)
                Near(10f, e.Value.Position.x);
        }

        [Fact]
        public void RepeatsRestartTheirActionAndRunCallbacksEachTime() {
            var t = new Target(_m);
            int count = 0;
            t.RunAction(new ActionRepeat(new ActionSequence(
                new ActionScaleTo(2f, 0.25f), new ActionScaleTo(1f, 0.25f),
                new ActionPositionBy(new Vector3(1f, 0f, 0f), 0.25f),
                new ActionCallFunc(x => count++)), 3));
            Tick(2, 0.125f);
            Near(2f, t.Scale.y);
            Tick(22, 0.125f);   // 3 s, more than the 2.25 s of the repeat
            Assert.Equal(3, count);
            Near(3f, t.Position.x);
            Near(1f, t.Scale.y);

            // Forever: a 0.25 s cycle runs 8 times in 2.1 s of 0.1 s ticks (7 if leftovers were lost).
            var f = new Target(_m);
            int cycles = 0;
            f.RunAction(new ActionRepeatForever(new ActionSequence(new ActionDelay(0.25f), new ActionCallFunc(x => cycles++))));
            Tick(21, 0.1f);
            Assert.Equal(8, cycles);

            // Rotations: forever by -10 per second; to (0,0,20) then back to 0 the short way.
            var r = new Target(_m);
            r.RunAction(new ActionRepeatForever(new ActionRotateBy(new Vector3(0f, 0f, -10f), 1f)));
            var s = new Target(_m);
            s.Rotation = new Vector3(0f, 0f, 350f);
            s.RunAction(new ActionSequence(new ActionRotateTo(new Vector3(0f, 0f, 20f), 0.5f), Log("turned")));
            Tick(1, 0.25f);
            Near(365f, s.Rotation.z);   // 350 -> 380 (= 20) the short way, through 360
            Tick(9, 0.25f);
            Near(-25f, r.Rotation.z);
            Near(380f, s.Rotation.z);
            Assert.Equal(new[] { "turned" }, _log);
        }

        [Fact]
        public void ActionsStopByActionTagTargetAndDestroyedTarget() {
            var t = new Target(_m);
            var byAction = new ActionSequence(new ActionDelay(0.5f), Log("action"));
            var byTag = new ActionSequence(new ActionDelay(0.5f), Log("tag"));
            byTag.Tag = 7;
            t.RunAction(byAction);
            t.RunAction(byTag);
            t.RunAction(new ActionSequence(new ActionDelay(0.5f), Log("kept")));
            var other = new Target(_m);
            other.RunAction(new ActionSequence(new ActionDelay(0.5f), Log("other")));
            _m.Update(0.25f);
            t.StopAction(byAction);
            t.StopAction(7);
            other.StopAllActions();
            _m.Update(0.5f);
            Assert.Equal(new[] { "kept" }, _log);

            // A callback stopping its own target ends the sequence there; one adding an action
            // gets it run from the next tick.
            _log.Clear();
            var u = new Target(_m);
            u.RunAction(new ActionSequence(
                new ActionCallFunc(x => {
                    _log.Add("first");
                    x.RunAction(new ActionPositionTo(new Vector3(4f, 0f, 0f), 0.5f));
                }),
                new ActionDelay(0.25f),
                new ActionCallFunc(x => { _log.Add("stop"); x.StopAllActions(); }),
                Log("never")));
            _m.Update(0.25f);
            Assert.Equal(new[] { "first", "stop" }, _log);
            Assert.Equal(0f, u.Position.x);   // added during the tick and stopped with the target
            _m.Update(0.5f);
            Assert.Equal(new[] { "first", "stop" }, _log);

            // An engine object target that has been destroyed loses its actions.
            var go = new GameObject("target");
            var o = go.AddComponent<ObjectTarget>();
            _m.AddAction(o, new ActionSequence(new ActionDelay(0.25f), Log("destroyed")));
            _m.Update(0.125f);
            Object.DestroyImmediate(go);
            _m.Update(0.25f);
            Assert.Equal(new[] { "first", "stop" }, _log);
        }
    }
}
