/*
 * Wraps a GameObject's transform as an action target so the shared action manager can animate its
 * position, rotation, scale, color and visibility. Position and rotation are read and written in
 * local or world space depending on one flag. Running and stopping actions is forwarded to the
 * manager on the scene controller, and every call is skipped during shutdown so the controller is
 * not recreated while quitting. When the object is destroyed, all of its actions are removed.
 */
using UnityEngine;

using Alpha;

public class ActionWrapper : MonoBehaviour, IActionTarget {
    Transform _transform;

    public Transform transform {
        get { return _transform ?? (_transform = base.transform); }
    }

    protected Vector2 _size;
    bool _local = true;
    /// <summary>
    /// Only stored here; subclasses that draw something are expected to apply it in an override.
    /// </summary>
    protected Color _color = Color.white;

    //----------------------------------------
    // Properties
    //----------------------------------------
    public virtual Vector3 Scale {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    // should be overrided
    public virtual Vector2 Size {
        get { return _size; }
        set { _size = value; }
    }

    public virtual Vector3 Position {
        get { return _local ? transform.localPosition : transform.position; }
        set {
            if(_local)
                transform.localPosition = value;
            else
                transform.position = value;
        }
    }

    public virtual Vector3 Rotation {
        get { return _local ? transform.localRotation.eulerAngles : transform.rotation.eulerAngles; }
        set {
            if(_local)
                transform.localRotation = Quaternion.Euler(value);
            else
                transform.rotation = Quaternion.Euler(value);
        }
    }

    public virtual Color Color {
        get { return _color; }
        set { _color = value; }
    }

    public virtual bool Visible {
        get { return transform.gameObject.activeSelf; }
        set { transform.gameObject.SetActive(value); }
    }

    /// <summary>
    /// When false, actions move and rotate the object in world space instead of relative to its
    /// parent.
    /// </summary>
    public virtual bool ActionsLocalMode {
        get { return _local; }
        set { _local = value; }
    }

    //----------------------------------------
    // IActionTarget
    //----------------------------------------
    public virtual void RunAction(Action action) {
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

    //----------------------------------------
    // MonoBehaviour
    //----------------------------------------
    protected virtual void OnDestroy() {
        // Removes the target from the manager so no action keeps updating a destroyed object.
        StopAllActions();
    }
}
