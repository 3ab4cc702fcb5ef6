/*
 * Lays out a row of four icon buttons near the top of the screen that switch the menu to the Game
 * Center, medals, skins and options pages. The controller field _mm is filled by the owning page's
 * Load, and until then each press does nothing.
 */
using UnityEngine;
using ralnoBex.GameCenter;

public class OptionPanel : ActionWrapper
{
    private KSpriteButton _btnAchievements;
    private KSpriteButton _btnMedals;
    private KSpriteButton _btnSkins;
    private KSpriteButton _btnOptions;
    /// <summary>
    /// Assigned from outside by the owning page; every handler checks it for null before use.
    /// </summary>
    public MenuController _mm;

    void Awake()
    {
        int btnCount = 4;

        // Splits the width into five parts so the four buttons sit at 1/5, 2/5, 3/5 and 4/5 of it.
        // For a width of 1000, step is 200 and the first x is 500 - 300 = 200.
        float step = Help.ScreenSize.x / (btnCount + 1);
        Vector3 pos;
        pos.x = Help.ScreenCenter.x - step * (btnCount - 1) * 0.5f;
        // Same height as MenuPage's header text, 100 below the top.
        pos.y = Help.ScreenSize.y - 100.0f;
        pos.z = 0.0f;

        _btnAchievements = new GameObject("AchievementsButton").gameObject.AddComponent<KSpriteButton>();
        _btnAchievements.transform.parent = transform;
        _btnAchievements.transform.localPosition = pos;
        _btnAchievements.CollectionPath = "Atlases/Dialogs Data/Dialogs";
        _btnAchievements.NormalSpritePath = "GC";
        _btnAchievements.PressedColor = Color.grey;
        _btnAchievements.Load();
        _btnAchievements.OnPressed += delegate
        {
            if(_mm!= null) _mm.SwithToPage(MenuPageType.GC);
        };

       pos.x += step;

        _btnMedals = new GameObject("MedalsButton").gameObject.AddComponent<KSpriteButton>();
        _btnMedals.transform.parent = transform;
        _btnMedals.transform.localPosition = pos;
        _btnMedals.CollectionPath = "Atlases/Dialogs Data/Dialogs";
        _btnMedals.NormalSpritePath = "medals";
        _btnMedals.PressedColor = Color.grey;
        _btnMedals.Load();
        _btnMedals.OnPressed += delegate
        {
            if (_mm != null) _mm.SwithToPage(MenuPageType.Medals);
        };
        pos.x += step;

        _btnSkins = new GameObject("SkinsButton").gameObject.AddComponent<KSpriteButton>();
        _btnSkins.transform.parent = transform;
        _btnSkins.transform.localPosition = pos;
        _btnSkins.CollectionPath = "Atlases/Dialogs Data/Dialogs";
        _btnSkins.NormalSpritePath = "skins";
        _btnSkins.PressedColor = Color.grey;
        _btnSkins.Load();
        _btnSkins.OnPressed += delegate
        {
            if (_mm != null) _mm.SwithToPage(MenuPageType.Skins);
        };

        // Moved to the options slot before the badge block, which uses the skins button's own
        // transform rather than pos.
        pos.x += step;

        // When a skin has been unlocked, adds a badge at the skins button's top-right corner as
        // its child, so the badge moves with the button.
        if(GameData.Instance.IsUnlockedSkin)
        {
            var exclamation = new GameObject("exclamation").AddComponent<KSprite>();
            exclamation.Load("Atlases/Dialogs Data/Dialogs", "exclamation");
            exclamation.transform.parent = _btnSkins.transform;
            exclamation.Position = new Vector3(_btnSkins.Size.x / 2.0f, _btnSkins.Size.y / 2.0f, -0.1f);
        }

        _btnOptions = new GameObject("OptionsButton").gameObject.AddComponent<KSpriteButton>();
        _btnOptions.transform.parent = transform;
        _btnOptions.transform.localPosition = pos;
        _btnOptions.CollectionPath = "Atlases/Dialogs Data/Dialogs";
        _btnOptions.NormalSpritePath = "options";
        _btnOptions.PressedColor = Color.grey;
        _btnOptions.Load();
        _btnOptions.OnPressed += delegate
        {
            if (_mm != null) _mm.SwithToPage(MenuPageType.Options);
        };
    }
}
