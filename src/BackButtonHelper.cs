using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Sends the Escape key, which is the back button on Android, to the most recently added catcher,
/// so the topmost open screen or dialog handles it first. Catchers stay registered until they call
/// Free. Null entries found on top are dropped and the next one is tried.
/// </summary>
public class BackButtonHelper : MonoBehaviour {
    static BackButtonHelper _instance;
    List<IBackCatcher> _catchers;

    public static BackButtonHelper Instance {
        get {
            if(_instance == null) {
                GameObject singletonGameObject = new GameObject("BackButtonHelper");
                _instance = singletonGameObject.AddComponent<BackButtonHelper>();
            }
            return _instance;
        }
    }

    void Awake() {
        _catchers = new List<IBackCatcher>();
    }

    void Update() {
        // Only one catcher is invoked per key press.
        if(Input.GetKeyDown(KeyCode.Escape))
            InvokeNextCatcher();
    }

    public void Add(IBackCatcher catcher) {
        _catchers.Add(catcher);
    }

    public void Free(IBackCatcher catcher) {
        _catchers.Remove(catcher);
    }

    public void InvokeNextCatcher() {
        if(_catchers.Count == 0)
            return;

        var catcher = _catchers.Last();
        if(catcher == null) {
            _catchers.Remove(catcher);
            InvokeNextCatcher();
        }
        else {
            // A top catcher without a handler swallows the press, and catchers below it are not
            // tried.
            if(catcher.OnBackButtonPressed == null)
                return;
            catcher.OnBackButtonPressed();
        }
    }
}
