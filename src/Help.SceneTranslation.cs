/*
 * Switches scenes by loading the next scene additively while the old one stays visible, then
 * letting a translator animate between the two roots named SceneRoot. SwitchScene starts the load,
 * and the manager's Update polls it every frame. Once loading is done, Update calls
 * TranslateScenes a single time. When the translator reports completion, Update merges the scenes,
 * turns touch input back on and fires any queued callbacks. The base translator switches
 * instantly, and the linear one slides both roots sideways.
 */
using System;
using Alpha;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using ralnoBex;
using ralnoBex.Ads;
using Random = UnityEngine.Random;

// Transitions
public class LinearSceneTranslator : SceneTranslator
{
    private Type _type;

    public LinearSceneTranslator(Type type)
    {
        this._type = type;
    }

    public override void AnimateTranslation()
    {
        // With W as the target screen width, Left gives dist = -W. The new root is first moved to
        // +W, then both roots move by -W over 0.5 s. The old root exits to the left and the new
        // root ends at its original position.
        var dist = _type == Type.Left ? -Help.TargetScreenSize.x : Help.TargetScreenSize.x;
        NewScene.transform.Translate(-dist, 0, 0);

        new ActionTransformTarget(OldScene.transform, true).RunAction(
            new ActionEaseExponentialInOut(new ActionPositionBy(new Vector3(dist, 0, 0), 0.5f))
        );

        // Only the new root's sequence signals completion; both moves last the same 0.5 s.
        new ActionTransformTarget(NewScene.transform, true).RunAction(
            new ActionSequence(
                new ActionEaseExponentialInOut(new ActionPositionBy(new Vector3(dist, 0, 0), 0.5f)),
                new ActionCallFunc((fu) => base.AnimateTranslation())
            )
        );
    }

    public enum Type
    {
        Left,
        Right
    }
}


/// <summary>
/// Base class for all scene transtion types
/// Default translation behaviour is instant switch
/// </summary>
public class SceneTranslator
{
    public AsyncOperation SceneLoading;

    public GameObject OldScene;
    public GameObject NewScene;

    public bool OperationCompete;

    /// <summary>
    /// Animates the translation. Here we can very easy to create our own cool scene translations :)
    /// </summary>
    virtual public void AnimateTranslation()
    {
        // The manager's next Update sees OperationCompete and merges the scenes.
        UnityObject.Destroy(OldScene);
        SceneLoading = null;
        OperationCompete = true;
    }
}


public class SceneTranslatorManager : MonoBehaviour
{
    private const string ROOT_NAME = "SceneRoot";

    private SceneTranslator _translator;

    private bool _animationInProgress;
    private bool _transitionInProgress;
    private System.Action _callback;

    private static SceneTranslatorManager _instance = null;
    public static SceneTranslatorManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Created on first access on SceneController's GameObject, so it lives and dies
                // with that object.
                _instance = SceneController.Instance.gameObject.AddComponent<SceneTranslatorManager>();
            }
            return _instance;
        }
    }


    /// <summary>
    /// Switches the scene with UI animation
    /// </summary>
    /// <param name="name"></param>
    /// <param name="translator"></param>
    virtual public void SwitchScene(string name, SceneTranslator translator)
    {
        _translator = translator;

        // Captured before the load starts, so it cannot pick up the incoming scene's root.
        _translator.OldScene = GameObject.Find(ROOT_NAME);
        _translator.SceneLoading = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
        _transitionInProgress = true;
    }

    
    private void TranslateScenes()
    {
        SceneController.Instance.TouchEnabled = false;

        var objs = FindObjectsOfType<Transform>();

        for (int i = 0; i < objs.Length; i++)
        {
            // Any SceneRoot other than the old one counts as the new root; if several match, the
            // last one found wins.
            if (objs[i].name == ROOT_NAME && objs[i].gameObject != _translator.OldScene)
            {
                _translator.NewScene = objs[i].gameObject;
            }
        }

        _translator.AnimateTranslation();
    }


	private void Update ()
	{
        if (_translator == null)
        { // no translators
            _animationInProgress = false;
            _transitionInProgress = false;

            return;
        }

        if (_translator.OperationCompete)
        { // operation is complete
            SceneController.Instance.TouchEnabled = true;

            _translator = null;
            // Folds the additively loaded scene at index 1 into the first one, leaving a single
            // loaded scene.
            SceneManager.MergeScenes(SceneManager.GetSceneAt(0), SceneManager.GetSceneAt(1));

            if (_callback != null)
            {
                _callback();
                _callback = null;
            }

            return;
        }

        if (_translator.SceneLoading == null)
        { // scene is not loaded yet
            return;
        }

        // The flag keeps TranslateScenes from running again on later frames while the animation
        // plays.
        if (_translator.SceneLoading.isDone && !_animationInProgress)
        { // scene loaded (async), so proceed with animation....
            _animationInProgress = true;
            TranslateScenes();
        }
	}


    public bool TransitionInProgress
    { // just check, no ops
        get
        {
            return _transitionInProgress;
        }
    }


    public bool AnimationInProgress
    {
        get
        {
            return _animationInProgress;
        }
    }


    public void AddCallback(System.Action callback)
    {
        // Callbacks combine, so several can queue up. All of them run after the next completed
        // transition, and then the list is cleared.
        _callback += callback;
    }
}
