/*
 * Resource paths of the sprite atlases, one constant per atlas. Note that UI points at the Dialogs
 * atlas.
 */
using UnityEngine;

public static class Atlases
{
    public const string Characters  = "Atlases/Characters Data/Characters";
    public const string Objects     = "Atlases/Objects Data/Objects";
    public const string UI          = "Atlases/Dialogs Data/Dialogs";
    public const string Medals      = "Atlases/Medals Data/Medals";
    public const string Animation   = "Atlases/Animation Data/Animation";
    public const string Skins       = "Atlases/Skins Data/Skins";
}
