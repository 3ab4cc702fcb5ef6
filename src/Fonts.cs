/*
 * Holds the resource path of the game's font as a constant.
 */
using UnityEngine;


public static class Fonts
{
    public const string MachinaOrto = "Fonts/MACHIN-3";
}
