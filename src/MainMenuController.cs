/*
 * Opens the main menu on the Main page. While the static flag is set, it covers the page with a
 * splash scaled to the target screen width, blocks touches for 2 s, fades the splash over 0.5 s,
 * destroys it and then re-enables touch.
 */
using Alpha;
using Alpha.Dialogs;
using tk2dRuntime;
using UnityEngine;
using ralnoBex;
using ralnoBex.GameCenter;

public class MainMenuController : MenuController
{
    public static bool FirstRunning = true;

    private KSprite _splash;

    protected void Awake()
    {
        tk2dCamera tk2d = Help.Camera;

        SwithToPage(MenuPageType.Main);

        if (FirstRunning)
        {
            SceneController.Instance.TouchEnabled = false;
            _splash = new GameObject("Splash").AddComponent<KSprite>();
            _splash.Load("Atlases/Splash Data/Splash", "splash");
            // A uniform scale from the width ratio keeps the splash's proportions.
            var _scale = Help.TargetScreenSize.x / _splash.Size.x;
            _splash.transform.localPosition = Help.ScreenCenter;
            _splash.transform.localScale = new Vector3(_scale, _scale, _scale);
            _splash.gameObject.layer = 9;
            _splash.SortingOrder = 10;
            _splash.RunAction(new ActionSequence(
                new ActionDelay(2F),
                new ActionOpacityTo(0F, 0.5F),
                new ActionDestroy(_splash.gameObject),
                new ActionCallFunc(t => { SceneController.Instance.TouchEnabled = true; })));
        }
    }
}
