/*
 * Base class for the HUD widgets here: it caches a sorting order, maps Layer onto the GameObject's
 * layer, and runs Load from Start if nothing loaded the widget earlier. Subclasses override Load
 * and call base.Load to mark themselves loaded. They may also register an _onDestroy action that
 * runs when the object is destroyed.
 */
using System;

public class KGUI : ActionWrapper
{
    private int _sortingOrder;
    public bool IsLocked;
    /// <summary>
    /// Set only by Load here; subclasses check it to know whether their renderers exist yet.
    /// </summary>
    protected bool _isLoaded;

    protected Action _onDestroy;

    public virtual int SortingOrder
    {
        get
        {
            return _sortingOrder;
        }
        set
        {
            _sortingOrder = value;
        }
    }

    public virtual int Layer
    {
        get
        {
            return base.gameObject.layer;
        }
        set
        {
            base.gameObject.layer = value;
        }
    }

    public virtual void Load()
    {
        _isLoaded = true;
    }

    protected virtual void Start()
    {
        // Skipped when Load was already called explicitly before the first frame.
        if (!_isLoaded)
        {
            Load();
        }
    }

    // положение в пикселях экрана
    public void NativePosition(float x, float y, float z = 0)
    {
        float _x, _y;
        int _width = Alpha.SceneController.Instance.tk2dCamera.nativeResolutionWidth;
        int _height = Alpha.SceneController.Instance.tk2dCamera.nativeResolutionHeight;
        
        // Values above 1 are pixels, negatives are measured back from the far edge, and values
        // from 0 to 1 are fractions of the native resolution. With a width of 1024, 300 gives 300,
        // -100 gives 924 and 0.5 gives 512; exactly 1 counts as a fraction and gives 1024.
        if (x > 1)
        {
            _x = x;
        }
        else if (x < 0)
        {
            _x = _width + x;
        }
        else
        {
            _x = _width * x;
        }
        if (y > 1)
        {
            _y = y;
        }
        else if (y < 0)
        {
            _y = _height + y;
        }
        else
        {
            _y = _height * y;
        }

        base.gameObject.transform.position = new UnityEngine.Vector3(_x, _y, z);
    }

    public void NativePosition(UnityEngine.Vector3 v)
    {
        NativePosition(v.x, v.y, v.z);
    }

    protected override void OnDestroy()
    {
        // The registered action runs after the base teardown.
        base.OnDestroy();
        if (_onDestroy != null)
        {
            _onDestroy();
        }
    }

    public virtual void Close(Action callBack)
    {
    }
}
