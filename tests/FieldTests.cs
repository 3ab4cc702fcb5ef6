/*
 * Drives the whole game through scripted taps to check what tiles, pickups, hazards and bots do on
 * a level built for each test. Field turns a map string and an object list into a saved-level
 * DataTree, and Linked adds a teleport pair to it. Play boots the game, saves that level with the
 * hero's cell, runs an optional setup and taps into Gameplay. Step and TapBar then press the
 * controls, and the assertions read game state, the sounds played and the text dump of the screen.
 * Most tests begin with GameRun.Elsewhere so they run in a fresh copy of the game's assemblies,
 * while the teleport test splits into two fresh runs that share one data path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using OT = AbstractObject.ObjectType;

namespace Tests
{
    /// <summary>What lies on the field. Each test resumes a game on a level it lays out.</summary>
    public class FieldTests
    {
        // A saved level in the game's own keys. map: rows from row 0 (bottom) up, split
        // by '/'; b Base, t Target, _ Empty, d Door, p Pitfall, ^ < v > cannons.
        static DataTree Field(string map, params (int r, int c, OT t)[] objects)
        {
            // Row 0 is the first segment, so the bottom row is written first. ColCount is taken
            // from that row alone, so every row is expected to be as wide; "bbbbb/_bbbb/b_bbb"
            // gives 3 rows of 5.
            var rows = map.Split('/');
            var level = new DataTree();
            level.SetInt32("RowCount", rows.Length, true);
            level.SetInt32("ColCount", rows[0].Length, true);
            level.SetString("TargetColor", "0 1 0 1", true);
            level.SetString("BaseColor", "1 0 0 1", true);
            for (int i = 0; i < rows.Length; i++)
                for (int j = 0; j < rows[i].Length; j++)
                    level.SetInt32($"Cells.{i}.{j}.Tile", "_?dbtp^<v>".IndexOf(rows[i][j]), true);
            // Counts the objects already written to each cell, so objects sharing a cell get
            // consecutive slots: three on (0,1) land at Object.0, Object.1 and Object.2.
            var counts = new Dictionary<(int, int), int>();
            foreach (var o in objects)
            {
                // TryGetValue leaves k at 0 for a cell not seen yet.
                counts.TryGetValue((o.r, o.c), out var k);
                level.SetInt32($"Cells.{o.r}.{o.c}.Object.{k}", (int)o.t, true);
                counts[(o.r, o.c)] = k + 1;
            }
            return level;
        }

        // Pairs the teleports at (0, a) and (0, b) as the generator's Teleports keys do.
        static DataTree Linked(DataTree level, int a, int b)
        {
            // Entry 0 sits at column a and targets entry 1, and entry 1 sits at column b and
            // targets entry 0, so each teleport leads to the other; both are on row 0.
            foreach (var (n, col, target) in new[] { (0, a, 1), (1, b, 0) })
            {
                level.SetInt32($"Teleports.{n}.Row", 0, true);
                level.SetInt32($"Teleports.{n}.Col", col, true);
                level.SetInt32($"Teleports.{n}.Target", target, true);
            }
            return level;
        }

        // Boots, leaves a resumed game on the level with the hero at (row, col), taps into Gameplay.
        static void Play(DataTree level, int row, int col, Action<GameData> setup = null, string dataPath = null)
        {
            // With a null dataPath, Boot makes a new data directory; passing a path lets a later
            // fresh run reload what this run saved.
            GameRun.Boot(dataPath);
            GameRun.Run("wait 3");
            var data = GameData.Instance;
            // These writes come after the boot has loaded the save and before the tap, so Gameplay
            // starts from this level and hero cell.
            data.Sessions = 1;
            data.SaveLevel(level);
            data.PlayerRow = row;
            data.PlayerCol = col;
            // Setup runs last, so it can override lives and add gifts or met boosters before play
            // starts.
            setup?.Invoke(data);
            GameRun.Run("tap 320 500", "wait 2");
        }

        // The arrows of the control; a lone icon of the booster bar sits at the bottom centre.
        static void Step(string dir, float wait = 0.5f)
        {
            // Each arrow has a fixed x on the row y = 137; an unknown direction throws
            // KeyNotFoundException from the dictionary lookup.
            var x = new Dictionary<string, int> { ["left"] = 200, ["up"] = 280, ["down"] = 360, ["right"] = 440 }[dir];
            // Invariant formatting keeps the command as "wait 0.5" even under a culture that
            // writes a decimal comma.
            GameRun.Run($"tap {x} 137", FormattableString.Invariant($"wait {wait}"));
        }

        static void TapBar() => GameRun.Run("tap 330 10");   // off the icon's centre (320,0)

        static Level Lv => GamePlay.Instance.Level;
        static Player Hero => GamePlay.Instance.Player;
        static GameData Data => GameData.Instance;
        static List<AbstractObject> At(int r, int c, OT t) => Lv.GetObjByType(r, c, t);
        static (int, int) Cell(AbstractObject o) => (o.Row, o.Column);
        static bool Shows(string what, string also = "") => GameRun.Screen().Split('\n').Any(l => l.Contains(what) && l.Contains(also));
        /// <summary>
        /// Zero when the bar is empty, otherwise the counter of its first entry, which the cast
        /// requires to be a BoosterUnit.
        /// </summary>
        static int BarCount() => GamePlay.Instance.BoosterLoverBar.Count == 0 ? 0 : ((BoosterUnit)GamePlay.Instance.BoosterLoverBar[0]).Counter();
        static AbstractTile.TileType Tile(int r, int c) => Lv.Tiles[r, c].Type;

        // Runs frames until the condition holds or the seconds pass; true if it held.
        static bool Until(Func<bool> condition, float seconds)
        {
            // Treats 60 frames as a second: seconds = 2 allows 120 frames, with the condition
            // checked before each frame and once more after the last, so a condition that already
            // holds costs no frame.
            for (int i = 0; i < seconds * 60; i++, Host.Frame())
                if (condition()) return true;
            return condition();
        }

        [Fact]
        public void CoinsAddOneOrFiveWithThePiggyBankAndTheCounterFollows()
        {
            // In the default load context this reruns the test in a fresh copy and returns; inside
            // the copy it falls through to the body.
            if (GameRun.Elsewhere(this)) return;
            Play(Field("bbb", (0, 1, OT.Coin), (0, 2, OT.Coin)), 0, 0);
            Step("right", 1);
            Assert.Equal(1, Data.Coins);
            Assert.Contains("Audio/Sfx/coin_get", Host.Sounds);
            Assert.Empty(At(0, 1, OT.Coin));
            Assert.True(Shows("TopPanel/Money/Text ", "text \"1\""));

            // With the piggy bank a coin adds five, so the second coin takes the total from 1 to
            // 6.
            Data.HasPiggy = true;
            Step("right", 1);
            Assert.Equal(6, Data.Coins);
            Assert.True(Shows("TopPanel/Money/Text ", "text \"6\""));
        }

        [Fact]
        public void FirstBoosterOfAKindGoesToTheBarAndPausesOnYouGotIt()
        {
            if (GameRun.Elsewhere(this)) return;
            // Two bombs: the first pickup brings up the dialog, and the second checks that it does
            // not come back.
            Play(Field("bbb", (0, 1, OT.Bomb), (0, 2, OT.Bomb)), 0, 0);
            Step("right", 1);
            var shown = GameRun.Screen();
            Assert.Contains("text \"YOU GOT IT\"", shown);
            Assert.Contains("text \"BOMB\"", shown);
            Assert.Contains("text \"Lay it on a tile and", shown);
            Assert.True(GamePlay.Instance.OnPause);
            Assert.True(Data.HasMeetBooster(OT.Bomb));
            Assert.Contains("BoosterBar/0 (320,0,-31.2) sprite bomb", shown);
            Assert.Contains("Audio/Sfx/booster_pickup", Host.Sounds);

            // A tap on the dialog closes it; the second bomb is then picked up without a dialog
            // and raises the same unit's counter to 2.
            GameRun.Run("tap 320 700", "wait 1");
            Assert.DoesNotContain("YOU GOT IT", GameRun.Screen());
            Step("right");
            Assert.DoesNotContain("YOU GOT IT", GameRun.Screen());
            var unit = Assert.IsType<BoosterUnit>(GamePlay.Instance.BoosterLoverBar.Selected);
            Assert.Equal(2, unit.Counter());
        }

        [Fact]
        public void HeartGivesALifeAndSwordASwordOutsideTheBar()
        {
            if (GameRun.Elsewhere(this)) return;
            // Marking both kinds as met skips the first-pickup dialog, so both steps run unpaused.
            Play(Field("bbb", (0, 1, OT.Heart), (0, 2, OT.Sword)), 0, 0, d => { d.MeetBooster(OT.Heart); d.MeetBooster(OT.Sword); });
            Step("right");
            Step("right");
            // Lives start at 2 and swords at 1 here, so each pickup adds one, and neither goes
            // into the booster bar.
            Assert.Equal(3, Data.Lifes);
            Assert.Equal(2, Data.Swords);
            Assert.Contains("Audio/Sfx/heart_take", Host.Sounds);
            Assert.Equal(0, GamePlay.Instance.BoosterLoverBar.Count);
            Assert.Equal(5, GameRun.Screen().Split('\n').Count(l => l.Contains("BoosterPanel/")));
        }

        [Fact]
        public void BombFromTheBarCountsDownThenKillsBotsAroundAndHurtsTheHeroNearby()
        {
            if (GameRun.Elsewhere(this)) return;
            // The bot at (2,0) is walled in by empty tiles, two rows above the bomb.
            Play(Field("bbbbb/_bbbb/b_bbb", (2, 0, OT.Bot)), 0, 0, d => d.AddGift(OT.Bomb, 1));
            // Kept so the end can check the bot object itself, not only its cell.
            var bot = At(2, 0, OT.Bot).Single();
            // Arming takes the bomb off the bar at once, and the step that follows leaves it on
            // the cell the hero walks off.
            TapBar();
            Assert.Equal(0, GamePlay.Instance.BoosterLoverBar.Count);
            Step("right");
            var bomb = At(0, 0, OT.ActivatedBomb).Single();
            Assert.Contains("Audio/Sfx/bomb_setup", Host.Sounds);
            // The armed bomb blocks its cell.
            Assert.False(Hero.CanMove(0, 0));
            GameRun.Run("wait 1.5");
            Assert.True(Shows("Bomb/_timer"));
            // At 1.5 s the timer shows and the hero, one cell away at (0,1), still has both lives;
            // within the next 2 s the blast takes one.
            Assert.Equal(2, Data.Lifes);
            Assert.True(Until(() => Data.Lifes == 1, 2));
            Assert.True(Shows("Bomb/_shadow ", "sprite bomb_mark"));
            Assert.Contains("Audio/Sfx/bomb_explode", Host.Sounds);
            Assert.Contains("Audio/Sfx/bot_death", Host.Sounds);
            // The blast reaches the bot two rows up even though no walkable path leads to it.
            Assert.Empty(At(2, 0, OT.Bot));
            GameRun.Run("wait 2");
            // Holds only if == reports both references taken before the blast as null once the
            // blast and the wait are over.
            Assert.True(bot == null && bomb == null);
        }

        [Fact]
        public void BombAndTrapWarnWhereTheyCannotGoOrWhileOneWaits()
        {
            if (GameRun.Elsewhere(this)) return;
            // A crack under the hero makes its cell a place the bomb cannot go.
            Play(Field("bbb", (0, 0, OT.Crack)), 0, 0, d => d.AddGift(OT.Bomb, 2));
            TapBar();
            Assert.True(Shows("TopPanel/warningText ", "text \"Try another place\""));
            // A refused placement leaves the bar count as it was.
            Assert.Equal(2, BarCount());
            Step("right");
            // On plain ground one tap takes a bomb while placement waits; a second tap during that
            // wait is refused and takes nothing.
            TapBar();
            Assert.Equal(1, BarCount());
            TapBar();
            Assert.Contains("text \"Already trying to put\nbooster\"", GameRun.Screen());   // wrapped to the screen's width
            Assert.Equal(1, BarCount());
            // Trap placement refuses the cracked cell as well.
            Assert.False(Trap.CanBePutOn(0, 0));
        }

        [Fact]
        public void TrapKillsABotThatStepsOnItAndStays()
        {
            if (GameRun.Elsewhere(this)) return;
            // Starting at (0,1), the hero lays the trap there by stepping left, which leaves it in
            // the path of the bot coming from (0,3).
            Play(Field("bbbb", (0, 3, OT.Bot)), 0, 1, d => d.AddGift(OT.Trap, 1));
            TapBar();
            Step("left");
            Assert.Single(At(0, 1, OT.ActivatedTrap));
            Assert.Contains("Audio/Sfx/trap_set", Host.Sounds);
            // Allows up to 5 s for the bot to walk onto the trap and die.
            Assert.True(Until(() => !Lv.ObjectsList.Any(o => o is Bot), 5));
            GameRun.Run("wait 1");
            Assert.Contains("Audio/Sfx/trap_trigger", Host.Sounds);
            // Lives stay at 2 and swords at 1, so the bot never cost the hero anything.
            Assert.Equal((2, 1), (Data.Lifes, Data.Swords));
            Assert.Single(At(0, 1, OT.ActivatedTrap));
        }

        [Fact]
        public void RainbowRepaintsFiveByFiveLessCornersThenChecksTheClear()
        {
            if (GameRun.Elsewhere(this)) return;
            // Corners (0,0), (0,4) and (4,0) start as targets. From the centre, the 5x5 area minus
            // its corners repaints every cell except (4,4), which is one of those corners.
            Play(Field("tbbbt/bbbbb/bbbbb/bbbbb/tbbbb"), 2, 2, d => d.AddGift(OT.Rainbow, 2));
            TapBar();
            Assert.Contains("Audio/Sfx/rainbow", Host.Sounds);
            Assert.Equal(1, BarCount());
            for (int r = 0; r < 5; r++)
                for (int c = 0; c < 5; c++)
                    Assert.Equal(r == 4 && c == 4 ? AbstractTile.TileType.Base : AbstractTile.TileType.Target, Tile(r, c));
            // One base tile is left, so no door yet.
            Assert.DoesNotContain(Lv.Tiles.Cast<AbstractTile>(), t => t is DoorTile);

            // From (3,3) the area's corners move, so (4,4) is inside it and not a corner; the last
            // base turns into a target and a door appears.
            Step("up");
            Step("right");
            TapBar();
            Assert.Equal(0, GamePlay.Instance.BoosterLoverBar.Count);
            Assert.Contains(Lv.Tiles.Cast<AbstractTile>(), t => t is DoorTile);
        }

        [Fact]
        public void FreezeStopsBotsCannonsAndButtonTrapsForFiveSeconds()
        {
            if (GameRun.Elsewhere(this)) return;
            // Row 1 starts with a cannon facing right. The hero at (0,0) has a button trap beside
            // it and a bot at the far end of row 0.
            Play(Field("bbbbbb/>bbbbb", (0, 1, OT.ButtonTrap), (0, 5, OT.Bot)), 0, 0, d => d.AddGift(OT.FreezBomb, 2));
            TapBar();
            Assert.True(GamePlay.Instance.IsFreezed);
            Assert.True(Shows("_freeze/Label ", "text \"5\""));
            Assert.Contains("Audio/Sfx/bonus_cold", Host.Sounds);
            // The step onto the button trap happens while everything is frozen.
            Step("right", 1);
            Assert.True(Shows("_freeze/freeze_screen ", "sprite freeze_screen (1,1,1,1)"));
            // A second tap during the freeze leaves the other freeze in the bar.
            TapBar();
            Assert.Equal(1, BarCount());
            // Still inside the five seconds: the bot has not moved, no life is lost and the cannon
            // has fired nothing.
            GameRun.Run("wait 2.5");
            Assert.Single(At(0, 5, OT.Bot));
            Assert.Equal(2, Data.Lifes);
            Assert.DoesNotContain(Lv.GetComponentsInChildren<CannonBall>(), b => b != null);
            // After the freeze the bot moves off (0,5) and the cannon fires along row 1, away from
            // the hero on row 0, so lives stay at 2.
            Assert.True(Until(() => !GamePlay.Instance.IsFreezed, 1.5f));
            Assert.True(Until(() => At(0, 5, OT.Bot).Count == 0, 2));
            Assert.True(Until(() => Lv.GetComponentsInChildren<CannonBall>().Length > 0, 1));
            Assert.Equal(2, Data.Lifes);
        }

        [Fact]
        public void AFreezeCutShortByTheNextLevelLeavesTheNextOneItsFullFiveSeconds()
        {
            if (GameRun.Elsewhere(this)) return;
            // On a 3x3 field a rainbow from the centre covers every cell, so a door appears at
            // once.
            Play(Field("bbb/bbb/bbb"), 1, 1, d => { d.AddGift(OT.FreezBomb, 2); d.AddGift(OT.Rainbow, 1); });
            // Taps on either side of the bar's centre use a freeze and the rainbow, leaving one
            // freeze for the next level.
            GameRun.Run("tap 260 0", "wait 2", "tap 380 0");
            Assert.True(GamePlay.Instance.IsFreezed);
            // The door's column is found at run time, so the walk works wherever the door was
            // placed.
            var door = Lv.Tiles.Cast<AbstractTile>().OfType<DoorTile>().Single();
            Step("up");
            // Steps one column at a time along row 2 towards the door, with Math.Sign giving each
            // step's direction.
            for (int i = Hero.Column; i != door.Column; i += Math.Sign(door.Column - i))
                Step(door.Column > i ? "right" : "left");
            Step("up", 2);
            Assert.Equal(1, Data.CurrentLevel);
            // Leaving the level ends the running freeze early.
            Assert.False(GamePlay.Instance.IsFreezed);

            TapBar();
            Assert.True(GamePlay.Instance.IsFreezed);
            // Still frozen at 4.8 s and free within 0.5 s more, so the new freeze ran its whole
            // five seconds.
            GameRun.Run("wait 4.8");
            Assert.True(GamePlay.Instance.IsFreezed);
            Assert.True(Until(() => !GamePlay.Instance.IsFreezed, 0.5f));
        }

        [Fact]
        public void ShieldClearsCrackSpikesAndButtonTrapUnderItAndKeepsBotsOut()
        {
            if (GameRun.Elsewhere(this)) return;
            // A crack, spikes and a button trap share the hero's cell (0,1), with a bot at (0,3).
            Play(Field("bbbb", (0, 1, OT.Crack), (0, 1, OT.Spikes), (0, 1, OT.ButtonTrap), (0, 3, OT.Bot)), 0, 1,
                d => d.AddGift(OT.SafeZone, 1));
            TapBar();
            Assert.Single(At(0, 1, OT.ActivatedSafeZone));
            Step("left");
            // After the hero steps off, the shield is the only object on the cell, so the three
            // hazards are gone.
            Assert.Equal(new[] { OT.ActivatedSafeZone }, Lv.GetObjectList(0, 1).Select(o => o.Type));
            // Six seconds later the cracked cell has not become a pitfall, no bot stands on it,
            // the hero has lost nothing and the bot is still alive.
            GameRun.Run("wait 6");
            Assert.IsType<ColorTile>(Lv.Tiles[0, 1]);
            Assert.Empty(Lv.GetBotList(0, 1));
            Assert.Equal(2, Data.Lifes);
            Assert.Single(Lv.ObjectsList.OfType<Bot>());
        }

        [Fact]
        public void ASwordKillsABotElseTheBotIsKnockedBackAndTheHeroLosesALife()
        {
            if (GameRun.Elsewhere(this)) return;
            // Three lives and one sword; the first bot is adjacent and the second three cells
            // further on.
            Play(Field("bbbbbb", (0, 1, OT.Bot), (0, 4, OT.Bot)), 0, 0, d => d.Lifes = 3);
            var first = At(0, 1, OT.Bot).Single();
            var second = At(0, 4, OT.Bot).Single();
            Step("right");
            // Walking into the first bot spends the sword and kills it without costing a life, and
            // the hero takes its cell.
            Assert.Equal((0, 3), (Data.Swords, Data.Lifes));
            Assert.DoesNotContain(first, Lv.ObjectsList);
            Assert.Equal((0, 1), Cell(Hero));

            // With no sword left, the second bot's contact costs a life and pushes it back to
            // (0,5), the end of the row.
            Assert.True(Until(() => Data.Lifes == 2, 8));
            GameRun.Run("wait 0.5");
            Assert.Contains(second, Lv.ObjectsList);
            Assert.Equal((0, 5), Cell(second));
            Assert.Contains("Audio/Sfx/hero_hurt_v2", Host.Sounds);

            // A second contact costs another life, and this time the bot is removed.
            Assert.True(Until(() => Data.Lifes == 1, 10));
            Assert.DoesNotContain(second, Lv.ObjectsList);
        }

        [Fact]
        public void ACrackBecomesAPitfallOnceLeftAndAFallCostsALifeThenRespawns()
        {
            if (GameRun.Elsewhere(this)) return;
            Play(Field("bbbb", (0, 1, OT.Crack)), 0, 0);
            Step("right");
            // Standing on the crack keeps it a colour tile; it becomes a pitfall only once the
            // hero leaves.
            Assert.IsType<ColorTile>(Lv.Tiles[0, 1]);
            Step("right");
            Assert.IsType<PitfallTile>(Lv.Tiles[0, 1]);
            Assert.Contains("Audio/Sfx/crack_fall", Host.Sounds);
            // Walking back into the pitfall costs one of the two lives.
            Step("left", 1);
            Assert.Equal(1, Data.Lifes);
            Assert.Contains("Audio/Sfx/hero_revive", Host.Sounds);
            // The hero respawns on a different cell with a colour tile, and that cell is also
            // written to the saved player position.
            Assert.NotEqual((0, 1), Cell(Hero));
            Assert.IsType<ColorTile>(Lv.Tiles[Hero.Row, Hero.Column]);
            Assert.Equal((Hero.Row, Hero.Column), (Data.PlayerRow, Data.PlayerCol));
            // The control comes back on within a second of the respawn.
            Assert.True(Until(() => GamePlay.Instance.Control.isEnabled, 1));
        }

        [Fact]
        public void SpikesRisingUnderTheHeroCostALife()
        {
            if (GameRun.Elsewhere(this)) return;
            Play(Field("bbb", (0, 1, OT.Spikes)), 0, 0);
            Step("right");
            Assert.Equal(2, Data.Lifes);
            // Spikes do not hurt on arrival; within three seconds they rise and take a life.
            Assert.True(Until(() => Data.Lifes == 1, 3));
            Assert.Contains("Audio/Sfx/spikes_show", Host.Sounds);
            GameRun.Run("wait 0.5");   // the hurt flash shows only the side the hero faces
            Assert.True(Shows("Body/_spriteUp ", "(1,1,1,0)"));
        }

        [Fact]
        public void AButtonTrapsBlockFallsAfterASecondAndHurtsOnlyAHeroStillThere()
        {
            if (GameRun.Elsewhere(this)) return;
            // Three lives, so a hit shows as 3 to 2.
            Play(Field("bbb", (0, 1, OT.ButtonTrap)), 0, 0, d => d.Lifes = 3);
            // The block falls a second after the hero arrives: no loss straight away, one life
            // lost after the extra second.
            Step("right", 1);
            Assert.Equal(3, Data.Lifes);
            GameRun.Run("wait 1");
            Assert.Equal(2, Data.Lifes);
            Assert.Contains("Audio/Sfx/cube_destroy_v2", Host.Sounds);
            // Off to (0,2), back for 0.3 s, then off again: a second fall is heard, but the hero
            // has left the cell, so lives stay at 2.
            Step("right");
            Step("left", 0.3f);
            Step("right", 2);
            Assert.Equal(2, Data.Lifes);
            Assert.Equal(2, Host.Sounds.Count(x => x == "Audio/Sfx/cube_destroy_v2"));
        }

        [Fact]
        public void ACannonBallHitsTheHeroWhateverTheSword()
        {
            if (GameRun.Elsewhere(this)) return;
            // Row 0 starts with a cannon facing right, and stepping down from (1,2) puts the hero
            // in its line of fire.
            Play(Field(">bbb/bbbb"), 1, 2);
            Step("down");
            Assert.True(Until(() => Data.Lifes == 1, 3));
            // The sword is still there, since it does not stop a cannon ball.
            Assert.Equal(1, Data.Swords);
            Assert.Contains("Audio/Sfx/cannon_fire", Host.Sounds);
            Assert.Contains("Audio/Sfx/cannon_ball_explode", Host.Sounds);
        }

        [Fact]
        public void ThePaintersTrailHurtsTheHeroThenFades()
        {
            if (GameRun.Elsewhere(this)) return;
            // The painter starts at the end of the row, and the hero's step to (0,1) leaves (0,2)
            // between them.
            Play(Field("bbbb", (0, 3, OT.PainterBot)), 0, 0);
            Step("right");
            // Paint appears on (0,2), then no SlugBot remains; the spent sword and unchanged lives
            // show the hero killed it.
            Assert.True(Until(() => At(0, 2, OT.Paint).Count == 1, 3));
            Assert.True(Until(() => !Lv.ObjectsList.OfType<SlugBot>().Any(), 3));
            Assert.Equal((0, 2), (Data.Swords, Data.Lifes));
            // Stepping onto the paint costs a life, and the paint then fades within 5 s.
            Step("right");
            Assert.Equal(1, Data.Lifes);
            Assert.True(Until(() => At(0, 2, OT.Paint).Count == 0, 5));
        }

        [Fact]
        public void BotsStepEvery1_8sTowardsTheHeroTheDiagonalOneAslantButNotWhilePaused()
        {
            if (GameRun.Elsewhere(this)) return;
            // A bot at the top-left corner, a diagonal bot at the top-right, and the hero at the
            // bottom centre (0,2).
            Play(Field("bbbbb/bbbbb/bbbbb/bbbbb/bbbbb", (4, 0, OT.Bot), (4, 4, OT.DiagonalBot)), 0, 2);
            var bot = At(4, 0, OT.Bot).Single();
            var diagonal = At(4, 4, OT.DiagonalBot).Single();
            // Before the first step neither bot moves in three seconds; the step, taken with no
            // wait, leaves the game unpaused.
            GameRun.Run("wait 3");
            Assert.Equal(((4, 0), (4, 4)), (Cell(bot), Cell(diagonal)));

            Step("down", 0);
            Assert.False(GamePlay.Instance.OnPause);
            var moves = new List<(float, (int, int), (int, int))>();
            var last = (Cell(bot), Cell(diagonal));
            // Records each change of either bot's cell with Time.time for 4 s; returning false
            // keeps it watching until the time runs out.
            Until(() =>
            {
                var now = (Cell(bot), Cell(diagonal));
                if (now != last) moves.Add((Time.time, now.Item1, now.Item2));
                last = now;
                return false;
            }, 4);
            // Two moves on the same beat, 1.8 s apart to within 0.02 s: the bot goes straight down
            // column 0, and the diagonal one goes from (4,4) to (3,3) to (2,2) towards the hero's
            // column.
            Assert.Equal(2, moves.Count);
            Assert.Equal(((3, 0), (3, 3)), (moves[0].Item2, moves[0].Item3));
            Assert.Equal(((2, 0), (2, 2)), (moves[1].Item2, moves[1].Item3));
            Assert.Equal(1.8f, moves[1].Item1 - moves[0].Item1, 0.02f);
        }

        [Fact]
        public void TheHeroLeavesByOneTeleportComesOutOfItsPairAndResumesThere()
        {
            // One data path is shared by two fresh runs, so the second boots from what the first
            // saved.
            var path = GameRun.NewDataPath();
            GameRun.InFreshGame(this, nameof(TeleportAndQuit), path);
            GameRun.InFreshGame(this, nameof(ResumeAfterTeleport), path);
        }

        public void TeleportAndQuit(string path)
        {
            // Column 2 is empty, so the only way on is the teleport at (0,1), linked to (0,3).
            Play(Linked(Field("bb_bb", (0, 1, OT.Teleport), (0, 3, OT.Teleport)), 1, 3), 0, 0, null, path);
            Step("right");
            // Control is off while the hero travels.
            Assert.False(GamePlay.Instance.Control.isEnabled);
            Assert.True(Until(() => Hero.Column == 3, 2));
            GameRun.Run("wait 1");
            Assert.Contains("Audio/Sfx/teleport_out", Host.Sounds);
            Assert.Contains("Audio/Sfx/teleport_in", Host.Sounds);
            Assert.True(GamePlay.Instance.Control.isEnabled);
            // The exit cell is painted the target colour and holds the hero, and the saved
            // position follows it there.
            Assert.Equal(AbstractTile.TileType.Target, Tile(0, 3));
            Assert.Contains(Hero, Lv.GetObjectList(0, 3));
            Assert.Equal((0, 3), (Data.PlayerRow, Data.PlayerCol));
            // Quits so the next run can resume from the saved state.
            GameRun.Run("quit");
        }

        public void ResumeAfterTeleport(string path)
        {
            // A new copy booted from the same path puts the hero back at the teleport exit.
            GameRun.BootToGameplay(path);
            Assert.Equal((0, 3), Cell(Hero));
        }

        [Fact]
        public void ABotLeavesByOneTeleportAndComesOutOfItsPair()
        {
            if (GameRun.Elsewhere(this)) return;
            // On row 1 only (1,4) is walkable, so the hero steps up there; the bot at (0,0) can
            // reach that column only through the teleport pair, since column 2 is empty.
            Play(Linked(Field("bb_bb/____b", (0, 0, OT.Bot), (0, 1, OT.Teleport), (0, 3, OT.Teleport)), 1, 3), 0, 4);
            var bot = At(0, 0, OT.Bot).Single();
            Step("up");
            // The bot first stands on the entry teleport, then appears at column 3 and is listed
            // on the exit cell only.
            Assert.True(Until(() => bot.Column == 1, 3));
            Assert.True(Until(() => bot.Column == 3, 2));
            Assert.Contains(bot, Lv.GetObjectList(0, 3));
            Assert.DoesNotContain(bot, Lv.GetObjectList(0, 1));
        }
    }
}
