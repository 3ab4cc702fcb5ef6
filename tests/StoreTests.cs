/*
 * Plays the store level, the revive offer, the hero's death and the princess level by swiping the
 * hero across the first level's fixed layout. Each test then checks Level tiles and objects, the
 * screen dump, sounds, the log and GameData. Helpers set CurrentLevel just before the moves, so a
 * level's number and rules apply to that same layout. Shows builds regexes for screen lines whose
 * position may vary. Theories check AssemblyLoadContextIsDefault and, when it is true, rerun
 * themselves through GameRun.InFreshGame. Facts return early when GameRun.Elsewhere is true.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The store level, the revive offer, death and the princess level. A run starts on the
    /// first level's fixed layout (Sessions 1 skips the tutorial): pits at (3,0) and (2,2), door
    /// spot (4,2) once every tile is painted.
    /// </summary>
    public class StoreTests
    {
        /// <summary>
        /// Each swipe covers 200 pixels along one axis. Free, Coins and Close are the tap points of
        /// the offer window's video button, coin button and close button.
        /// </summary>
        const string Up = "swipe 320 300 320 500", Down = "swipe 320 500 320 300",
            Left = "swipe 420 300 220 300", Right = "swipe 220 300 420 300";
        const string Free = "tap 320 594", Coins = "tap 320 474", Close = "tap 531 952";

        static void StartRun(int seed = 1)
        {
            GameRun.Boot(null, seed);
            GameRun.Run("wait 3");
            // Sessions is set after boot but before the start tap, so the run that starts reads
            // it.
            GameData.Instance.Sessions = 1;
            GameRun.Run("tap 320 500", "wait 2");
        }

        static void Moves(params string[] moves)
        {
            // The 0.4 s wait lets each move finish before the next swipe.
            foreach (var m in moves)
                GameRun.Run(m, "wait 0.4");
        }

        // Paints the first layout as level `level`, steps onto the door and goes up.
        static void ClearLevelAs(int level)
        {
            // The layout does not change, but clearing it counts as level `level`. Clearing 3
            // opens a store, leaving it reaches 4, and clearing 48 opens the princess level as 49.
            GameData.Instance.CurrentLevel = level;
            Moves(Up, Up, Right, Up, Right, Up, Left, Right, Up);
            GameRun.Run("wait 1");
        }

        // Falls into the pit at (3,0) with one life left.
        static void FallWithLastLife(int level)
        {
            // The level number decides whether the revive offer appears (level 3 and above) and
            // what ReviveUsedLevel records.
            GameData.Instance.CurrentLevel = level;
            GameData.Instance.Lifes = 1;
            Moves(Up, Up, Up);
        }

        static bool AssemblyLoadContextIsDefault()
        {
            // True when GameRun's assembly was loaded into the default context. The theories then
            // hand themselves to InFreshGame and return, and they run their body only outside that
            // context.
            return System.Runtime.Loader.AssemblyLoadContext.GetLoadContext(typeof(GameRun).Assembly)
                == System.Runtime.Loader.AssemblyLoadContext.Default;
        }

        // A screen line of the object at `path` (any position) drawing `what`.
        static string Shows(string path, string what)
        {
            // Matches the escaped path, a space, any parenthesised position, a space and the
            // escaped text. For example, Shows("LevelLabel/Label", "text \"S\"") matches
            // "LevelLabel/Label (10,20,0) text \"S\"".
            return System.Text.RegularExpressions.Regex.Escape(path) + @" \([^)]*\) " + System.Text.RegularExpressions.Regex.Escape(what);
        }

        static Level Level { get { return GamePlay.Instance.Level; } }
        static Player Hero { get { return GamePlay.Instance.Player; } }

        static bool Dead()
        {
            // Waiting three seconds is part of the check, so each call also advances the game.
            GameRun.Run("wait 3");
            return Object.FindObjectOfType<ResultController>() != null && Object.FindObjectOfType<GamePlay>() == null;
        }

        [Fact]
        public void ClearingAnOddLevelOpensTheStoreWhereAVideoPaysForABoosterAndTheDoorLeadsOn()
        {
            if (GameRun.Elsewhere(this)) return;
            // Seed 2 with the layout cleared as level 3 gives a 3×5 store with its door at (2,2),
            // labelled S, and two distinct boosters priced at 10 coins.
            StartRun(2);
            ClearLevelAs(3);
            var store = GameRun.Screen();
            Assert.True(Level.isStore);
            Assert.Equal(3, Level.RowCount);
            Assert.Equal(5, Level.ColCount);
            Assert.IsType<DoorTile>(Level.Tiles[2, 2]);
            Assert.Matches(Shows("LevelLabel/Label", "text \"S\""), store);
            Assert.Contains("text \"f\"", store);
            Assert.Contains("text \"20\"", store);
            Assert.Contains("sprite portal_0", store);
            Assert.Contains("text \"MORE GOLD\"", store);
            Assert.Equal(2, store.Split('\n').Where(l => l.Contains("booster/Label/Label") && l.Contains("text \"10\"")).Distinct().Count());

            Moves(Left, Left);
            Assert.Equal(1, Hero.Column);
            Assert.Contains("BOMB/Title", GameRun.Screen());
            // The video pays for the bomb: the ad is logged, the object leaves the tile, and the
            // bomb fills booster bar slot 0. The 5 coins come from clearing level 3.
            GameRun.Run("wait 1.5", Free, "wait 1");
            Assert.Contains("Ads: showed Rewarded", GameRun.Log);
            Assert.Equal(5, GameData.Instance.Coins);
            Assert.Empty(Level.GetObjectList(1, 0));
            Assert.Matches(Shows("BoosterBar/0", "sprite bomb"), GameRun.Screen());

            GameRun.Run("tap 320 568", "wait 1");
            // Leaving the store through its door raises CurrentLevel from 3 to 4, shown as 5.
            Moves(Right, Up, Up);
            GameRun.Run("wait 1");
            Assert.False(Level.isStore);
            Assert.Equal(4, GameData.Instance.CurrentLevel);
            Assert.Matches(Shows("LevelLabel/Label", "text \"5\""), GameRun.Screen());
        }

        // Booster for 10 coins, out of reach below 10, the like heart, the portal, MORE GOLD,
        // the inert booster bar.
        [Fact]
        public void StoreItemsAreSoldForCoinsALikeOrAPortalCheckpoint()
        {
            if (GameRun.Elsewhere(this)) return;
            StartRun(2);
            GameData.Instance.Coins = 20;
            ClearLevelAs(3);
            // Clearing adds 5 coins, so 20 becomes 25.
            Assert.Equal(25, GameData.Instance.Coins);

            Moves(Down, Left, Left);
            Assert.Contains("RAINBOW/Title", GameRun.Screen());
            // The rainbow costs 10 coins, so 25 becomes 15, and its tile is emptied.
            GameRun.Run("wait 1", Coins, "wait 1", "tap 320 568", "wait 1");
            Assert.Equal(15, GameData.Instance.Coins);
            Assert.Empty(Level.GetObjectList(0, 0));

            // At 9 coins the coin button is drawn faded. Tapping it buys nothing and leaves the
            // offer open until Close is tapped.
            GameData.Instance.Coins = 9;
            Moves(Up, Left);
            Assert.Contains("button_blueInactive (1,1,1,0.3)", GameRun.Screen());
            GameRun.Run("wait 1", Coins, "wait 1");
            Assert.Contains("BOMB/Title", GameRun.Screen());
            GameRun.Run(Close, "wait 1");
            Assert.DoesNotContain("BOMB/Title", GameRun.Screen());
            Assert.Equal(9, GameData.Instance.Coins);
            Assert.Single(Level.GetObjectList(1, 0));

            Moves(Up, Left);
            // The heart is paid with a like: the Facebook URL is opened, IsLiked is set and lives
            // rise from 2 to 3.
            Assert.Contains("OpenURL " + uxAssembly.Instance.IxlariaFbUrl, GameRun.Log);
            Assert.True(GameData.Instance.IsLiked);
            Assert.Equal(3, GameData.Instance.Lifes);
            Assert.Empty(Level.GetObjectList(2, 0));
            GameRun.Run("wait 1", "tap 320 568", "wait 1");

            // The window opened at 320 850 shows the pig art. Tapping a booster in the bar inside
            // the store neither plays the rainbow sound nor uses up its one charge.
            GameRun.Run("tap 320 850", "wait 1");
            Assert.Matches(Shows(Help.GetText("Booster.Pig.Title") + "/Art", "sprite pig"), GameRun.Screen());
            GameRun.Run("tap 531 898", "wait 1");
            var unit = Object.FindObjectOfType<BoosterUnit>();
            GameRun.Run("tap " + unit.transform.position.x + " " + unit.transform.position.y, "wait 0.5");
            Assert.DoesNotContain("Audio/Sfx/rainbow", Host.Sounds);
            Assert.Equal(1, unit.Counter());

            GameData.Instance.Coins = 20;
            GameData.Instance.Swords = 3;
            Moves(Down, Down, Right, Right, Right, Right);
            Assert.Equal(3, Hero.Column);
            // The portal takes all 20 coins. The checkpoint is saved after the payment, so it
            // records 0 coins along with level 3, 3 lives, 3 swords and the rainbow as booster 0.
            GameRun.Run("wait 1", Coins, "wait 4");
            Assert.Equal(0, GameData.Instance.Coins);
            Assert.Contains("sprite portal_6", GameRun.Screen());
            Assert.Contains("Audio/Sfx/portal_reborn", Host.Sounds);
            var checkpoint = GameData.Instance.PortalData();
            Assert.Equal(3, checkpoint.GetInt32("Level", -1));
            Assert.Equal(3, checkpoint.GetInt32("Lifes", -1));
            Assert.Equal(3, checkpoint.GetInt32("Swords", -1));
            Assert.Equal(0, checkpoint.GetInt32("Coins", -1));
            Assert.Equal((int)AbstractObject.ObjectType.Rainbow, checkpoint.GetInt32("Boosters.0.Type", -1));
        }

        [Fact]
        public void LosingTheLastLifeFromLevelThreeOffersARevivePaidByVideo()
        {
            if (GameRun.Elsewhere(this)) return;
            StartRun();
            // At level 3 the last life lost brings up the revive offer, which pauses the game with
            // lives at 0.
            FallWithLastLife(3);
            GameRun.Run("wait 1.5");
            Assert.Contains("text \"revive your hero\"", GameRun.Screen());
            Assert.Equal(0, GameData.Instance.Lifes);
            Assert.True(GamePlay.Instance.OnPause);
            // The video revive restores one life, records level 3 as used, moves the hero off the
            // pit and re-enables control.
            GameRun.Run(Free, "wait 1.5");
            Assert.Equal(1, GameData.Instance.Lifes);
            Assert.Equal(3, GameData.Instance.ReviveUsedLevel);
            Assert.IsNotType<PitfallTile>(Level.Tiles[Hero.Row, Hero.Column]);
            Assert.True(GamePlay.Instance.Control.isEnabled);
            Assert.False(Dead());
        }

        // 30 coins pay; too few coins leave only the video; closing ends in death.
        [Theory]
        [InlineData(30, true)]
        [InlineData(29, false)]
        public void ReviveForThirtyCoinsOrDeathOnClose(int coins, bool paid)
        {
            if (AssemblyLoadContextIsDefault()) { GameRun.InFreshGame(this, nameof(ReviveForThirtyCoinsOrDeathOnClose), coins, paid); return; }
            StartRun();
            GameData.Instance.Coins = coins - 1; // a coin lies on the way
            FallWithLastLife(3);
            // 30 coins become 29 before the coin on the way brings them back to 30. That pays the
            // revive and leaves 0. 29 coins end at 29, one short, so the offer stays open until
            // Close leads to death.
            GameRun.Run("wait 1.5", Coins, "wait 1.5");
            Assert.Equal(paid ? 1 : 0, GameData.Instance.Lifes);
            Assert.Equal(paid ? 0 : coins, GameData.Instance.Coins);
            if (!paid)
            {
                Assert.Contains("text \"revive your hero\"", GameRun.Screen());
                GameRun.Run(Close);
            }
            Assert.Equal(!paid, Dead());
        }

        // The offer needs level 3 or above and no revive on this level or the one before.
        [Theory]
        [InlineData(2, 0, false)]
        [InlineData(5, 5, false)]
        [InlineData(5, 4, false)]
        [InlineData(5, 3, true)]
        public void ReviveIsOfferedOnlyFromLevelThreeAndNotTwiceInARow(int level, int usedLevel, bool offered)
        {
            if (AssemblyLoadContextIsDefault()) { GameRun.InFreshGame(this, nameof(ReviveIsOfferedOnlyFromLevelThreeAndNotTwiceInARow), level, usedLevel, offered); return; }
            StartRun();
            GameData.Instance.ReviveUsedLevel = usedLevel;
            // Level 2 is too low, and a revive used on level 5 or 4 blocks level 5. Only a revive
            // used on level 3 allows it again. While the offer is open, the run does not end.
            FallWithLastLife(level);
            GameRun.Run("wait 1.5");
            Assert.Equal(offered, GameRun.Screen().Contains("text \"revive your hero\""));
            Assert.Equal(!offered, Dead());
        }

        // Death, and the death's input gate: swipes during the death do not move the hero. On level
        // 2 (seed 1) the bot reaches the idle hero, who has no sword and one life left.
        [Fact]
        public void DeathWithAPortalCheckpointRisesAgainInAStoreWithTheSavedCounters()
        {
            if (GameRun.Elsewhere(this)) return;
            // Boot is used instead of StartRun so that level 2 can be set before the start tap.
            GameRun.Boot();
            GameRun.Run("wait 3");
            GameData.Instance.Sessions = 1;
            GameData.Instance.CurrentLevel = 2;
            GameRun.Run("tap 320 500", "wait 2");
            GameData.Instance.Lifes = 3;
            GameData.Instance.Swords = 2;
            GameData.Instance.Coins = 7;
            GamePlay.Instance.BoosterLoverBar.AddBooster(AbstractObject.ObjectType.Bomb);
            // The checkpoint takes the counters at this moment: 3 lives, 2 swords, 7 coins, the
            // bomb and level 2. The values set afterwards must be discarded on revival.
            GameData.Instance.PortalActivated();
            GameData.Instance.Lifes = 1;
            GameData.Instance.Swords = 0;
            GameData.Instance.Coins = 12;
            GameData.Instance.CurrentLevel = 1;
            GamePlay.Instance.BoosterLoverBar.AddBooster(AbstractObject.ObjectType.Trap);

            GameRun.Run(Left);
            // Waits in small steps until the bot has taken the last life. Sounds are counted from
            // this point so that the swipes made during the death can be checked for jumps.
            while (GameData.Instance.Lifes > 0)
                GameRun.Run("wait 0.05");
            int sounds = Host.Sounds.Count;
            foreach (var m in new[] { Up, Right, Down, Left, Up, Right })
                GameRun.Run(m);
            Assert.DoesNotContain(Host.Sounds.Skip(sounds), s => s.Contains("/jump"));
            GameRun.Run("wait 2");
            // Revival comes from the portal into a store: the hero stands at (0,3) with the saved
            // counters and only the bomb. The checkpoint is used up, the hero is fully opaque and
            // control works again.
            Assert.True(Level.isStore);
            Assert.Contains("Audio/Sfx/portal_open", Host.Sounds);
            Assert.Contains("sprite portal_used", GameRun.Screen());
            Assert.Equal(new[] { 0, 3 }, new[] { Hero.Row, Hero.Column });
            Assert.Equal(new[] { 3, 2, 7, 2 }, new[] { GameData.Instance.Lifes, GameData.Instance.Swords, GameData.Instance.Coins, GameData.Instance.CurrentLevel });
            Assert.Equal(AbstractObject.ObjectType.Bomb, Assert.Single(Object.FindObjectsOfType<BoosterUnit>()).Type);
            Assert.Null(GameData.Instance.PortalData());
            Assert.Equal(1f, Hero.Color.a);
            Assert.True(GamePlay.Instance.Control.isEnabled);
            Moves(Left);
            Assert.Equal(2, Hero.Column);
        }

        [Fact]
        public void DeathWithoutCheckpointFadesPlaysTheFailSoundAndSlidesToResult()
        {
            if (GameRun.Elsewhere(this)) return;
            StartRun();
            // Level 0 is below the revive threshold, so death follows straight away: control is
            // off by 0.8 s with the fail sound, and 0.4 s later a coin sprite has faded to alpha
            // 0.
            FallWithLastLife(0);
            GameRun.Run("wait 0.8");
            Assert.False(GamePlay.Instance.Control.isEnabled);
            Assert.Contains("Audio/Sfx/round_fail", Host.Sounds);
            GameRun.Run("wait 0.4");
            Assert.Contains("sprite coin_2 (1,1,1,0)", GameRun.Screen());
            Assert.True(Dead());
        }

        [Fact]
        public void PrincessLevelMeetsTheHeroWithHeartsThenItsDoorLeadsToAStoreAndLevelFifty()
        {
            if (GameRun.Elsewhere(this)) return;
            StartRun();
            // Clearing 48 leads to the princess level as 49, shown as 50, with control off while
            // the meeting plays.
            ClearLevelAs(48);
            Assert.IsType<PrincessLevel>(Level);
            Assert.Equal(49, GameData.Instance.CurrentLevel);
            Assert.Matches(Shows("LevelLabel/Label", "text \"50\""), GameRun.Screen());
            Assert.False(GamePlay.Instance.Control.isEnabled);
            GameRun.Run(Right, "wait 1.5");
            Assert.Contains("sprite LIFE", GameRun.Screen());
            GameRun.Run("wait 3");
            Assert.Contains("Audio/Sfx/princess", Host.Sounds);
            // After the meeting the hero is at (2,3), six heart boosters are laid out, and the
            // door is at (5,3).
            Assert.Equal(new[] { 2, 3 }, new[] { Hero.Row, Hero.Column });
            Assert.Equal(6, GameRun.Screen().Split('\n').Count(l => l.Contains("booster/Object") && l.Contains("sprite heart")));
            Assert.IsType<DoorTile>(Level.Tiles[5, 3]);
            Assert.True(GamePlay.Instance.Control.isEnabled);

            Moves(Right, Up, Up, Up);
            Assert.Equal(3, GameData.Instance.Lifes);
            GameRun.Run("wait 1", "tap 320 568", "wait 1");
            // Both flags are set before the door is reached, so the next store is built from them:
            // the heart at (2,0) is sold for coins, and MORE GOLD is left out.
            GameData.Instance.IsLiked = true;
            GameData.Instance.HasPiggy = true;
            Moves(Left, Up);
            GameRun.Run("wait 1");
            Assert.True(Level.isStore);
            // The store keeps CurrentLevel at 49. Only leaving it moves on to 50, shown as 51.
            Assert.Equal(49, GameData.Instance.CurrentLevel);
            // Once liked, the heart at (2,0) costs coins; a piggy bank owner gets no MORE GOLD.
            Assert.IsType<BoosterForCoin>(Assert.Single(Level.GetObjectList(2, 0)));
            Assert.DoesNotContain("MORE GOLD", GameRun.Screen());
            Moves(Up, Up);
            GameRun.Run("wait 1");
            Assert.False(Level.isStore);
            Assert.Equal(50, GameData.Instance.CurrentLevel);
            Assert.Matches(Shows("LevelLabel/Label", "text \"51\""), GameRun.Screen());
        }
    }
}
