/*
 * Runs every action of every target. SceneController.Update ticks it once a frame with the
 * frame's game time. Actions start on their first tick, leave when they end or are removed (by
 * action, by tag or all of a target), and stop when their target has been destroyed. Actions may
 * add or remove actions from their callbacks: a tick works on a snapshot, so an action added
 * during it first runs on the next tick, and one removed during it does not run again.
 */
using System.Collections.Generic;

namespace Alpha {

    public class ActionManager {
        class Entry {
            public IActionTarget Target;
            public Action Action;
            public bool Started;
            public bool Removed;
        }

        readonly List<Entry> _entries = new List<Entry>();
        readonly List<Entry> _snapshot = new List<Entry>();

        public void AddAction(IActionTarget target, Action action) {
            _entries.Add(new Entry { Target = target, Action = action });
        }

        public void RemoveAction(IActionTarget target, Action action) {
            for(int i = _entries.Count - 1; i >= 0; i--) {
                var e = _entries[i];
                if(ReferenceEquals(e.Target, target) && ReferenceEquals(e.Action, action))
                    Remove(e);
            }
        }

        public void RemoveAction(IActionTarget target, int tag) {
            for(int i = _entries.Count - 1; i >= 0; i--) {
                var e = _entries[i];
                if(ReferenceEquals(e.Target, target) && e.Action.Tag == tag)
                    Remove(e);
            }
        }

        public void RemoveTarget(IActionTarget target) {
            for(int i = _entries.Count - 1; i >= 0; i--) {
                var e = _entries[i];
                if(ReferenceEquals(e.Target, target))
                    Remove(e);
            }
        }

        public void Update(float dt) {
            _snapshot.Clear();
            _snapshot.AddRange(_entries);
            foreach(var e in _snapshot) {
                if(e.Removed)
                    continue;
                if(IsDestroyed(e.Target)) {
                    Remove(e);
                    continue;
                }
                if(!e.Started) {
                    e.Started = true;
                    e.Action.Start(e.Target);
                }
                e.Action.Step(dt);
                if(e.Action.IsDone && !e.Removed) {
                    e.Removed = true;
                    _entries.Remove(e);
                }
            }
            _snapshot.Clear();
        }

        void Remove(Entry e) {
            if(e.Removed)
                return;
            e.Removed = true;
            _entries.Remove(e);
            // Lets an action that is running right now (its callback removed it) end its tick.
            if(e.Started)
                e.Action.Stop();
        }

        // A target that is an engine object, or wraps one, is gone once that object is destroyed.
        static bool IsDestroyed(IActionTarget target) {
            if(target is UnityEngine.Object)
                return (target as UnityEngine.Object) == null;
            var wrapper = target as ActionTransformTarget;
            return wrapper != null && wrapper.IsDestroyed;
        }
    }
}
