/*
 * Supplies shared named colors for UI code, each built from normalized RGB components and grouped
 * roughly by hue.
 */
using System;
using Alpha;
using SmartLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using ralnoBex;
using ralnoBex.Ads;
using Random = UnityEngine.Random;

// KGUI
public static class Palette
{
    /// <summary>
    /// These are plain static fields, not readonly, so any code may reassign a color for every
    /// later reader. Reading one yields a copy, because Color is a struct.
    /// </summary>
    public static Color BlueGrey = new Color(.63f, .63f, .68f);
    public static Color Red = new Color(.957f, .184f, .106f);
    public static Color SoftGray = new Color(0.671f, 0.671f, 0.671f);
    public static Color AlmostBlack = new Color(0.149f, 0.149f, 0.149f);
    public static Color Gold = new Color(1f, 0.706f, 0f);
    public static Color Background = new Color(0.0627f, 0.0157f, 0.157f);
    public static Color VioletUI = new Color(0.333f, 0.267f, 0.467f);
    public static Color Facebook = new Color(0.149f, 0.212f, 0.82f);
    public static Color Twitter = new Color(0.0f, 0.725f, 0.929f);
    public static Color VK = new Color(0.329f, 0.463f, 0.612f);
    /// <summary>
    /// The four-argument form sets alpha; 0.5 here makes this yellow half transparent.
    /// </summary>
    public static Color FreeYellow = new Color(1f, 0.871f, 0f, 0.5f);
    public static Color SecurityYellow = new Color(1f, 0.906f, 0.259f);
    public static Color MoneyGreen = new Color(0.553f, 0.871f, 0f);
    /// <summary>
    /// White at zero alpha. Colors built from three arguments get alpha 1 by default.
    /// </summary>
    public static Color Transparent = new Color(1, 1, 1, 0);


    public static Color Gray = new Color(0.522f, 0.525f, 0.706f);
    public static Color LightGray = new Color(0.863f, 0.827f, 0.894f);

    public static Color Turquoise = new Color(0.055f, 0.843f, 0.667f);
    
    public static Color Green = new Color(0.157f, 0.741f, 0.388f);
    public static Color HerbalGreen = new Color(0.368f, 0.784f, 0);
    public static Color YellowGreen = new Color(0.678f, 0.78f, 0f);

    public static Color Orange = new Color(0.965f, 0.439f, 0.125f);
    public static Color LightOrange = new Color(0.922f, 0.608f, 0f);
    public static Color DarkOrange = new Color(1, .306f, .169f);

    /// <summary>
    /// The explicit alpha of 1 matches what the three-argument form would give.
    /// </summary>
    public static Color BrightBlue = new Color(0f, 0.823f, 1f, 1);
    public static Color Blue = new Color(0.259f, 0.714f, 1f);
    public static Color DarkBlue = new Color(0.325f, 0.533f, 1f);

    public static Color DarkViolet = new Color(0.239f, 0.176f, 0.376f);
    public static Color Violet = new Color(0.502f, 0.388f, 1f);
    public static Color Purple = new Color(.674f, .329f, 1);
    public static Color Magenta = new Color(0.898f, 0.325f, 1f);

    public static Color BrightPink = new Color(1f, .208f, .635f);
    public static Color Pink = new Color(1, .243f, .404f);
}
