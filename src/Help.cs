/*
 * Static helpers shared across the game: start values and the skin table, screen metrics cached
 * from the tk2dCamera, depth ordering for grid characters, ad and reward flows, localized text
 * lookup, and the revive and piggy bank offers. Most flows read and write player state through
 * GameData.Instance and show their UI through SceneController's dialog pool, often changing state
 * only inside a dialog's result handler. Screen values are computed once in the static
 * constructor, so they describe the camera found when Help is first used.
 */
using System;
using UnityEngine;
using ralnoBex.Ads;
using SmartLocalization;
using System.Collections.Generic;
using Alpha;
/// <summary>
/// This is a help class that provides common game helpers.
/// </summary>
public static class Help
{
    public const int UI_LAYER = Dialog.LAYER;
    private static tk2dCamera _camera;
    private static Vector3 _screenSize;
    private static Vector3 _screenCenter;
    private static Vector3 _targetScreenMax;
    private static Vector3 _targetScreenZero;
    private static Vector3 _targetScreenSize;
    private static Vector3 _targetScreenCenter;
    private static Vector3 _screenZeroPoint;
    private static Vector3 _targetScreenScale;
    public static readonly Vector2 TouchAreaMinSize;
    //STARTUP initial player items
    public static int START_LIFE_COUNT = 2;
    /// <summary>
    /// These START_ values are the defaults GameData getters use when nothing is stored, and the
    /// values Reset writes back.
    /// </summary>
    public static int START_SWORD_COUNT = 1;
    public static int START_COIN_COUNT = 0;
    public static int START_ADDONOBJECT_COUNT = 0;
    public static int START_LEVEL = 0;

    public static int PRINCESS_LEVEL = 49;
    public static int MEDALS_COUNT = 9;
    public static float FREEZE_TIME = 5f;

    /// <summary>
    /// GiveRandomBooster draws one of these seven types with equal chance. Through AddGift, Heart
    /// and Sword raise counters, while the rest join the session booster list.
    /// </summary>
    public static AbstractObject.ObjectType[] Boosters = {
        AbstractObject.ObjectType.Heart, 
        AbstractObject.ObjectType.Sword, 
        AbstractObject.ObjectType.Trap, 
        AbstractObject.ObjectType.Bomb, 
        AbstractObject.ObjectType.Rainbow, 
        AbstractObject.ObjectType.SafeZone,
        AbstractObject.ObjectType.FreezBomb
    };

    /// <summary>
    /// Looked up by Type in PlayerPrefabName; entries are listed by rising RequiredLevel, from 0 to
    /// 40.
    /// </summary>
    public static List<PlayerSkin> Skins = new List<PlayerSkin>
    {
        //  abilities                            | Name             |  prefub  | for level|texture name|tipe of skin
        new PlayerSkin(    AbstractObject.ObjectType.Heart, 2, AbstractObject.ObjectType.Sword, 1) {
            Name = "PiP", PrefabPath = "Prefabs/Skins/Player",
            RequiredLevel = 0, Type = PlayerSkin.SkinType.Default,
            IconName = "Pip"
        },
        new PlayerSkin(AbstractObject.ObjectType.Rainbow, 3, AbstractObject.ObjectType.Heart, 2, AbstractObject.ObjectType.Sword, 1)
        {
            Name = "Color mage", PrefabPath = "Prefabs/Skins/ColorMage",
            RequiredLevel = 7, Type = PlayerSkin.SkinType.ColorMage,
            IconName = "ColorMage"
        },
        new PlayerSkin(AbstractObject.ObjectType.Bomb, 4, AbstractObject.ObjectType.Heart, 2, AbstractObject.ObjectType.Sword, 1)
        {
            Name = "Pirate", PrefabPath = "Prefabs/Skins/Pirate",
            RequiredLevel = 10, Type = PlayerSkin.SkinType.Bomberman,
            IconName = "Pirate"
        },
        new PlayerSkin(AbstractObject.ObjectType.SafeZone, 5, AbstractObject.ObjectType.Heart, 2, AbstractObject.ObjectType.Sword, 2)
        {
            Name = "Monk", PrefabPath = "Prefabs/Skins/Monk",
            RequiredLevel = 15, Type = PlayerSkin.SkinType.Monk,
            IconName = "Monk"
        },
        new PlayerSkin(AbstractObject.ObjectType.Trap, 5, AbstractObject.ObjectType.Heart, 2, AbstractObject.ObjectType.Sword, 2)
        {
            Name = "Bounty hunter", PrefabPath = "Prefabs/Skins/BountyHunter",
            RequiredLevel = 20, Type = PlayerSkin.SkinType.BountyHunter,
            IconName = "BountyHunter"
        },
        new PlayerSkin(AbstractObject.ObjectType.Heart, 3, AbstractObject.ObjectType.Sword, 6)
        {
            Name = "Berserker", PrefabPath = "Prefabs/Skins/Berserker",
            RequiredLevel = 25, Type = PlayerSkin.SkinType.Barbarian,
            IconName = "Barbarian"
        },
        new PlayerSkin(AbstractObject.ObjectType.FreezBomb, 5, AbstractObject.ObjectType.Heart, 4, AbstractObject.ObjectType.Sword, 2)
        {
            Name = "Storm druid", PrefabPath = "Prefabs/Skins/StormMaster",
            RequiredLevel = 30, Type = PlayerSkin.SkinType.StormDruid,
            IconName = "StormMaster"
        },
        new PlayerSkin(AbstractObject.ObjectType.Heart, 7, AbstractObject.ObjectType.Sword, 4)
        {
            Name = "Dragon knight", PrefabPath = "Prefabs/Skins/DragonKnight",
            RequiredLevel = 40, Type = PlayerSkin.SkinType.GoldeKnight,
            IconName = "DragonKnight"
        }
    };

    /// <summary>
    /// Calculates the cached screen values.
    /// </summary>
    static Help()
    {
        // Runs once, on first use of Help and after the static field initializers; every value
        // reads Camera, so a tk2dCamera must be in the scene by then.
        _screenSize = new Vector3(Camera.nativeResolutionWidth, Camera.nativeResolutionHeight);
        _screenCenter = new Vector3(Camera.nativeResolutionWidth / 2, Camera.nativeResolutionHeight / 2);
        _targetScreenMax = new Vector3(Camera.ScreenExtents.xMax, Camera.ScreenExtents.yMax);
        _targetScreenZero = new Vector3(Camera.ScreenExtents.x, Camera.ScreenExtents.y);
        _targetScreenSize = TargetScreenMax - TargetScreenZero;
        // The native center is shifted horizontally by the left edge of the camera extents; y is
        // not shifted.
        _targetScreenCenter = ScreenCenter + new Vector3(TargetScreenZero.x, 0f, 0f);
        // Half the difference between target and native sizes. For example, a native width of 640
        // and a target width of 720 give x = 40.
        _screenZeroPoint = (TargetScreenSize - ScreenSize) * 0.5f;
        // Target size divided by native size on each axis; with the same 720 and 640 widths, x is
        // 1.125. z is fixed at 0.
        _targetScreenScale = new Vector3(TargetScreenSize.x / ScreenSize.x, TargetScreenSize.y / ScreenSize.y, 0f);
        TouchAreaMinSize = new Vector2(90f, 90f);
    }

    /// <summary>
    /// Gets an instance of the current camera that is used.
    /// </summary>
    public static tk2dCamera Camera
    {
        get
        {
            // A destroyed Unity object tests false, so a destroyed camera triggers a new scene
            // search; when none exists this returns null.
            if (!_camera)
            {
                _camera = UnityEngine.Object.FindObjectOfType<tk2dCamera>();
            }

            return _camera;
        }
    }

    /// <summary>
    /// Gets the screen size in units.
    /// The core is that in Unity screen size is measured in pixels, that is dependent to concrete device
    /// To make game scene position independent of device, we use screen size in units, that config is same for all devices
    /// </summary>
    public static Vector3 ScreenSize
    {
        get
        {
            return _screenSize;
        }
    }

    /// <summary>
    /// Gets the screen center.
    /// </summary>
    public static Vector3 ScreenCenter
    {
        get
        {
            return _screenCenter;
        }
    }

    /// <summary>
    /// Gets the target screen max.
    /// </summary>
    public static Vector3 TargetScreenMax
    {
        get
        {
            return _targetScreenMax;
        }
    }

    /// <summary>
    /// Gets the target screen min.
    /// </summary>
    public static Vector3 TargetScreenZero
    {
        get
        {
            return _targetScreenZero;
        }
    }

    /// <summary>
    /// Gets the target screen size.
    /// </summary>
    public static Vector3 TargetScreenSize
    {
        get
        {
            return _targetScreenSize;
        }
    }

    /// <summary>
    /// Gets the target screen center.
    /// </summary>
    public static Vector3 TargetScreenCenter
    {
        get
        {
            return _targetScreenCenter;
        }
    }

    /// <summary>
    /// Gets the screen zero point.
    /// This is a cached value, to reduce game loop frame calculates
    /// </summary>
    public static Vector3 ScreenZeroPoint
    {
        get
        {
            return _screenZeroPoint;
        }
    }

    /// <summary>
    /// Gets the target screen scale.
    /// </summary>
    public static Vector3 TargetScreenScale
    {
        get
        {
            return _targetScreenScale;
        }
    }

    /// <summary>
    /// Open ixlaria fb page
    /// </summary>
    public static void OpenIxlariaFbPage()
    {
        Application.OpenURL(uxAssembly.Instance.IxlariaFbUrl);
    }

   

    public static float GetCharacterPositionZ(int row, int col)
    {
        // Depth rises by 0.2 per row and falls by 0.2 per column. For example, row 3, column 1
        // gives -5 + 0.6 - 0.2 = -4.6.
        return -5.0f
               + row * 0.2f
               - col * 0.2f;

    }


    public static bool HasRewardedVideo
    {
        get
        {
            // True only while the mediator reports a rewarded ad as Active.
            return AdMediator.Instance.GetAdState(AdTypes.Rewarded) == AdStates.Active;
        }
    }

    /// <summary>
    /// Show rewarded video if it is available
    /// </summary>
    public static void ShowRewardedVideo(Action<bool> callback)
    {

        // When no video is ready, the callback gets false at once and no sound or touch state is
        // changed.
        if (!Help.HasRewardedVideo)
        {
            if (callback != null)
            {
                callback(false);
            }
            return;
        }

        // The current mute states are captured before both are forced on, so the ad handler
        // restores the player's own settings rather than simply unmuting.
        bool mute_bm = SoundManager.Instance.MuteMusic;
        bool mute_sfx = SoundManager.Instance.MuteSfx;

        SoundManager.Instance.MuteMusic = true;
        SoundManager.Instance.MuteSfx = true;

        // Touch stays off while the ad runs; the handler turns it back on before calling back.
        SceneController.Instance.TouchEnabled = false;

        AdMediator.Instance.ShowAd(AdTypes.Rewarded,
            (object sender, AdEventArgs args) =>
            {
                SceneController.Instance.TouchEnabled = true;

                SoundManager.Instance.MuteMusic = mute_bm;
                SoundManager.Instance.MuteSfx = mute_sfx;

                if (callback != null)
                {
                    // The callback receives the ad's success flag, so a reward should be granted
                    // only on true.
                    callback(args.IsSucceeded);
                }
            });
    }

    public static void ShowInterstitial()
    {
        // Interstitials are skipped once ads are disabled.
        if(!GameData.Instance.AdsDisabled)
            AdMediator.Instance.ShowAd(AdTypes.Interstitial, null);
    }

    public static void DisableAds()
    {
        // A second call does nothing, since the flag is already stored.
        if (GameData.Instance.AdsDisabled)
            return;

        GameData.Instance.AdsDisabled = true;
        // The stored flag blocks future interstitials in ShowInterstitial, and this clears the
        // mediator's interstitial entries cycle; rewarded ads are not touched here.
        AdMediator.Instance.GetEntriesCycle(AdTypes.Interstitial).Clear();
    }

    /// <summary>
    /// Give random booster with DialogGotBooster
    /// </summary>
    public static void GiveRandomBooster(int count = 1)
    {
    
        // get random booster
        AbstractObject.ObjectType randomBooster = Boosters[UnityEngine.Random.Range(0, Boosters.Length)];

        //show DialogGotBooster
        DialogHandler dialogResult = (DialogResult result) =>
        {
            // The gift is added for any dialog result; the handler does not check which one.
            GameData.Instance.AddGift(randomBooster, count);
        };

        // The dialog is built with the same type and count that the handler adds.
        SceneController.Instance.DialogsPool.ShowDialog(GotBoosterDialog.CreateDialog(randomBooster, dialogResult, count, ColorHelper.GetRandomTileColor()));

    }

    /// <summary>
    /// Get localizated text
    /// </summary>
    /// <param name="key">The key of localized text</param>
    public static string GetText(string key)
    {
        string text = LanguageManager.Instance.GetTextValue(key);
        // A missing or empty translation falls back to the key itself, so untranslated keys show
        // as raw text instead of a blank.
        if (text == null || text == string.Empty)
        {
            text = key;
        }
        return text;
    }

    /// <summary>
    /// is it sale day?
    /// </summary>
    /// <returns>true if sale today</returns>
    public static bool IsPiggyOnSale()
    {
        int sessions = GameData.Instance.Sessions;
        // True on every tenth session: 10 and 20 return true, 0 and 15 return false.
        if (sessions % 10 == 0 && sessions != 0)
            return true;
        else
            return false;
    }

    /// <summary>
    /// Give a present an pigPIGGY BANK - and show message
    /// </summary>
    public static void GivePiggy()
    {
        // The piggy flag is stored in _playersData, and ads are turned off as part of the same
        // gift.
        GameData.Instance.HasPiggy = true;
        DisableAds();

        SceneController.Instance.DialogsPool.ShowDialog(GotItPopup.CreateDialog(
            GetText("Booster.Pig.Title"), 
            GetText("Booster.Pig.Description"), "pig", null, 
                        Palette.Violet
                    ));

        // This second dialog grants 100 coins through the Coins setter for any result, which also
        // raises the coins event.
        SceneController.Instance.DialogsPool.ShowDialog(GotBoosterDialog.CreateDialog(AbstractObject.ObjectType.Coin, 
                (result) => {
                        GameData.Instance.Coins += 100;
                    },
                    100,
                    Palette.Violet));
    }

    /// <summary>
    /// Show dialog to revive player if he died
    /// </summary>
    public static void LifeOffer()
    {
        // The game stays paused while the offer is open; only the branch where the player dies
        // unpauses it here.
        GamePlay.Instance.OnPause = true;

        // Price in coins for the coin button; the same value drives the button label, the disabled
        // state and the deduction.
        int price = 30;

        DialogHandler dialogResult = (DialogResult result) =>
        {
            // && binds tighter than ||, so this reads: video cancelled, or coin button pressed
            // without enough coins. Both lead to death.
            if (result == DialogResult.Cancel ||    // Video cancel
                result == DialogResult.Negative && GameData.Instance.Coins < price) // Cant buy life for coin
            {
                // Cancel, positive
                GamePlay.Instance.OnPause = false;
                GamePlay.Instance.Player.Die();
            }
            else
            {
                // Coin buy
                if (result == DialogResult.Negative)
                {
                    // Only the coin path pays; the video path revives for free.
                    GameData.Instance.Coins -= price;
                }
                // Add life
                GameData.Instance.Lifes = 1;                
                // Lifes was set to exactly 1 just above, not increased by one; the panel is
                // refreshed to show it.
                GamePlay.Instance.BoosterUpperPanel.UpdatePanel();

                Player player = GamePlay.Instance.Player;
                // When the player's cell holds a PitfallTile, the fall animation is played.
                if (GamePlay.Instance.Level.Tiles[player.Row, player.Column] is PitfallTile)
                {
                    player.FallAnimation();
                }
                // Save Level
                GameData.Instance.ReviveUsedLevel = GameData.Instance.CurrentLevel;
            }
        };

        // The first button is a video offer, and the second is filled in below as the coin
        // purchase.
        PurchaseDialog offerDialog =
            PurchaseDialog.CreateDialog(
                "revive your hero",
                "get extra life",
                "LIFE",
                dialogResult, true,
                VideoOfferButton.Create(Vector2.zero, InAppOfferFlags.Autoload).Button,
                button2: null,
                backColour: new Color(0.05f, 0.65f, 0.458f));

        // Turns the second button into a coin button showing the price.
        offerDialog.ButtonTwo.Load("", DialogButton.Type.Coins, "button_blue", price);

        // For example, with 25 coins and a price of 30 the button is disabled and faded to 30%
        // alpha; the handler also treats a coin press with too few coins as a refusal.
        if (price > GameData.Instance.Coins)
        {
            offerDialog.ButtonTwo.State = KButton.States.Disabled;
            offerDialog.ButtonTwo.Color = new Color(1.0f, 1.0f, 1.0f, 0.3f);
        }

        SceneController.Instance.DialogsPool.ShowDialog(offerDialog);
    }

    /// <summary>
    /// Searcher for prefub name (use current skin and is it addon)
    /// </summary>
    /// <returns>Player prefab name</returns>
    public static string PlayerPrefabName()
    {
        Addon addon = SceneController.Instance.ActiveAddon;
        PlayerSkin.SkinType type = (PlayerSkin.SkinType)GameData.Instance.CurrentSkin;
        // CurrentSkin must match the Type of some entry in Skins; with no match Find returns null
        // and reading PrefabPath throws.
        PlayerSkin skin = Skins.Find(x => x.Type == type);
        string prefabPath = skin.PrefabPath;

        // An active addon replaces the prefab only for the default skin; any other skin keeps its
        // own path.
        if (type == PlayerSkin.SkinType.Default &&
           addon != null)
        {
            prefabPath = addon.PlayerPrefabPath();
        }

        return prefabPath;

    }
}
