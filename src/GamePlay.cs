/*
 * Runs the play screen. Awake builds the swipe control, lower booster bar, freeze overlay,
 * fire-screen sprite, player and level (from a saved checkpoint or freshly generated), then the
 * top panel and a fading shade mesh, and finally limits swipes to the area below the top panel.
 * LevelUp saves the current level, picks either a store level or the next numbered level, and
 * SwitchLevel slides the old layer down and the new one in before placing the player again.
 * EndGame either restores checkpoint stats into a store level and resurrects the player, or fades
 * the GUI and switches to the Result scene. Game progress is shared through GameData.Instance,
 * which this class reads and writes throughout.
 */
using Alpha;
using System;
using System.Collections;
using System.Collections.Generic;
using tk2dRuntime;
using UnityEngine;
using ralnoBex;

public class GamePlay : ActionWrapper
{
    #region References
    public Player Player;
    public Level Level;
    /// <summary>
    /// True while a store level is shown; LevelUp checks it so a store level is never followed by
    /// another store level.
    /// </summary>
    public bool isStore = false;
    /// <summary>
    /// Mirrors the last value passed to Freeze; LevelUp and EndGame turn the freeze off when this
    /// is set.
    /// </summary>
    public bool IsFreezed;
    public LevelLabel LevelLabel;

    private KText _warningText;
    private GameObject _shade;
    private GameObject _topPanel;
    private KSprite _moneyIcon;
    private KCounterText _moneyText;
    private KSpriteButton _pauseButton;
    /// <summary>
    /// Duration in seconds of both layer slides in SwitchLevel, and the base of the wait before the
    /// old layer is destroyed.
    /// </summary>
    private float _layersSpeed = 0.3f;

    private Freeze _freeze;
    /// <summary>
    /// Created fully transparent in Awake; nothing in this class makes it visible.
    /// </summary>
    public KSprite _fire_screen;
    public BoosterBar BoosterLoverBar;
    public BoosterPanel BoosterUpperPanel;

    private static GamePlay _instance = null;
    /// <summary>
    /// Lazy lookup: the scene is searched on first access and the result is cached, but only once a
    /// GamePlay has been found, so the search repeats while none exists.
    /// </summary>
    public static GamePlay Instance { get { if (_instance == null) { _instance = FindObjectOfType<GamePlay>(); } return _instance; } }

    #endregion

    #region Fields

    /// <summary>
    /// These defaults are overwritten in Awake (width 80, height 55 and a different angle), so
    /// serialized values are replaced once Awake runs.
    /// </summary>
    public float TileWidth = 80.0F;
    public float TileHeight = 60.0F;
    public double TileAngle = 0.8726646259971648;
    /// <summary>
    /// Starts at 10 and is replaced in CreateTopPanel by the coin icon height plus margin;
    /// CreateShade and the swipe rect in Awake read it only after that.
    /// </summary>
    private float _topPanelHeight = 10.0F;


    #endregion

    #region Const

    /// <summary>
    /// Math.Tan works in radians, so this is the horizontal run over which an edge slanted at
    /// TileAngle climbs TileHeight.
    /// </summary>
    public float DeltaX { get { return (float)(TileHeight / Math.Tan(TileAngle)); } }

    #endregion

    #region Properties

    private bool _onPause;
    /// <summary>
    /// Pausing clears the player's queued directions, so swipes made before the pause are not
    /// replayed afterwards. The button checks cover calls made before CreateTopPanel has created
    /// it.
    /// </summary>
    public bool OnPause
    {
        get { return _onPause; }
        set
        {
            _onPause = value;
            if (value)
            {
                Player.ResetDirectionQueue();
                if (_pauseButton != null)
                {
                    _pauseButton.Color = Palette.Violet;
                }
            }
            else
            {
                if (_pauseButton != null)
                {
                    _pauseButton.Color = Palette.VioletUI;
                }
            }
        }
    }

    private TouchControl _touchControl;
    /// <summary>
    /// Falls back to searching child objects; Awake assigns the field directly, so the search only
    /// runs if it was never set.
    /// </summary>
    public TouchControl Control
    {
        get
        {
            if (_touchControl == null)
            {
                _touchControl = transform.GetComponentInChildren<TouchControl>();
            }

            return _touchControl;
        }
    }

    #endregion

    #region Functions

    #region MonoFunctions

    /// <summary>
    /// Order matters. The touch control exists before CreateTopPanel and CreateShade, which read
    /// its position and size. The player is instantiated before Initiate, which places it and
    /// subscribes it to swipes. The top panel is built before the swipe rect is trimmed to it.
    /// </summary>
    private void Awake()
    {

        TileWidth = 80;
        TileHeight = 55;
        TileAngle = 0.8290313946973066;
        Rect srect = SceneController.Instance.tk2dCamera.ScreenExtents;

        _touchControl = GameObject.Instantiate(Resources.Load<TouchControl>("Prefabs/Control"), new Vector3(0.0f, 0.0f, -1.1f), Quaternion.identity) as TouchControl;
        // Centred horizontally and raised by its own height plus 30 above the bottom edge; for
        // example, yMin 0 and height 100 give y 130.
        _touchControl.Position = new Vector3(srect.center.x, Mathf.Round(srect.yMin + _touchControl.Size.y) + 30, -30.0f);
        _touchControl.transform.parent = transform;

        GameObject _boosterBarObject = new GameObject("BoosterBar");
        BoosterLoverBar = _boosterBarObject.AddComponent<BoosterBar>();
        BoosterLoverBar.Load(GameData.Instance.Boosters());
        BoosterLoverBar.transform.parent = transform;
        BoosterLoverBar.Position = new Vector3(0.0F, 0.0F, -30.1F);
        // The bundle flag is cleared before the bundle, two lives and two swords are granted, so
        // they are applied only once.
        if (GameData.Instance.BoosterBandleBoughted)
        {
            GameData.Instance.BoosterBandleBoughted = false;
            BoosterLoverBar.AddBoosterBundle();
            GameData.Instance.Lifes += 2;
            GameData.Instance.Swords += 2;
        }

        _freeze = new GameObject("_freeze").AddComponent<Freeze>();
        _freeze.Position = new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y, -30);
        _freeze.transform.parent = transform;

        _fire_screen = new GameObject("fire_screen").AddComponent<KSprite>();
        _fire_screen.Load("Atlases/Dialogs Data/Dialogs", "fire_screen");
        // Each factor stretches the sprite to cover the screen extents, plus 0.01 so it slightly
        // overshoots. The height ratio goes on Y and the width ratio on X; a 1136-high screen and
        // a 568-high sprite give 2.01.
        float scale_y = srect.height / _fire_screen.Size.y+0.01F;
        float scale_x = srect.width / _fire_screen.Size.x+0.01F;
        _fire_screen.Scale=new Vector3(scale_x, scale_y, 1F);
        _fire_screen.Position = new Vector3(Help.ScreenCenter.x, Help.ScreenCenter.y, -30f);
        _fire_screen.Color = Palette.Transparent;
        _fire_screen.transform.parent = transform;

        string playerPrefabName = Help.PlayerPrefabName();
        Player = GameObject.Instantiate(Resources.Load<Player>(playerPrefabName), new Vector3(), Quaternion.identity) as Player;
        
        Initiate();

        CreateTopPanel();
        CreateShade();

        SoundManager.Instance.PlayMusicPlaylist("Audio/Music/CrossyMaze_IrishGameplay", "Audio/Music/50colors_gameplay_theme");

        // The swipe area's top is lowered to the panel position minus twice the panel height, so
        // touches over the top panel are not taken as moves.
        srect.yMax = _topPanel.transform.position.y - _topPanelHeight * 2.0F;
        _touchControl.SetSwipeRect(srect);
    }

   /// <summary>
   /// A player with no lives gets a full GameData reset before the level is chosen. Only the very
   /// first session on level 0 gets the StartLevel tutorial layer, which listens to the player's
   /// steps.
   /// </summary>
   public void Initiate()
    {
        GameObject _levelObject = new GameObject("Layer" + GameData.Instance.CurrentLevel);
        _levelObject.transform.parent = transform;
        if (GameData.Instance.Lifes <= 0)
        {
            GameData.Instance.Reset();
        }

        if (GameData.Instance.CurrentLevel == 0 && GameData.Instance.Sessions == 0)
        {
            Level = _levelObject.AddComponent<StartLevel>();
            Player.MadeStep += ((StartLevel)Level).PlayerMadeStep;
        }
        else
        {
            Level = _levelObject.AddComponent<Level>();
        }


        // A saved checkpoint is reused when present; otherwise the level for CurrentLevel is
        // generated.
        DataTreeNode levelData = GameData.Instance.LastSavedLevel();
        if (levelData == null)
        {
            levelData = CrystallizationGenerator.Instanse.Generate(GameData.Instance.CurrentLevel);


            // The skin bonus is granted only for a freshly generated level, so restoring a saved
            // level does not grant it again.
            if(GameData.Instance.CurrentSkin!=0)
            {
                PlayerSkin skin = Help.Skins.Find(_x=>(int)_x.Type==GameData.Instance.CurrentSkin);
                skin.GiveBonus();
            }
        }

        Level.Load(levelData);
        CrystallizationGenerator.Instanse.TargetColor = Level.TargetColor;

        int row = GameData.Instance.PlayerRow;
        int col = GameData.Instance.PlayerCol;
        // -1 in either coordinate means unset. The order of fallbacks is the saved position, then
        // the level's start cell, then a random empty tile.
        if (row == -1 || col == -1)
        {
            row = Level.StartPlayerRow;
            col = Level.StartPlayerCol;
        }

        if (row == -1 || col == -1)
        {
            KeyValuePair<int, int> pos = Level.GetRandomEmptyTile();
            row = pos.Key;
            col = pos.Value;
        }

        PutPlayerAt(row, col);

        // Swipes reach the player only through this subscription, which is made here once the
        // player is placed.
        Control.Move += Player.Move;

        // Copied from the loaded level so a resumed store level keeps store behaviour in LevelUp
        // and in the label set by CreateTopPanel, which runs after this.
        isStore = Level.isStore;
    }



    /// <summary>
    /// Builds five full-width strips whose vertex colours use Palette.Background: solid at the
    /// bottom, fading to transparent up to Y2, transparent in the middle where the maze shows,
    /// fading back in from Y3 to Y4, and solid to the top.
    /// </summary>
    private void CreateShade()
    {
        _shade = new GameObject("shade");
        _shade.transform.position = new Vector3(0, 0, -29.0f);
        _shade.transform.parent = transform;

        MeshRenderer mr = _shade.AddComponent<MeshRenderer>();
        mr.sharedMaterial = new Material(Shader.Find("Sprites/Default"));

        MeshFilter filter = _shade.AddComponent<MeshFilter>();
        Mesh m = new Mesh();

        Rect srect = SceneController.Instance.tk2dCamera.ScreenExtents;

        // For example, bottom 0, control height 100, screen height 1136 and panel height 60 give
        // Y1 150, Y2 250, Y3 956 and Y4 1046.
        float Y1 = srect.y + _touchControl.Size.y * 1.5f;
        float Y2 = srect.y + _touchControl.Size.y * 2.5f;
        float Y3 = srect.height - _topPanelHeight * 3;
        float Y4 = srect.height - _topPanelHeight * 1.5f;

        // Each strip lists bottom-left, top-left, top-right and bottom-right corners; the two
        // triangles per strip below follow that order.
        m.vertices = new Vector3[]
		{
            new Vector3(srect.x, srect.y),
            new Vector3(srect.x, Y1),
            new Vector3(srect.x+srect.width, Y1),
            new Vector3(srect.x+srect.width, srect.y),

            new Vector3(srect.x, Y1),
            new Vector3(srect.x, Y2),
            new Vector3(srect.x+srect.width, Y2),
            new Vector3(srect.x+srect.width, Y1),

            new Vector3(srect.x, Y2),
            new Vector3(srect.x, Y3),
            new Vector3(srect.x+srect.width, Y3),
            new Vector3(srect.x+srect.width, Y2),

            new Vector3(srect.x, Y3),
            new Vector3(srect.x, Y4),
            new Vector3(srect.x+srect.width, Y4),
            new Vector3(srect.x+srect.width, Y3),

            new Vector3(srect.x, Y4),
            new Vector3(srect.x, srect.yMax),
            new Vector3(srect.x+srect.width, srect.yMax),
            new Vector3(srect.x+srect.width, Y4)
		};

        Color color = Palette.Background;
        // The zero-alpha copy lets vertex colours interpolate into a gradient across the two fade
        // strips.
        Color color2 = color;
        color2.a = 0.0F;
        m.colors = new Color[]
		{
            color, color, color, color,
            color, color2, color2, color,
            color2, color2, color2, color2,
            color2, color, color, color2,
            color, color, color, color
		};

        m.triangles = new int[]
            {
                0, 1, 2, 0, 2, 3,
                4, 5, 6, 4, 6, 7,
                8, 9, 10, 8, 10, 11,
                12, 13, 14, 12, 14, 15,
                16, 17, 18, 16, 18, 19,
            };

        filter.mesh = m;
    }

    /// <summary>
    /// Children are placed while the panel is still at the world origin, where a new object starts.
    /// The label and pause button get world positions at that point, and all of them move together
    /// when the panel is placed at the top-left of the screen at the end.
    /// </summary>
    private void CreateTopPanel()
    {
        Rect srect = SceneController.Instance.tk2dCamera.ScreenExtents;
        float Margin = 10.0F;

        _topPanel = new GameObject("TopPanel");
        _topPanel.transform.parent = transform;

        GameObject _money = new GameObject("Money");
        _money.transform.parent = _topPanel.transform;
        // The coin group's x is derived from the touch control's position and width, so the
        // control must already exist.
        _money.transform.localPosition = new Vector3(Margin*4f + this.Control.transform.position.x - this.Control.Size.x, 0.0F);

        _moneyIcon = new GameObject("Icon").AddComponent<KSprite>();
        _moneyIcon.transform.parent = _money.transform;
        _moneyIcon.Load("Atlases/Objects Data/Objects", "coin_2");
        _moneyIcon.transform.localPosition = new Vector3(0.0F, -(_moneyIcon.Size.y + Margin), -0.1F);

        _moneyText = new GameObject("Text").AddComponent<KCounterText>();
        _moneyText.FontPath = "Fonts/MACHIN-3";
        _moneyText.HorizontalAlignment = TextLabel.HorizontalAlignment.Left;
        _moneyText.VerticalAlignment = TextLabel.VerticalAlignment.Center;
        _moneyText.FontSize = 45;
        _moneyText.Color = new Color(0.96F, 0.77F, 0.07F);
        _moneyText.Load();
        _moneyText.Number = 0;
        _moneyText.gameObject.transform.parent = _money.transform;
        _moneyText.transform.localPosition = new Vector3(_moneyIcon.Size.x + Margin, -(_moneyIcon.Size.y + Margin), -0.1F);

        // Later readers (CreateShade and the swipe rect in Awake) depend on this value being set
        // here.
        _topPanelHeight = _moneyIcon.Size.y + Margin;

        _money.AddComponent<CoinUpdater>();

        GameObject levelLabelObject = new GameObject("LevelLabel");
        levelLabelObject.transform.parent = _topPanel.transform;
        LevelLabel = levelLabelObject.AddComponent<LevelLabel>();
        levelLabelObject.transform.position = new Vector3(srect.width / 2, -(_moneyIcon.Size.y + Margin), -30.1F);

        // Initiate has already run, so isStore reflects the loaded level; -1 is the label value
        // used for store levels.
        if (isStore)
        {
            LevelLabel.SetLevel(-1);
        }

        _pauseButton = new GameObject("BoosterButton").AddComponent<KSpriteButton>();
        _pauseButton.transform.parent = _topPanel.transform;
        _pauseButton.CollectionPath = "Atlases/Dialogs Data/Dialogs";
        _pauseButton.PressedColor = Palette.Violet;
        _pauseButton.NormalSpritePath = "pause";
        _pauseButton.Load();
        // Pauses first, which clears queued moves, then opens the pause dialog.
        _pauseButton.OnPressed += (sender, e) =>
        {
            OnPause = true;
            SceneController.Instance.DialogsPool.ShowDialog(OptionDialog.CreateDialog("Pause"));
        };
        _pauseButton.transform.position = new Vector3(srect.width - (_pauseButton.Size.x + Margin), -(_moneyIcon.Size.y + Margin), -30.2F);

        // The play screen starts in the paused state.
        OnPause = true;

        _topPanel.transform.position = new Vector3(srect.xMin, srect.yMax - Margin, -30.0F);

        GameObject _boosterObject = new GameObject("BoosterPanel");
        BoosterUpperPanel = _boosterObject.AddComponent<BoosterPanel>();
        BoosterUpperPanel.transform.parent = transform;
        BoosterUpperPanel.Position = new Vector3(0, srect.yMax - (Position.y + 150), -30.1F);

        // The add-on counter sits at the coin icon's x plus 10, level with the upper booster
        // panel.
        if (SceneController.Instance.ActiveAddon != null)
        {
            GameObject addon = SceneController.Instance.ActiveAddon.CreateCounter();
            addon.transform.parent = transform;
            addon.transform.position = new Vector3(_moneyIcon.transform.position.x + 10, BoosterUpperPanel.transform.position.y, -30.1F);
        }

        // Created transparent; it becomes visible only through ShowWarning.
        _warningText = new GameObject("warningText").AddComponent<KText>();
        _warningText.transform.parent = _topPanel.transform;
        _warningText.FontPath = "Fonts/MACHIN-3";
        _warningText.Color = Color.white;
        _warningText.FontSize = 45;
        _warningText.MaxWidth = Help.ScreenSize.x - 20;
        _warningText.Load();
        _warningText.Position = new Vector3(srect.width / 2, -20 * Margin, -20);
        _warningText.Color = Palette.Transparent;
    }

    /// <summary>
    /// Input is disabled for the whole swap and turned back on by SwitchLevel's last step. The
    /// current level is saved first. A store level follows when CurrentLevel is above 2, odd and
    /// not already a store; for example, 3 leads to a store, and the next call moves on to 4. The
    /// label shows CurrentLevel + 1. The new data is saved at the end, so a restart resumes it.
    /// </summary>
    public void LevelUp()
    {
        Control.isEnabled = false;
        if (IsFreezed)
        {
            Freeze(false);
        }
        GameData.Instance.SaveLevel(Level.Save());

        DataTree data;

        if (GameData.Instance.CurrentLevel > 2 && GameData.Instance.CurrentLevel % 2 == 1 && !isStore)
        {
            isStore = true;
            // CurrentLevel is not incremented for a store, so the store layer is named after the
            // level just finished.
            data = CrystallizationGenerator.Instanse.GenerateStore();
            SwitchLevel(data);
            LevelLabel.SetLevel(-1);
        }
        else
        {
            isStore = false;

            GameData.Instance.CurrentLevel++;
            data = CrystallizationGenerator.Instanse.Generate(GameData.Instance.CurrentLevel);
            SwitchLevel(data);
            LevelLabel.SetLevel(GameData.Instance.CurrentLevel + 1);
        }
        GameData.Instance.SaveLevel(data);
    }

    /// <summary>
    /// The new layer starts 1000 units above the current one. PRINCESS_LEVEL (not the store that
    /// follows it) gets its own layer type, and on that level input stays disabled after the swap.
    /// </summary>
    private void SwitchLevel(DataTreeNode levelData)
    {
        Level _nextLevel;
        OnPause = true;
        int delta = 1000;
        Vector3 _pos = Level.transform.position;

        // The name and the princess check use CurrentLevel as it stands at the moment of the call;
        // the store after the princess level keeps that number, so isStore tells it apart.
        bool princess = GameData.Instance.CurrentLevel == Help.PRINCESS_LEVEL && !isStore;
        GameObject _nextLevelObject = new GameObject("Layer" + GameData.Instance.CurrentLevel);
        if (princess)
            _nextLevel = _nextLevelObject.AddComponent<PrincessLevel>();
        else _nextLevel = _nextLevelObject.AddComponent<Level>();

        _nextLevel.Load(levelData);
        _nextLevel.transform.position = new Vector3(_pos.x, _pos.y + delta, _pos.z);

        // The player is hidden and reparented to GamePlay first, because PutPlayerAt made it a
        // child of the old layer, which is destroyed later in this sequence. ActionDestroy
        // captures the old layer before Level is reassigned. The wait is slightly longer than the
        // slides (0.35 s by default), so destruction happens after both slides finish.
        RunAction(new ActionSequence(
            new ActionCallFunc(_funk =>
                {
                    Player.Color = Palette.Transparent;
                    Player.transform.parent = transform;

                    Level.RunAction(new ActionPositionTo
                    (new Vector3(_pos.x, _pos.y - delta, _pos.z), _layersSpeed));

                    _nextLevel.RunAction(new ActionPositionTo
                        (new Vector3(_pos.x, _pos.y, _pos.z), _layersSpeed));
                }),
            new ActionDelay(_layersSpeed + 0.05f),
            new ActionDestroy(Level.gameObject),
            new ActionCallFunc(_funk =>
                {
                    Level = _nextLevel;
                    Player.Color = new Color(1.0F, 1.0F, 1.0F, 1.0F);

                    int row = Level.StartPlayerRow;
                    int col = Level.StartPlayerCol;

                    // The player is placed at the new layer's start cell.
                    PutPlayerAt(row, col);

                    if (!princess)
                    {
                        Control.isEnabled = true;
                    }
                })
            ));
    }

    /// <summary>
    /// With checkpoint data, a store level is generated and switched in after 0.5 s. The saved
    /// counters, level and boosters are then restored, and the player is resurrected 0.4 s later.
    /// Without it, the GUI fades, the fail sound plays, and after 0.5 s the level is destroyed and
    /// the scene slides to Result.
    /// </summary>
    public void EndGame()
    {
        if (IsFreezed)
        {
            Freeze(false);
        }

        var _portalData = GameData.Instance.PortalData();
        if (_portalData != null)
        {
            RunAction(
                new ActionSequence(new ActionDelay(0.5F),
                    new ActionCallFunc(_funk =>
                    {
                        DataTree _data = CrystallizationGenerator.Instanse.GenerateStore(true);
                        BoosterLoverBar.Clear(true);
                        isStore = true;
                        // SwitchLevel runs before CurrentLevel is restored below, so the layer
                        // name and princess check still see the current level.
                        SwitchLevel(_data);
                        LevelLabel.SetLevel(-1);

                        GameData.Instance.SaveLevel(_data);

                        GameData.Instance.Lifes = _portalData.GetInt32("Lifes", Help.START_LIFE_COUNT);
                        GameData.Instance.Swords = _portalData.GetInt32("Swords", Help.START_SWORD_COUNT);
                        GameData.Instance.Coins = _portalData.GetInt32("Coins", Help.START_COIN_COUNT);
                        GameData.Instance.AddonsObjects = _portalData.GetInt32("AddonObjects", Help.START_ADDONOBJECT_COUNT);
                        GameData.Instance.CurrentLevel = _portalData.GetInt32("Level", Help.START_LEVEL);
                        BoosterLoverBar.Load(_portalData.GetNode("Boosters"));
                        BoosterUpperPanel.UpdatePanel();

                        this.RunAction(new ActionSequence(new ActionDelay(0.4F),
                        new ActionCallFunc(_x => { Player.StartCoroutine(Player.ResurrectAnimation()); })));
                    })));
        }
        else
        {
            SetOpacityToGUI(0);
            SoundManager.Instance.PlaySfx("Audio/Sfx/round_fail");
            RunAction(
                new ActionSequence(new ActionDelay(0.5F),
                    new ActionDestroy(Level.gameObject),
                    new ActionCallFunc(_funk =>
                        {
                            BoosterLoverBar.Clear(true);
                            GameObject _resultObject = new GameObject("Result");
                            _resultObject.transform.parent = transform;
                            SceneTranslatorManager.Instance.SwitchScene("Result", new LinearSceneTranslator(LinearSceneTranslator.Type.Left));
                        })));
        }
    }

    /// <summary>
    /// Every element fades over 0.5 s; the active add-on applies the opacity to its own UI.
    /// </summary>
    public void SetOpacityToGUI(float opacity)
    {
        _moneyIcon.RunAction(new ActionOpacityTo(opacity, 0.5F));
        _moneyText.RunAction(new ActionOpacityTo(opacity, 0.5F));
        _pauseButton.RunAction(new ActionOpacityTo(opacity, 0.5F));
        LevelLabel.RunAction(new ActionOpacityTo(opacity, 0.5F));
        Control.RunAction(new ActionOpacityTo(opacity, 0.5F));
        BoosterLoverBar.RunAction(new ActionOpacityTo(opacity, 0.5F));
        BoosterUpperPanel.RunAction(new ActionOpacityTo(opacity, 0.5F));

        if (SceneController.Instance.ActiveAddon != null)
        {
            SceneController.Instance.ActiveAddon.SetOpacityToUI(opacity);
        }

        Player.RunAction(new ActionOpacityTo(opacity, 0.5F));
    }

    /// <summary>
    /// Requires Level to be set. The player gets its logical cell, sits 15 units above the tile
    /// centre with a depth taken from its row and column, and is parented to the layer so it moves
    /// with it. The tile it lands on is inverted.
    /// </summary>
    private void PutPlayerAt(int row, int col)
    {
        Player.SetCell(row, col);

        float x = Level.Tiles[row, col].CenterPos().x;
        float y = Level.Tiles[row, col].CenterPos().y + 15;
        Player.transform.parent = Level.transform;
        Player.transform.position = new Vector3(x, y, Help.GetCharacterPositionZ(row,col));
        Player.TurnTo(Direction.Down);

        Level.InvertTile(row, col);
    }

    public void Freeze(bool value)
    {
        IsFreezed = value;
        if (value) { _freeze.Enable(); }
        else { _freeze.Disable(); }
    }

    /// <summary>
    /// Stopping running actions first lets a new warning restart the fade instead of overlapping
    /// the old one: 0.2 s in, 0.5 s hold and 0.5 s out.
    /// </summary>
    public void ShowWarning(string warningMessage)
    {
        _warningText.Text = warningMessage;
        _warningText.StopAllActions();
        _warningText.RunAction(new ActionSequence(new ActionOpacityTo(1.0F, 0.2F), new ActionDelay(0.5F), new ActionOpacityTo(0.0F, 0.5F)));
    }

    public void ShakeIt()
    {
        StartCoroutine(Shake());
    }

    /// <summary>
    /// Over 0.3 s, the damper stays 1 for the first 75% and then drops linearly to 0; at 87.5% it
    /// is 4×0.875−3 = 0.5, so the jitter is ±4. Only x jitters, y is held at 0, and the camera
    /// position is restored afterwards.
    /// </summary>
    IEnumerator Shake()
    {
        float elapsed = 0.0f;
        float duration = 0.3f;
        float magnitude = 8.0f;

        Vector3 originalCamPos = Camera.main.transform.position;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float percentComplete = elapsed / duration;
            float damper = 1.0f - Mathf.Clamp(4.0f * percentComplete - 3.0f, 0.0f, 1.0f);

            // map value to [-1, 1]
            float x = UnityEngine.Random.value * 2.0f - 1.0f;
            float y = 0;

            x *= magnitude * damper;


            Camera.main.transform.position = new Vector3(x, y, originalCamPos.z);

            yield return null;
        }

        Camera.main.transform.position = originalCamPos;
    }

    #endregion

    #endregion
}
