/*
 * Text label that shows an integer and can animate toward a new value. Number formats the value
 * immediately. UpdateCounter and IncreaseCounterBy start a coroutine that first sets Number to the
 * target. It then overwrites Text each frame with an interpolated value until it reaches the
 * target.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

[AddComponentMenu("K HUD/KCounterText")]
public class KCounterText : KText
{
    private enum UpdateMode
    {
        Replace,
        Increase
    }

    private int _number;
    private NumberFormatInfo _provider;

    /// <summary>
    /// Format string shared by Number and the animation; SetFormat may also set the culture
    /// provider, which stays null until then.
    /// </summary>
    private string _format = "0";  

    public int Number
    {
        get
        {
            return _number;
        }
        set
        {
            _number = value;
            Text = value.ToString(_format, _provider);
        }
    }

    public void SetFormat(string format, NumberFormatInfo provider)
    {
        _format = format;
        _provider = provider;
    }

    public void SetFormat(string format)
    {
        _format = format;
    }

    public void UpdateCounter(int newValue)
    {
        StartCoroutine(UpdateCounterCool(newValue, UpdateMode.Replace));
    }
    
    public void IncreaseCounterBy(int value)
    {
        StartCoroutine(UpdateCounterCool(value, UpdateMode.Increase));
    }

    public void IncreaseCounterBy(int value, string format)
    {
        _format = format;
        IncreaseCounterBy(value);
    }
    
    private IEnumerator UpdateCounterCool(int value, UpdateMode mode)
    {
        var progress = 0f;
        var startingValue = Number;
        int finalValue;
        if (mode == UpdateMode.Increase)
        {
            finalValue = startingValue + value;
        }
        else
        {
            finalValue = value;
        }
        // Stored up front, so Number already holds the target while the text is still counting,
        // and a following IncreaseCounterBy adds to that target.
        Number = finalValue;
        while (progress <= 1f)
        {
            // Adds 0.05 per frame, so the count takes about twenty frames; Lerp clamps progress at
            // 1, so the last frame shows finalValue. For example, 100 to 200 shows 105, 110, ...
            // 200.
            progress += 0.05f;
            var res = Mathf.Lerp(startingValue, finalValue, progress);
            // Intermediate negative values display as 0.
            Text = res < 0 ? "0" : res.ToString(_format, _provider);
            yield return null;
        }
    }
}
