/*
 * Shows a gift icon that becomes claimable once more than 90 minutes have passed since the stored
 * session start time. A claimable gift wiggles, and a tap grants boosters and resets that time.
 * Otherwise a countdown is drawn next to it.
 */
using System;
using UnityEngine;
using TouchScript.Gestures;
using Event = Alpha.Event;
using Alpha;

public class GiftLabel : ActionWrapper
{
	private KSprite _giftSprite;
    private TimeSpan _delta;
    private TimeSpan giftTimeSpan;
    TapGesture tap;

	public GiftLabel(){
	}

	protected void Awake()
	{
		_giftSprite = new GameObject("gift").AddComponent<KSprite>();
		_giftSprite.Load("Atlases/Dialogs Data/Dialogs", "gift");
		_giftSprite.transform.parent = this.transform;
		_giftSprite.Scale = new Vector3(1.1f, 1.1f, 1f); 
		_giftSprite.Position = new Vector3(35f, 40f);

        string lastSessionTime = GameData.Instance.LastSessionStartDateTime;
        // This parses the value that tappedHandler writes with DateTime.Now.ToString(); a string
        // it cannot parse throws here.
        DateTime lastSessionDateTime = DateTime.Parse(lastSessionTime);
        DateTime currentDateTime = DateTime.Now;

        _delta = currentDateTime - lastSessionDateTime;
        giftTimeSpan = new TimeSpan(1, 30, 0);

        // Exactly 1:30 elapsed is not greater, so the countdown still shows; a stored time later
        // than now gives a negative delta and also the countdown.
        if (_delta >  giftTimeSpan)
            LoadActive();
        else
            LoadInactive();
	}

    protected void LoadActive() {
        BoxCollider2D collider = _giftSprite.gameObject.AddComponent<BoxCollider2D>();
        tap = _giftSprite.gameObject.AddComponent<TapGesture>();
        tap.Tapped += tappedHandler;

        // Rotates +20 and back -20 on z, 0.15 each, three times, then pauses 0.5, repeating
        // forever.
        _giftSprite.RunAction(
            new ActionRepeatForever(
                new ActionSequence(
                    new ActionRepeat(
                        new ActionSequence(
                            new ActionRotateBy(new Vector3(0, 0, 20), 0.15f),
                            new ActionRotateBy(new Vector3(0, 0, -20), 0.15f)
                        ), 3
                    ), 
                    new ActionDelay(0.5f)
                )
            )
        );
    }

    void tappedHandler(object sender, EventArgs e)
    {
        GameData.Instance.LastSessionStartDateTime = DateTime.Now.ToString();
        Help.GiveRandomBooster(3);
        _giftSprite.StopAllActions();
        // The claim is limited to one per created label, and the new timestamp makes the next
        // label show the countdown.
        tap.Tapped -= tappedHandler;
    }

    protected void LoadInactive() {
        // Remaining time is computed once, e.g. 20 minutes elapsed leaves 1:10 and the text "1
        // 10"; 85 minutes leaves 0:05, padded to "0  05".
        TimeSpan deltaTime = giftTimeSpan - _delta;
        int hours = deltaTime.Hours;
        int minutes = deltaTime.Minutes;
        string timeLabelString = hours.ToString () + "  ";
        if (minutes/10 == 0)
            timeLabelString += "0";
        // A minutes value of 0 ends up as "01" after the padding above.
        timeLabelString += minutes == 0 ? "1" : minutes.ToString();

        KText timeLabel = (new GameObject("_timeLabel")).AddComponent<KText>();
        timeLabel.FontPath = "Fonts/MACHIN-3";
        timeLabel.FontSize = 40;
        timeLabel.Color = Color.white;
        timeLabel.Text = timeLabelString;
        timeLabel.Load();
        timeLabel.transform.parent = transform;
        timeLabel.Position = new Vector3(160f, 40f, 0f);

        // The colon is a separate blinking label placed in the gap left by the two spaces in the
        // time text.
        KText dotsLabel = (new GameObject("_dotsLabel")).AddComponent<KText>();
        dotsLabel.FontPath = "Fonts/MACHIN-3";
        dotsLabel.FontSize = 40;
        dotsLabel.Color = Color.white;
        dotsLabel.Text = ":";
        dotsLabel.Load();
        dotsLabel.transform.parent = transform;
        dotsLabel.Position = new Vector3(152f, 40f, 0f);

        dotsLabel.RunAction(
            new ActionRepeatForever(
                new ActionSequence(
                    new ActionOpacityTo(0f, 0.6f),
                    new ActionOpacityTo(1f, 0.6f)
                )
            )
        );
    }
}
