/*
 * Keeps one persistent controller alive across scene loads and gives the rest of the game shared
 * access to the camera, touch input, the action manager and a dialog pool. Its lifecycle callbacks
 * pass pause, resume and quit on to the app delegate found on the same object. It also ticks all
 * running actions every frame, walks or destroys the root objects of the scene, and runs web
 * requests and screenshot captures as coroutines on itself. Once quitting has begun, a shared flag
 * stops the accessors from looking up components or creating a new controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using TouchScript;
using TouchScript.Gestures;
using TouchScript.InputSources;
using TouchScript.Layers;
using TouchScript.Hit;

using UnityEngine;

namespace Alpha {
public class SceneController : MonoBehaviour {

    public delegate void ForEachRootGameObjectDelegate(GameObject go);

    /// <summary>
    /// Static so that it outlives the instance; set on quit and checked by the accessors here and
    /// in ActionWrapper.
    /// </summary>
    static bool _isShuttingDown = false;
    bool _inited = false;

    Camera _camera;
    tk2dCamera _tk2dCamera;
    TouchManager _touchManager;
    MobileInput _mobileInput;
    MouseInput _mouseInput;
    ActionManager _actionManager;
    AppDelegateBase _appDelegate;
    string _currentSceneName;

    public DialogsPool DialogsPool;

    //Addon
    public Addon ActiveAddon;

    // Singleton
    static SceneController _instance = null;
    /// <summary>
    /// Returns the controller already in the scene if there is one, otherwise creates it from the
    /// prefab in Resources. During shutdown nothing is created, so callers can get null.
    /// </summary>
    public static SceneController Instance {
        get {
            if(!_instance) {
                _instance = GameObject.FindObjectOfType<SceneController>();
                if(!_instance)
                    if(!_isShuttingDown) {
                        var o = Instantiate(Resources.Load<GameObject>("Prefabs/SceneController"));
                        _instance = o.GetComponent<SceneController>();
                        if(!_instance._inited)
                            _instance.Init();
                    }
            }
            return _instance;
        }
    }

    /// <summary>
    /// The component accessors below cache their GetComponent result on first use and skip the
    /// lookup once shutdown has begun.
    /// </summary>
    public Camera camera {
        get {
            if(_camera == null)
                if(!_isShuttingDown)
                    _camera = GetComponent<Camera>();
            return _camera;
        }
    }

    public tk2dCamera tk2dCamera {
        get {
            if(_tk2dCamera == null)
                if(!_isShuttingDown)
                    _tk2dCamera = GetComponent<tk2dCamera>();
            return _tk2dCamera;
        }
    }

    public TouchManager TouchManager {
        get {
            if(_touchManager == null)
                if(!_isShuttingDown)
                    _touchManager = GetComponent<TouchManager>();
            return _touchManager;
        }
    }

    public MobileInput MobileInput {
        get {
            if(_mobileInput == null)
                if(!_isShuttingDown)
                    _mobileInput = GetComponent<MobileInput>();
            return _mobileInput;
        }
    }

    public MouseInput MouseInput {
        get {
            if(_mouseInput == null)
                if(!_isShuttingDown)
                    _mouseInput = GetComponent<MouseInput>();
            return _mouseInput;
        }
    }

    /// <summary>
    /// A plain object created on first access rather than a component, so it exists even before
    /// Init runs.
    /// </summary>
    public ActionManager ActionManager {
        get {
            if(_actionManager == null) {
                _actionManager = new ActionManager();
            }
            return _actionManager;
        }
    }

    //----------------------------------------
    // Initialization
    //----------------------------------------
    void Awake() {
        // The first controller to wake up claims the singleton, and any later copy, for example
        // from a reloaded scene, is destroyed at once. If the Instance getter has already found
        // this object before its Awake ran, Init runs here instead.
        if(!_instance) {
            _instance = this;
            _instance.Init();
        }
        else if(this != _instance) {
            DestroyImmediate(gameObject);
        }
        else if(!_inited)
            _instance.Init();
    }

    void OnDestroy() {
        if(this == _instance)
            _instance = null;
    }

    void OnApplicationQuit() {
        // The flag is set first so that the pause call below and any later accessor calls cannot
        // create a new controller while the app closes.
        _isShuttingDown = true;
        // Sends the usual resign-active step, which saves data and schedules the reminder, before
        // the delegate's quit step.
        OnApplicationPause(true);
        _appDelegate.ApplicationQuit();
    }

    void OnApplicationPause(bool pause) {
        // IsActive keeps resign and become-active calls paired, so repeated pause or resume events
        // fire each delegate call only once.
        if(pause && _appDelegate.IsActive) {
            _appDelegate.ApplicationResignActive();
            _appDelegate.IsActive = false;
        }
        if(!pause && !_appDelegate.IsActive) {
            _appDelegate.ApplicationBecomeActive();
            _appDelegate.IsActive = true;
        }
    }

    void Init() {
        _inited = true;
        // Keeps this object, and every object parented under it, alive across scene loads.
        DontDestroyOnLoad(gameObject);
        if(Application.isPlaying)
            _appDelegate = gameObject.GetComponent<AppDelegateBase>();
        _appDelegate.ApplicationInit();
        _appDelegate.ApplicationBecomeActive();
        DialogsPool = new DialogsPool();

        //Addon
        if(AddonPatrick.IsActive())
            ActiveAddon = new AddonPatrick();
    }

    // Update
    void Update() {
        ActionManager.Update(Time.deltaTime);
    }

    //----------------------------------------
    // Cmaera helpers
    //----------------------------------------
    public Vector2 CameraResolution() {
        return new Vector2(tk2dCamera.nativeResolutionWidth, tk2dCamera.nativeResolutionHeight);
    }

    /// <summary>
    /// Returns the visible screen extents of the 2D camera, which can differ from the native
    /// resolution returned above.
    /// </summary>
    public Vector2 CameraViewSize() {
        var o = tk2dCamera;
        return new Vector2(o.ScreenExtents.width, o.ScreenExtents.height);
    }

    /// <summary>
    /// Half the view size, for example 640x960 gives (320, 480).
    /// </summary>
    public Vector2 CameraViewCenter() {
        var o = CameraViewSize();
        o.x /= 2f;
        o.y /= 2f;
        return o;
    }

    public float PixelsPerMeter {
        get { return tk2dCamera.CameraSettings.orthographicPixelsPerMeter; }
    }

    public string CurrentSceneName {
        get { return _currentSceneName; }
        set { _currentSceneName = value; }
    }

    public static bool IsShuttingDown {
        get { return _isShuttingDown; }
    }

    /// <summary>
    /// Visits every root object except this controller, objects flagged DontSave, the caller's
    /// exclusions and names in the fixed list. A null exclusion collection skips only the caller
    /// check.
    /// </summary>
    public void ForEachRootGameObject(ICollection<GameObject> exlusions, ForEachRootGameObjectDelegate proc) {
        var excl = new string[] { "UnityFacebookSDKPlugin" };
        var objs = GameObject.FindObjectsOfType<Transform>();
        foreach(var t in objs) {
            if(t != null && t.parent == null && t != this.transform && (t.gameObject.hideFlags & HideFlags.DontSave) == 0) {
                if(exlusions != null && exlusions.Contains(t.gameObject))
                    continue;
                if(Array.FindIndex(excl, s => s == t.gameObject.name) >= 0)
                    continue;
                proc(t.gameObject);
            }
        }
    }

    public void DestroyAllObjects(ICollection<GameObject> exlusions) {
        ForEachRootGameObject(exlusions, DestroyImmediate);
    }

    public void BroadcastMessageInScene(string methodName) {
        // DontRequireReceiver lets objects without the named method be skipped quietly.
        ForEachRootGameObject(null, (GameObject go) => go.BroadcastMessage(methodName, SendMessageOptions.DontRequireReceiver));
    }

    //----------------------------------------
    // Touch Input helpers
    //----------------------------------------
    public bool TouchEnabled {
        // True when either input source is enabled; the setter switches both together, and a
        // missing source is ignored.
        get {
            var r = false;
            if(MobileInput != null)
                r |= MobileInput.enabled;
            if(MouseInput != null)
                r |= MouseInput.enabled;
            return r;
        }
        set {
            if(MobileInput != null)
                MobileInput.enabled = value;
            if(MouseInput != null)
                MouseInput.enabled = value;
        }
    }

    public void HttpRequest(string url, Action<WWW> callback) {
        StartCoroutine(_HttpRequest(url, callback));
    }

    IEnumerator _HttpRequest(string url, Action<WWW> callback) {
        var req = new WWW(url);
        // Waits until the request finishes, then hands over the request object whether it
        // succeeded or not, so the callback must check for errors itself.
        yield return req;
        callback(req);
    }
//--------------------------------------------------
// Screenshot
//--------------------------------------------------
    public void TakeScreenshot(ViewType vt, Rect rect, Action<Texture2D> callback) {
        if(callback == null)
            return;

        switch(vt) {
        case ViewType.Screen:
            break;
        case ViewType.World:
            // Converts a world rect to screen pixels by mapping its far corner first, then its
            // origin, and taking the difference as the size. For example, origin (0,0) at pixel
            // (100,50) and far corner (2,1) at pixel (300,150) give a size of 200x100.
            rect.size = camera.WorldToScreenPoint(rect.size + rect.position);
            rect.position = camera.WorldToScreenPoint(rect.position);
            rect.size -= rect.position;
            break;
        default:
            Debug.LogError(vt.ToString() + " is not supported");
            return;
        }

        StartCoroutine(TakeScreenshotCoroutine(rect, callback));
    }

    public void TakeScreenshot(Action<Texture2D> callback) {
        if(callback == null)
            return;
        StartCoroutine(TakeScreenshotCoroutine(new Rect(0f, 0f, Screen.width, Screen.height), callback));
    }

    IEnumerator TakeScreenshotCoroutine(Rect rect, Action<Texture2D> callback) {
        // ReadPixels must run after the frame has finished rendering, otherwise it reads an
        // incomplete back buffer.
        yield return new WaitForEndOfFrame();
        // The width and height are truncated to whole pixels; the texture has no alpha channel and
        // no mipmaps.
        var tex = new Texture2D((int)rect.width, (int)rect.height, TextureFormat.RGB24, false);
        tex.ReadPixels(rect, 0, 0);
        tex.Apply();
        callback(tex);
    }
}

} // namespace Alpha
