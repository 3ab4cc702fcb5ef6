/*
 * Action targets for objects that are not ActionWrappers: a bare Transform, and a SpriteRenderer
 * whose colour the actions change. Position and rotation are local or world as chosen at creation
 * (ActionsLocalMode). Like ActionWrapper, they run their actions on the scene controller's action
 * manager and skip every call during shutdown. Their actions stop once the wrapped object has been
 * destroyed.
 */
using UnityEngine;

namespace Alpha {

    public class ActionTransformTarget : IActionTarget {
        readonly Transform _transform;
        bool _local;
        // Only stored: a bare transform has nothing to colour.
        Color _color = Color.white;

        public ActionTransformTarget(Transform transform, bool local) {
            _transform = transform;
            _local = local;
        }

        internal virtual bool IsDestroyed {
            get { return _transform == null; }
        }

        public Vector3 Scale {
            get { return _transform.localScale; }
            set { _transform.localScale = value; }
        }

        public Vector3 Position {
            get { return _local ? _transform.localPosition : _transform.position; }
            set {
                if(_local)
                    _transform.localPosition = value;
                else
                    _transform.position = value;
            }
        }

        public Vector3 Rotation {
            get { return _local ? _transform.localRotation.eulerAngles : _transform.rotation.eulerAngles; }
            set {
                if(_local)
                    _transform.localRotation = Quaternion.Euler(value);
                else
                    _transform.rotation = Quaternion.Euler(value);
            }
        }

        public virtual Color Color {
            get { return _color; }
            set { _color = value; }
        }

        public bool Visible {
            get { return _transform.gameObject.activeSelf; }
            set { _transform.gameObject.SetActive(value); }
        }

        public bool ActionsLocalMode {
            get { return _local; }
            set { _local = value; }
        }

        public void RunAction(Action action) {
            if(!SceneController.IsShuttingDown)
                SceneController.Instance.ActionManager.AddAction(this, action);
        }

        public void StopAction(Action action) {
            if(!SceneController.IsShuttingDown)
                SceneController.Instance.ActionManager.RemoveAction(this, action);
        }

        public void StopAction(int tag) {
            if(!SceneController.IsShuttingDown)
                SceneController.Instance.ActionManager.RemoveAction(this, tag);
        }

        public void StopAllActions() {
            if(!SceneController.IsShuttingDown)
                SceneController.Instance.ActionManager.RemoveTarget(this);
        }
    }

    public class ActionSpriteRendererTarget : ActionTransformTarget {
        readonly SpriteRenderer _renderer;

        public ActionSpriteRendererTarget(SpriteRenderer renderer, bool local) : base(renderer.transform, local) {
            _renderer = renderer;
        }

        public SpriteRenderer Target {
            get { return _renderer; }
        }

        internal override bool IsDestroyed {
            get { return _renderer == null; }
        }

        public override Color Color {
            get { return _renderer.color; }
            set { _renderer.color = value; }
        }
    }
}
