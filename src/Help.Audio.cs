/*
 * Holds the paths of every music track and sound effect as named members. Callers such as the
 * purchase code pass a name like Audio.PurchaseSfx to SoundManager.PlaySfx instead of writing the
 * path by hand. Most entries are compile-time constants. The two jump entries are properties that
 * build a new path each time they are read.
 */
using System;
using ralnoBex.Ads;
using Alpha;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using ralnoBex;
using SmartLocalization;
using Random = UnityEngine.Random;

// Audio
public static class Audio
{
    /// <summary>
    /// Music tracks sit under Audio/Music, effects under Audio/Sfx, and interface sounds under
    /// Audio/Sfx/UI.
    /// </summary>
    public const string MenuTheme = "Audio/Music/CrossyMaze_IrishMenu";
    public const string GameplayTheme = "Audio/Music/50colors_gameplay_theme";
    public const string GameplayIrishTheme = "Audio/Music/CrossyMaze_IrishGameplay";

    public const string LostLifeSfx = "Audio/Sfx/life_lost";
    public const string PlayerHurtSfx = "Audio/Sfx/hero_hurt_v2";
    public const string PlayerFallSfx = "Audio/Sfx/hero_revive";
    public const string PlayerDeathSfx = "Audio/Sfx/Animation-Hero-2";
    public const string SwordAttackSfx = "Audio/Sfx/sword_attack";
    public const string PrincessSfx = "Audio/Sfx/princess";

    public const string BotDeathSfx = "Audio/Sfx/bot_death";
    public const string DiagonalBotDeathSfx = "Audio/Sfx/Animation_Diagonal";
    public const string SlugBotDeathSfx = "Audio/Sfx/Animation-Slug-2";

    public const string TeleportInSfx = "Audio/Sfx/teleport_out";
    public const string TeleportOutSfx = "Audio/Sfx/teleport_in";

    public const string RoundWinSfx = "Audio/Sfx/round_win"; 
    public const string RoundFailSfx = "Audio/Sfx/round_fail"; 

    public const string CannonFireSfx = "Audio/Sfx/cannon_fire";
    public const string CannonballJumpSfx = "Audio/Sfx/cannon_ball_bounce";
    public const string CannonballExplodeSfx = "Audio/Sfx/cannon_ball_explode";

    public const string BombSetupSfx = "Audio/Sfx/bomb_setup";
    public const string BombTimerSfx = "Audio/Sfx/bomb_timer";
    public const string BombExplodeSfx = "Audio/Sfx/bomb_explode";

    public const string SpikesShowSfx = "Audio/Sfx/spikes_show";
    public const string SpikesHideSfx = "Audio/Sfx/spikes_hide";

    public const string CrackFallSfx = "Audio/Sfx/crack_fall";

    public const string TrapSetSfx = "Audio/Sfx/trap_set";
    public const string TrapTriggeredSfx = "Audio/Sfx/trap_trigger";

    public const string PortalOpenSfx = "Audio/Sfx/portal_reborn";
    public const string PortalResurrectSfx = "Audio/Sfx/portal_open";

    public const string CubeDestroySfx = "Audio/Sfx/cube_destroy_v2";

    public const string HeartPicked = "Audio/Sfx/heart_take";
    public const string CoinPicked = "Audio/Sfx/coin_get";

    public const string BoosterBoughtSfx = "Audio/Sfx/bonus_buy";
    public const string BoosterPickUpSfx = "Audio/Sfx/booster_pickup";

    public const string FreezBoosterSfx = "Audio/Sfx/bonus_cold";
    public const string RainbowBoosterSfx = "Audio/Sfx/rainbow";

    /// <summary>
    /// Random.Range with integer arguments excludes the upper bound, so each read appends 1 to 4
    /// and gives one of jump1 through jump4. Two reads in a row may return different clips.
    /// </summary>
    public static string PlayerJumpSfx => "Audio/Sfx/jump" + Random.Range(1, 5);
    /// <summary>
    /// Same scheme as the player jump: enemy_jump1 through enemy_jump4, picked anew on every
    /// access.
    /// </summary>
    public static string EnemyJump => "Audio/Sfx/enemy_jump" + Random.Range(1, 5);

    public const string DialogSfx = "Audio/Sfx/window_app";
    /// <summary>
    /// Shares its clip path with BoosterBoughtSfx, but the two are separate constants, so editing
    /// one leaves the other unchanged.
    /// </summary>
    public const string ItemPurchasedSfx = "Audio/Sfx/bonus_buy";
    public const string ButtonClickedSfx = "Audio/Sfx/UI/ui_click";

    public const string ResultCounterSfx = "Audio/Sfx/UI/ui_counter_loop";
    public const string MedalGotSfx = "Audio/Sfx/UI/ui_medal";
    public const string BestDieSfx = "Audio/Sfx/UI/ui_best";

    public const string PurchaseSfx = "Audio/Sfx/UI/ui_purchase";
}
