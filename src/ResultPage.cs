using System;
using System.Collections;
using System.Collections.Generic;
using Alpha;
using UnityEngine;
using ralnoBex.Ads;
using ralnoBex.GameCenter;
using ralnoBex.Social;

using Application = UnityEngine.Application;

public class ResultController : MenuController
{
    protected void Awake()
    {
        var cam = Help.Camera;
        SwithToPage(MenuPageType.Result);
    }
}

class ResultPage : MenuPage
{
    /// <summary>
    /// Отступ от нижней и верхней границ экрана в пикселях.
    /// </summary>
    public const Int32 TOP_BOTTON_MARGIN = 50;

    /// <summary>
    /// Отступ от правой и левой границ экрана в пикселях.
    /// </summary>
    public const Int32 LEFT_RIGHT_MARGIN = 50;

    private int _tileWidth = 80;
    private int _tileHeight = 60;
    private double _tileAngle = 50.0/180.0*Math.PI;
    private KText _levelLabel;

    private DialogButton _shareButton;
    private DialogButton _tryAgainButton;
    private OptionPanel _optionPanel;

    private List<ColorTile> _tiles;
    private KSprite princess;
    private Player _player;
    private int _level;
    private int _maxLevel;

    public override void Load(MenuController mm)
    {
        _menuController = mm;
        _optionPanel._mm = mm;
    }

    private void Awake()
    {
        Help.ShowInterstitial();

        _maxLevel = GameData.Instance.MaxLevel;
        GameData.Instance.Sessions++;
        CheckUnlockedSkins();


        _optionPanel = new GameObject("optionPanel").AddComponent<OptionPanel>();
        _optionPanel.transform.parent = transform;
        _optionPanel.Position = new Vector3(_optionPanel.Position.x, _optionPanel.Position.y, -30);

#if UNITY_IPHONE || UNITY_ANDROID
        uxGameCenterManager.Instance.Leaderboards.Find(uxAssembly.Instance.LbLevel).Score = _maxLevel + 1;
        uxGameCenterManager.Instance.SubmitScores();
#endif

        CreateLadder();

        _tryAgainButton = new GameObject("TryAgainButton").AddComponent<DialogButton>();
        _tryAgainButton.Load("TRY AGAIN", DialogButton.Type.Simple, "button_blue");
        _tryAgainButton.transform.parent = transform;
        _tryAgainButton.Position = new Vector3(Help.ScreenCenter.x, TOP_BOTTON_MARGIN + _tryAgainButton.Size.y);
        _tryAgainButton.OnPressed += delegate
        {
            // Show offer
            if(GameData.Instance.Sessions % 10 == 5 && !GameData.Instance.BoosterBandleBoughted)
            {
                var action = new DialogHandler((DialogResult result) =>
                {
                    if (result == DialogResult.Positive)
                    {
                        GameData.Instance.BoosterBandleBoughted = true;
                        Help.DisableAds();
                    }
                    SceneTranslatorManager.Instance.SwitchScene("Gameplay", new LinearSceneTranslator(LinearSceneTranslator.Type.Left));
                });
                var dialog = PurchaseDialog.CreateBoostersBundleOffer(true, action);
                SceneController.Instance.DialogsPool.ShowDialog(dialog);
            } else
            if(!GameData.Instance.HasPiggy && Help.IsPiggyOnSale())
            {
                var saled = Help.IsPiggyOnSale();
                var action = new DialogHandler((DialogResult result) =>
                {
                    if (result == DialogResult.Positive)
                    {
                        Help.GivePiggy();
                    }

                    SceneTranslatorManager.Instance.SwitchScene("Gameplay", new LinearSceneTranslator(LinearSceneTranslator.Type.Left));
                });

                SceneController.Instance.DialogsPool.ShowDialog(PurchaseDialog.CreatePiggyOffer(saled, action));
            } else
            if (!GameData.Instance.IsRated && (GameData.Instance.Sessions - 3) % 5 == 0)
            {
                var action = new DialogHandler((DialogResult result) =>
                {
                    if (result == DialogResult.Positive)
                    {
                        GameData.Instance.IsRated = true;
                        Application.OpenURL(uxAssembly.Instance.GetRateAndReviewUrl());
                    }
                    SceneTranslatorManager.Instance.SwitchScene("Gameplay", new LinearSceneTranslator(LinearSceneTranslator.Type.Left));
                });

                SceneController.Instance.DialogsPool.ShowDialog(PurchaseDialog.CreateRateItDialog(action));
            }
            else
            {
                SceneTranslatorManager.Instance.SwitchScene("Gameplay", new LinearSceneTranslator(LinearSceneTranslator.Type.Left));
            }
        };

        

        _shareButton = new GameObject("ShareButton").AddComponent<DialogButton>();
        _shareButton.transform.parent = transform;
        _shareButton.Position = _tryAgainButton.Position + new Vector3(0.0f, 150.0f);
        if(!GameData.Instance.IsShared)
        {
            _shareButton.Load("SHARE", DialogButton.Type.Present, "button_purple");
        }
        else
        {
            _shareButton.Load("SHARE", DialogButton.Type.Simple, "button_purple");
        }
        _shareButton.OnPressed += delegate
        {
            var rect = new Rect();
            rect.x = Help.ScreenCenter.x - Help.ScreenSize.x * 0.5f;
            rect.y = _shareButton.transform.position.y + _shareButton.Size.y * 0.5f + 50.0f;
            rect.xMax = Help.ScreenCenter.x + Help.ScreenSize.x * 0.5f;
            rect.yMax = princess.transform.position.y + 50.0f;

            SceneController.Instance.TakeScreenshot(ViewType.World, rect, delegate(Texture2D tex)
            {
                ShareUtil.Instance.Share(uxAssembly.Instance.IxlariaFbUrl, tex);
            });
            if (!GameData.Instance.IsShared)
            {
                Help.GiveRandomBooster(1);
            }
            GameData.Instance.IsShared = true;
        };

        GameData.Instance.Reset();

        var gift = new GameObject("Gift").AddComponent<GiftLabel>();
        gift.transform.parent = transform;
        gift.Position = new Vector3(Help.ScreenZeroPoint.x, Help.ScreenZeroPoint.y, -10.0f);

        var booster = new GameObject("_boosterBundl").AddComponent<BoosterBundlButton>();
        booster.transform.parent = transform;
        booster.Position = new Vector3(Help.ScreenSize.x, 0, -10.0f);
    }

    private ColorTile CreateTile(Color color, float x, float y, float z = 0.0f)
    {
        var tile = new GameObject("Tile").AddComponent<ColorTile>();
        tile.width = _tileWidth;
        tile.height = _tileHeight;
        tile.angle = _tileAngle;
        tile.color = color;
        tile.Load();
        tile.transform.parent = transform;
        tile.Position = new Vector3(x, y, z);
        return tile;
    }

    private void CreateLadder()
    {
        // Бакет координат и смещений
        float cx = Help.ScreenCenter.x;
        float cy = Help.ScreenCenter.y;
        float speed = 8f;
        Vector3 offsetTileY = new Vector3(0.0f, speed, 0.0f);
        float deltaX = (Single)(_tileHeight / Math.Tan(_tileAngle));

        _tiles = new List<ColorTile>();

        //левая верхняя точка первой плитки лестницы
        float x = cx - deltaX;
        float y = cy + 270;

        var tile = CreateTile(Palette.VioletUI, x, y);

        x = tile.Position.x;
        y = tile.Position.y + 3.0f;
        
        princess = new GameObject("princess").AddComponent<KSprite>();
        princess.transform.parent = transform;
        princess.Load("Atlases/Characters Data/Characters", "princess");
        princess.Position = new Vector3(x + (_tileWidth + deltaX) / 2.0f - 5.0f, y + _tileHeight - 15, -30.1f);

        var ledder = new GameObject("ledder");
        ledder.transform.parent = transform;

        var renderer = ledder.gameObject.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
        var filter = ledder.gameObject.AddComponent<MeshFilter>();

        var mesh = new Mesh();

        var ladderHeigth = 350.0f;
        mesh.vertices = new[]
        {
            new Vector3(x, y), new Vector3(x, y - ladderHeigth), new Vector3(x + _tileWidth, y - ladderHeigth),
            new Vector3(x + _tileWidth, y)
        };
        var newColor = new Color(0.239f, 0.188f, 0.345f);
        mesh.colors = new[] { newColor, newColor, newColor, newColor };
        mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
        filter.mesh = mesh;

        _level = 1;
        _levelLabel = new GameObject("LevelLabel").AddComponent<KText>();
        _levelLabel.transform.parent = transform;
        _levelLabel.transform.localPosition = new Vector3(100f, y - ladderHeigth * 0.5f, 0.0f);
        _levelLabel.FontPath = "Fonts/MACHIN-3";
        _levelLabel.FontSize = 112;
        _levelLabel.SpacingX = -1;
        _levelLabel.Color = Palette.VioletUI;
        _levelLabel.Text = _level.ToString();
        _levelLabel.Load();

        // Новая левая верхняя точка первой плитки
        x = cx - _tileWidth - deltaX* 0.5f;
        y = tile.Position.y - ladderHeigth - _tileHeight;

        var tileCount =
            _maxLevel < 10 ? _maxLevel : Mathf.Clamp(_maxLevel, 1, (int)(ladderHeigth / 12.5f));

        float sessionTime = 0.2f;

        string prefabName = Help.PlayerPrefabName();

        _player = (Player)Instantiate(Resources.Load<Player>(prefabName), new Vector3(x + (_tileWidth + deltaX) / 2.0f - 5.0f, y + 50, -30.1f), Quaternion.identity);
        _player.transform.parent = transform;

        // Бакет общего цвета будущих плиток
        var nextColor = ColorHelper.GetRandomColor();

        for (var i = 0; i <= tileCount; ++i)
        {
            _tiles.Add(CreateTile(nextColor, x, y, -3.0f + i/10.0f));
            nextColor = ColorHelper.GetContrastColorTo(nextColor);

            if (i != tileCount)
            {
                // Создание последовательности действий, исполняемых сразу при инициализации.
                ActionSequence _sequence;
                if (i == 0)
                {
                    _player.transform.parent = _tiles[0].transform;
                    _sequence = new ActionSequence(
                        new ActionDelay(i * sessionTime),
                        new ActionRepeat(
                            new ActionSequence(
                                new ActionCallFunc(
                                    _x => StartCoroutine(LevelUp())),
                                new ActionPositionBy(offsetTileY, sessionTime)
                  ), tileCount - i),
                  new ActionDelay(sessionTime),
                        new ActionCallFunc(
                            _x => ShowBestDie()),
                  new ActionDelay(sessionTime),
                        new ActionCallFunc(
                            _x => ShowMedal())
                        );
                } else
                {
                    _sequence = new ActionSequence(
                    new ActionDelay(i * sessionTime),
                    new ActionRepeat(new ActionPositionBy(offsetTileY, sessionTime), tileCount - i));
                }

                _tiles[i].RunAction(_sequence);
                
            }
        }
    }

    private void CheckUnlockedSkins()
    {
        if(_maxLevel > GameData.Instance.BestLevel)
        {
            var locked = Help.Skins.Find(_x => _x.Locked == true);
            if(locked != null && locked.RequiredLevel <= _maxLevel + 1 && locked.RequiredLevel >= GameData.Instance.BestLevel + 1)
            {
                GameData.Instance.IsUnlockedSkin = true;
            }
        }
    }

    IEnumerator LevelUp()
    {
        while (_level <= _maxLevel)
        {
            SoundManager.Instance.PlaySfx("Audio/Sfx/UI/ui_counter_loop");
            _level++;
            _levelLabel.Text = _level.ToString();
            yield return new WaitForSeconds(0.5f);
        }
    }

    private void ShowBestDie()
    {
        if (_maxLevel > GameData.Instance.BestLevel)
        {
            GameData.Instance.BestLevel = _maxLevel;
            var bestDie = new GameObject("yellowDie").AddComponent<KMesh>();
            bestDie.Load(new Vector2(130.0f, 50.0f), Palette.SecurityYellow);
            bestDie.transform.parent = transform;
            bestDie.Position = _levelLabel.Position + new Vector3(_levelLabel.Size.x - 30.0f, _levelLabel.Size.y - bestDie.Size.y / 2.0f, -1.0f);
            bestDie.Rotation = new Vector3(0.0f, 0.0f, -25.0f);

            var bestLabel = new GameObject("bestLabel").AddComponent<KText>();
            bestLabel.FontPath = "Fonts/MACHIN-3";
            bestLabel.FontSize = 38;
            bestLabel.Color = Palette.AlmostBlack;
            bestLabel.Text = "BEST";
            bestLabel.Load();
            bestLabel.transform.parent = transform;

            bestLabel.Position = bestDie.Position + new Vector3(0.0f, 0.0f, -1.0f);
            bestLabel.Rotation = bestDie.Rotation;

            SoundManager.Instance.PlaySfx("Audio/Sfx/UI/ui_best");
            bestDie.RunAction(new ActionSequence(
                new ActionScaleTo(0.75f, 0.3f),
                new ActionScaleTo(1.3f, 0.3f),
                new ActionScaleTo(1f, 0.3f)
                ));

            bestLabel.RunAction(new ActionSequence(
                new ActionScaleTo(0.8f, 0.3f),
                new ActionScaleTo(1.2f, 0.3f),
                new ActionScaleTo(1f, 0.3f)
                ));

            princess.RunAction(new ActionRepeat(
                new ActionSequence(
                    new ActionPositionBy(new Vector3(0f, 20, 0f), 0.23f),
                    new ActionPositionBy(new Vector3(0f, -20, 0f), 0.13f),
                    new ActionDelay(0.1f)), 2));
        }
    }

    private void ShowMedal()
    {
        var caseMedal = (_maxLevel + 1) / 5;
        if (caseMedal > 0)
        {
            caseMedal = caseMedal > Help.MEDALS_COUNT ? Help.MEDALS_COUNT : caseMedal;
            Medals.Instance().AddMedal(caseMedal - 1);

            var medal = new GameObject("medal").AddComponent<KSprite>();
            medal.Load("Atlases/Medals Data/Medals", "medal_" + caseMedal.ToString());
            medal.transform.parent = transform;
            medal.Position = new Vector3(Help.ScreenSize.x - 100.0f - medal.Size.x / 2.0f, _levelLabel.Position.y + medal.Size.y / 2.0f, -1.0f);

            SoundManager.Instance.PlaySfx("Audio/Sfx/UI/ui_medal");
            medal.RunAction(new ActionSequence(
                new ActionScaleTo(0.8f, 0.27f),
                new ActionScaleTo(1.2f, 0.27f),
                new ActionScaleTo(1f, 0.27f)
                ));
        }
    }

    public override Color Color
    {
        get
        {
            return base.Color;
        }
        set
        {
            base.Color = value;
            _levelLabel.Color = value;
            _shareButton.Color = value;
            _tryAgainButton.Color = value;
            foreach (var tile in _tiles)
            {
                tile.Color = value;
            }
        }
    }
}
