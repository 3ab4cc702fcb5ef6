/*
 * Instant actions: they take no time and do their work once when reached. CallFunc calls back
 * with the target it runs on; Destroy destroys a given GameObject (at the end of the frame, as
 * Object.Destroy does).
 */
using UnityEngine;

namespace Alpha {

    public class ActionCallFunc : ActionInstant {
        readonly ActionCallbackDelegate _func;

        public ActionCallFunc(ActionCallbackDelegate func) {
            _func = func;
        }

        protected override void Execute() {
            _func(Target);
        }
    }

    public class ActionDestroy : ActionInstant {
        readonly GameObject _object;

        public ActionDestroy(GameObject target) {
            _object = target;
        }

        protected override void Execute() {
            // Skips an object that is already gone.
            if(_object != null)
                Object.Destroy(_object);
        }
    }
}
