/*
 * Offers a reward for watching a video ad through a button labelled "FREE". Awake builds the
 * button and locks it behind a spinner. Start launches a coroutine that checks
 * Help.HasRewardedVideo every second, unlocking the button when it is true and locking it
 * otherwise. A press plays the video. Its callback plays a sound on success, reports the result as
 * accepted or rejected, and rechecks availability at once.
 */
using System;
using System.Collections;
using UnityEngine;
using ralnoBex.InAppPurchases;

public class VideoOfferButton : GameOffer
{
    private DialogButton _button;
    private UIWaitingIndicator _indicator;


    /// <summary>
    /// Creates reward video offer button
    /// </summary>
    /// <param name="size">Button size</param>
    /// <param name="flags">Flags</param>
    public static VideoOfferButton Create(Vector2 size, InAppOfferFlags flags = InAppOfferFlags.Autoload)
    {
        var offer = new GameObject("VideoOfferButton").AddComponent<VideoOfferButton>();
        // Awake already ran inside AddComponent, so the button exists here. A zero size keeps the
        // button's own default.
        if (size != Vector2.zero)
        {
            offer.Button.Size = size;
        }
        offer.Load();

        return offer;
    }


    /// <summary>
    /// Gets the dialog button.
    /// </summary>
    public DialogButton Button
    {
        get
        {
            return _button;
        }
    }


    protected override void Awake()
    {
        base.Awake();

        _button = gameObject.AddComponent<DialogButton>();
        _button.Layer = Help.UI_LAYER;
        _button.Load("FREE", DialogButton.Type.Video, "button_green");
        _button.OnPressed += (sender, args) => ShowAd();

        // Stays locked until the first poll, which comes one second after Start because the
        // routine waits before each check.
        LockInterface(); // we don't have ads at the start
    }

    protected override void Start()
    {
        base.Start();
        StartCoroutine(CheckForAdsRoutine());
    }

    
    protected override void LockInterface()
    {
        if (_indicator != null)
        { // it's already disabled
            return;
        }

        _button.State = KButton.States.Disabled;
        _button.Label.gameObject.SetActive(false);

        _indicator = (new GameObject("Waiting")).AddComponent<UIWaitingIndicator>();
        _indicator.LayerId = Layer;
        _indicator.transform.parent = _button.transform;
        _indicator.transform.localPosition = new Vector3(0, -8f, -0.1f);
        _indicator.transform.localScale = new Vector3(1, 1, 1);
        _indicator.Color = new Color(0, 0, 0, 1);
    }


    protected override void UnlockInterface()
    {
        if (_indicator == null)
        { // it's already enabled
            return;
        }

        _button.State = KButton.States.Normal;
        Destroy(_indicator.gameObject); // raises OnDestroy(), so, thus we have removed fade-out clip;
        _indicator = null;
        _button.Label.gameObject.SetActive(true);
    }


    private void CheckForAds()
    {
        if (Help.HasRewardedVideo)
        {
            UnlockInterface();
        }
        else
        {
            LockInterface();
        }
    }


    private IEnumerator CheckForAdsRoutine()
    {
        // Loops until the coroutine stops, which Unity does when the GameObject is deactivated or
        // destroyed.
        while (true)
        {
            yield return new WaitForSeconds(1f);
            CheckForAds();
        }
    }


    private void ShowAd()
    {
        // Stays set until the video callback clears it.
        _inProgress = true;

        OnBeforeAccepting();
        Help.ShowRewardedVideo((success)=> {
            _inProgress = false; 

            if (success)
            {
                SoundManager.Instance.PlaySfx(Audio.BoosterBoughtSfx);
            }   
            OnOfferResult(success ? GameOfferResultCode.Accepted : GameOfferResultCode.Rejected);

            // Rechecks right away so the button locks or unlocks without waiting for the next
            // poll.
            CheckForAds();
        });
    }
}
