/*
 * Scene names as constants; MainMenu refers to the scene named Menu.
 */
using UnityEngine;


public static class Scenes
{
    public const string Gameplay    = "Gameplay";
    public const string MainMenu    = "Menu";
    public const string ResultPage  = "Result";
}
