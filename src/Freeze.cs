/*
 * A full-screen freeze overlay with a countdown. Awake stretches the freeze sprite over the
 * camera's screen extents and creates a hidden counter label. Enable starts ActiveAnimation. That
 * coroutine fades the overlay in and pulses the label down from Help.FREEZE_TIME. While GamePlay
 * reports frozen, it adds up frame time and calls Freeze(false) once FREEZE_TIME is reached.
 * Disable fades the overlay out and hides the label.
 */
using UnityEngine;
using System.Collections;
using Alpha;

public class Freeze : ActionWrapper
{
    private KSprite _freeze_screen;

    private KText _counterLabel;
    private int _counter;

    private float _frameTime;

    void Awake()
    {
        _freeze_screen = new GameObject("freeze_screen").AddComponent<KSprite>();
        _freeze_screen.Load("Atlases/Dialogs Data/Dialogs", "freeze_screen");
        var rect = SceneController.Instance.tk2dCamera.ScreenExtents;
        // Each scale factor is the screen size divided by the sprite size, plus 0.01 as a margin
        // against gaps at the edges.
        float height = rect.height / _freeze_screen.Size.y + .01f;
        float width = rect.width / _freeze_screen.Size.x + .01f;
        _freeze_screen.Scale = new Vector3(width, height, 1);
        _freeze_screen.Position = new Vector3();
        _freeze_screen.transform.parent = transform;
        _freeze_screen.Color = Palette.Transparent;

        _counter = 10;
        _counterLabel = new GameObject("Label").AddComponent<KText>();
        _counterLabel.FontPath = "Fonts/MACHIN-3";
        _counterLabel.FontSize = 55;
        _counterLabel.Color = Palette.Transparent;
        _counterLabel.Text = _counter.ToString();
        _counterLabel.Load();
        _counterLabel.transform.parent = transform;
        _counterLabel.Position = _freeze_screen.Position;
    }

    public void Enable()
    {
        StartCoroutine(ActiveAnimation());
    }

    public void Disable()
    {
        _freeze_screen.RunAction(new ActionOpacityTo(0, .55f));
        _counterLabel.StopAllActions();
        _counterLabel.Color = Palette.Transparent;
    }

    public IEnumerator ActiveAnimation()
    {
        _freeze_screen.RunAction(new ActionOpacityTo(1, .55f));
        // The int cast truncates, so a FREEZE_TIME of 5.5 would show 5.
        _counter = (int)Help.FREEZE_TIME;
        _frameTime = 0;
        _counterLabel.Text = _counter.ToString();
        _counterLabel.Color = new Color(1, 1, 1, .8f);
        float _animateTime = 1f;
        // Each repeat grows the label to 2.5× while fading it over 1 s, and then the callback
        // decrements and resets it. With _counter = N, the label shows N down to 1 and hides on
        // the last pass, about N seconds in all. The repeat count is read once, when the action is
        // built.
        _counterLabel.RunAction
            (new ActionRepeat
                (new ActionSequence
                    (new ActionUnion
                        (new ActionScaleTo(2.5f, _animateTime, Axes.All), 
                        new ActionColorTo(Palette.Transparent, _animateTime)
                        ),
                    new ActionCallFunc((_x) =>
                        {
                            if (_counter > 1)
                            {
                                _counter--;
                                _counterLabel.Scale = new Vector3(1, 1, 1);
                                _counterLabel.Color = new Color(1, 1, 1, .8f);
                                _counterLabel.Text = _counter.ToString();
                            }
                            else
                            {
                                _counterLabel.Scale = new Vector3(1, 1, 1);
                                _counterLabel.Color = Palette.Transparent;
                            }
                        }
                        )
                    ),
                _counter)
            );
        // The loop ends as soon as IsFreezed turns false, whether the timeout below causes it or
        // other code does. Each frame adds one Time.deltaTime.
        while (GamePlay.Instance.IsFreezed)
        {
            _frameTime += Time.deltaTime;
            if (_frameTime >= Help.FREEZE_TIME)
            {
                _frameTime = 0;
                GamePlay.Instance.Freeze(false);
            }
            yield return null;
        }
    }
}
