/*
 * Builds the title screen: an option panel, a logo, a row of tiles ending in a dark door, a "tap
 * to start" label, a gift label and a full-screen tap area. It also starts the menu music if none
 * is playing. Unity runs Awake before Start, so the tiles already exist when Start drops the
 * player prefab onto the first one. A tap walks the player across the tiles to the door, fades it
 * out and switches to the Gameplay scene. Load must be called to hand the menu controller to the
 * option panel, whose buttons do nothing until then.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Alpha;
using TouchScript.Gestures;
using ralnoBex.GameCenter;
using Random = UnityEngine.Random;

public class MainMenuPage : MenuPage
{
    private OptionPanel _optionPanel;
    private Player _player;

    private Single _tileWidth = 100f;
    private Single _tileHeight = 70f;
    private double _tileAngle = 55.0 / 180.0 * Math.PI;
    private Single _tileGap = 5.0f;
    private Single _deltaX;

    private int _tileCount = 3;
    private List<AbstractTile> _tiles;

    private void Awake()
    {
        _optionPanel = new GameObject("optionPanel").AddComponent<OptionPanel>();
        _optionPanel.transform.parent = transform;
        // Keeps the panel's x and y and moves only its depth to -30.
        _optionPanel.Position = new Vector3(_optionPanel.Position.x, _optionPanel.Position.y, -30f);

        var logo = new GameObject("Logo").AddComponent<KSprite>();
        logo.Load("Atlases/Dialogs Data/Dialogs", "logo");
        logo.transform.parent = transform;
        logo.transform.localPosition = new Vector3(Help.ScreenCenter.x, _guiHeaderLevel - 300.0f, 0f);

        _tiles = new List<AbstractTile>();
        // Horizontal shift of the slanted tile edge: 100 / tan(55°) ≈ 70.
        _deltaX = (Single)(_tileWidth / Math.Tan(_tileAngle));
        var heigth = Help.ScreenCenter.y - 310.0f;
        // Centres the row, slant included: with 3 tiles the row starts 150 + 35 = 185 left of the
        // screen centre.
        var x = Help.ScreenCenter.x - _tileWidth * _tileCount / 2f - _deltaX / 2f;
        // Creates tileCount - 1 plain tiles, each 100 to the right of the last; the final slot is
        // taken by the door below.
        for (int i = 0; i < _tileCount - 1; i++)
        {
            var tile = new GameObject("Tile").AddComponent<ColorTile>();
            tile.width = _tileWidth;
            tile.height = _tileHeight;
            tile.angle = _tileAngle;
            tile.color = Palette.DarkViolet;
            tile.gap = _tileGap;
            tile.Load();
            tile.transform.parent = transform;
            tile.Position = new Vector3(x, heigth);
            _tiles.Add(tile);
            x += _tileWidth;
        }
        // The door takes the x left after the loop and is not added to _tiles, so _tiles holds
        // only the plain tiles.
        var door = new GameObject("Lift").AddComponent<DoorTile>();
        door.width = _tileWidth;
        door.height = _tileHeight;
        door.angle = _tileAngle;
        door.color = Palette.DarkViolet;
        door.gap = _tileGap;
        door.isDarkDoor = true;
        door.Load();
        door.transform.parent = transform;
        door.Position = new Vector3(x, heigth);

        var text = new GameObject("Text").AddComponent<KText>();
        text.transform.parent = transform;
        text.transform.localPosition = new Vector3(Help.ScreenCenter.x, 150.0f, 0.0f);
        text.FontPath = "Fonts/MACHIN-3";
        text.FontSize = 35;
        text.SpacingX = -1;
        text.Color = Palette.VioletUI;
        text.Text = "tap to start";
        text.Load();

        if (!SoundManager.Instance.IsMusicPlaying)
        {
            SoundManager.Instance.PlayMusic("Audio/Music/CrossyMaze_IrishMenu", true);
        }

        // cam tap handler
        var cam = gameObject.AddComponent<BoxCollider2D>();
        // The collider is sized to the screen and offset by half that size, so it spans from the
        // page origin to ScreenSize and a tap anywhere reaches the TapGesture.
        cam.size = Help.ScreenSize;
        cam.offset = Help.ScreenSize / 2.0f;
        var tap = gameObject.AddComponent<TapGesture>();
        tap.Tapped += tappedHandler;

        var gift = new GameObject("Gift").AddComponent<GiftLabel>();
        gift.transform.parent = transform;
        gift.Position = new Vector3(Help.ScreenZeroPoint.x, Help.ScreenZeroPoint.y, -10f);
    }

    protected override void Start()
    {
        base.Start();

        var addon = SceneController.Instance.ActiveAddon;
        // The add-on popup appears only while FirstRunning is set, and every Start clears the flag
        // afterwards.
        if (addon != null && MainMenuController.FirstRunning)
        {
            addon.ShowInfoPopup();
        }
        MainMenuController.FirstRunning = false;

        string prefabName = Help.PlayerPrefabName();
        // The player appears 10 left of and 20 above the first tile's centre; _tiles[0] is filled
        // in Awake, which has already run.
        _player = (Player)Instantiate(Resources.Load<Player>(prefabName), new Vector3(_tiles[0].CenterPos().x - 10f, _tiles[0].CenterPos().y + 20f, -30.1f), Quaternion.identity);
        _player.transform.parent = transform;
    }

    void tappedHandler(object sender, EventArgs e)
    {
        // Touch stays off through the walk, blocking further taps;
        // MenuPage.OnEnterTransitionComplete is what turns it back on.
        SceneController.Instance.TouchEnabled = false;

        // Run the game.
        Single jumpTime = 0.3f;

        // With 3 tiles this runs two jumps, each moving one tile width right over 0.3 s and
        // followed by a 0.4 s wait. The player lands on the door, then fades over 0.5 s while a
        // 0.5 s delay runs, so the scene switches after about 1.3 s.
        RunAction(
                new ActionSequence(
                    new ActionRepeat(
                        new ActionSequence(
                            new ActionCallFunc(delegate
                                {
                                    SoundManager.Instance.PlaySfx(Audio.PlayerJumpSfx, false);
                                    var deltaPos = new Vector3(_tileWidth, 0.0f);
                                    _player.Body.MakeStep(Direction.Right, jumpTime);
                                    _player.RunAction(new ActionPositionBy(deltaPos, jumpTime));
                                }),
                            new ActionDelay(jumpTime + 0.1f)
                  ), _tileCount - 1),
                    new ActionCallFunc(delegate
                    {
                        _player.RunAction(new ActionEaseRateOut(new ActionOpacityTo(0.0f, 0.5f), 0.5f));
                    }),
                    new ActionDelay(0.5f),
                    new ActionCallFunc(delegate
                    {
                        SceneTranslatorManager.Instance.SwitchScene("Gameplay", new LinearSceneTranslator(LinearSceneTranslator.Type.Left));
                    })
                ));
    }

    /// <summary>
    /// Besides storing the controller, gives it to the option panel so its buttons can switch
    /// pages.
    /// </summary>
    public override void Load(MenuController mm)
    {
        _menuController = mm;
        _optionPanel._mm = mm;
    }
}
