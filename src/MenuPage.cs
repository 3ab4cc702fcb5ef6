/*
 * Base for menu pages: it holds the controller passed to Load and the layout heights, and builds
 * the shared header and back button.
 */
using System;
using UnityEngine;
using Alpha;

public abstract class MenuPage : KGUI
{
    /// <summary>
    /// The header text sits 100 below the screen top; _guiHeaderLevel, 120 below, is the base for
    /// content under it.
    /// </summary>
    protected float _guiTopLevel = Help.ScreenSize.y - 100.0f;
    protected float _guiHeaderLevel = Help.ScreenSize.y - 120.0f;
    protected MenuController _menuController;
    /// <summary>
    /// Left edge of the header, set by CreateHeader and read by CreateBackButton; if no header is
    /// made first it stays at zero.
    /// </summary>
    private Vector3 _headerLeftPosition;

    public virtual void Load(MenuController mm)
    {
        _menuController = mm;
    }

    protected KText CreateHeader(String text)
    {
        var header = new GameObject("Header").AddComponent<KText>();
        header.transform.parent = transform;
        header.transform.localPosition = new Vector3(Help.ScreenCenter.x, _guiTopLevel, 0f);
        header.FontPath = "Fonts/MACHIN-3";
        header.FontSize = 55;
        header.Color = Palette.VioletUI;
        header.Text = text;
        header.Load();

        _headerLeftPosition = header.Position - new Vector3(header.Size.x / 2, 0.0f, 0.0f);

        return header;
    }

    protected KSpriteButton CreateBackButton()
    {
        var backButton = new GameObject("BackButton").AddComponent<KSpriteButton>();
        backButton.transform.parent = transform;
        backButton.CollectionPath = "Atlases/Dialogs Data/Dialogs";
        backButton.NormalSpritePath = "back";
        backButton.NormalColor = Palette.VioletUI;
        backButton.PressedColor = Palette.DarkBlue;
        backButton.Load();
        // Places the button one button-width left of the header's left edge.
        backButton.transform.localPosition = _headerLeftPosition - new Vector3(backButton.Size.x, 0.0f, 0.0f);

        return backButton;
    }

    protected internal virtual void OnEnterTransitionComplete()
    {
        // Re-enables touch, which pages such as the main menu switch off before leaving.
        SceneController.Instance.TouchEnabled = true;
    }

    protected internal virtual void OnBackButtonPressed(MenuController mm)
    {
        // The default back action returns to the main page; subclasses can override it.
        mm.SwithToPage(MenuPageType.Main);
    }

    private static bool _fbIsLoggedIn = false;

    protected virtual void Update()
    {
    }
}
