/*
 * Drives the running game through GameRun's scripted input ("tap", "swipe", "wait", "pause",
 * "resume", "quit") and then checks GameData, the current Level and Player from GamePlay, and a
 * text dump of the screen. Layout builds a saved level tree, and StartAt installs it with a hero
 * position before tapping into gameplay. Shown and IconsX read the screen dump line by line. Most
 * facts return at once when GameRun.Elsewhere(this) is true. The save-and-resume fact runs
 * PlayThenQuit and StartAgain as separate fresh games sharing one data path, so only the saved
 * files carry state between them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Tile = AbstractTile.TileType;
using Obj = AbstractObject.ObjectType;

namespace Tests
{
    /// <summary>Level start, moves, clearing a layer, top panel, pause, save and resume.</summary>
    public class PlayTests
    {
        /// <summary>
        /// Swipes are "x1 y1 x2 y2" with screen y growing upward: Up goes from y 500 to 650. Taps
        /// near y 1050 land on the top panel, and taps at y 137 land on the arrow buttons.
        /// </summary>
        const string Up = "swipe 320 500 320 650", Down = "swipe 320 650 320 500";
        const string Right = "swipe 250 500 400 500", Left = "swipe 400 500 250 500";

        /// <summary>
        /// Each access reads the singleton again, so after a level change Layer already returns the
        /// new level.
        /// </summary>
        static GameData Data { get { return GameData.Instance; } }
        static Level Layer { get { return GamePlay.Instance.Level; } }
        static Player Hero { get { return GamePlay.Instance.Player; } }

        // A level as the game saves it, rows listed top first: '.' empty, 'B' base, '^' cannon up;
        // on a base tile 'b' bot, 's' spikes, 'q' princess, 'c' coin.
        static DataTree Layout(params string[] rows)
        {
            // Any character outside these two maps throws from tiles[c].
            var tiles = new Dictionary<char, Tile> { { '.', Tile.Empty }, { 'B', Tile.Base }, { '^', Tile.CannonUp } };
            var objects = new Dictionary<char, Obj> { { 'b', Obj.Bot }, { 's', Obj.Spikes }, { 'q', Obj.Princess }, { 'c', Obj.Coin } };
            var d = new DataTree();
            d.SetInt32("RowCount", rows.Length);
            // The column count comes from the first row, so a shorter later row would index past
            // its end.
            d.SetInt32("ColCount", rows[0].Length);
            // Colours are space-separated RGBA strings: a red target and a blue base.
            d.SetString("TargetColor", "1 0 0 1");
            d.SetString("BaseColor", "0 0 1 1");
            for (int i = 0; i < rows.Length; i++)
                for (int j = 0; j < rows[0].Length; j++)
                {
                    // Row 0 is the last string given. For Layout("Bq", "BB"), "Bq" becomes row 1
                    // and the princess sits at 1,1.
                    char c = rows[rows.Length - 1 - i][j];
                    // An object character always stands on a Base tile, with the object stored as
                    // Object.0 of that cell.
                    d.SetInt32("Cells." + i + "." + j + ".Tile", (int)(objects.ContainsKey(c) ? Tile.Base : tiles[c]));
                    if (objects.ContainsKey(c))
                        d.SetInt32("Cells." + i + "." + j + ".Object.0", (int)objects[c]);
                }
            return d;
        }

        // Boots, sets a saved level and place past the first session, and taps into Gameplay.
        static void StartAt(DataTree level, int currentLevel, int row, int col, string dataPath = null)
        {
            // The order matters: everything set between boot and the tap is read when gameplay
            // starts. Sessions = 1 skips the level-0 tutorial that a first session gets.
            GameRun.Boot(dataPath);
            GameRun.Run("wait 3");
            Data.Sessions = 1;
            Data.CurrentLevel = currentLevel;
            Data.SaveLevel(level);
            Data.PlayerRow = row;
            Data.PlayerCol = col;
            GameRun.Run("tap 320 500", "wait 2");
        }

        /// <summary>
        /// Gives the hero's place as "row,column", the same form used for bots.
        /// </summary>
        static string Cell() { return Hero.Row + "," + Hero.Column; }

        // What the screen shows for an object (text may run over several lines), or null.
        static string Shown(string path)
        {
            // Matches a line that starts with the path and a "(x,y,z)" position, then lazily
            // captures text up to a line end. That end must be followed by another "path (x,y,z)"
            // line or the end of the dump, so text spanning several lines is kept whole. For
            // "SceneRoot/TopPanel/Money/Text (1,2,0) text "7" (0.96,0.77,0.07,1)" the result is
            // text "7" (0.96,0.77,0.07,1).
            var m = Regex.Match(GameRun.Screen(), "(?m)^" + Regex.Escape(path) + @" \([-\d.]+,[-\d.]+,[-\d.]+\) ((?:.|\n)*?)$(?=\n[^\n]+? \([-\d.]+,[-\d.]+,[-\d.]+\) |\n*\z)");
            return m.Success ? m.Groups[1].Value : null;
        }

        static List<float> IconsX(string name)
        {
            // Returns one x per icon line whose path is the named BoosterPanel child. It parses
            // with the invariant culture, so it still works under the comma-decimal culture
            // StartAgain runs in.
            return GameRun.Screen().Split('\n').Where(l => l.StartsWith("SceneRoot/BoosterPanel/" + name + " "))
                .Select(l => float.Parse(l.Split('(')[1].Split(',')[0], System.Globalization.CultureInfo.InvariantCulture)).ToList();
        }

        // Level 0 of the first session is the StartLevel tutorial with its two hints.
        [Fact]
        public void FirstSessionStartsTheTutorialLevelPausedWithItsHints()
        {
            if (GameRun.Elsewhere(this)) return;
            GameRun.BootToGameplay();
            // The tutorial is 5 rows by 3 columns, and the hero's start cell 0,0 is already
            // repainted.
            Assert.IsType<StartLevel>(Layer);
            Assert.Equal(5, Layer.RowCount);
            Assert.Equal(3, Layer.ColCount);
            Assert.Equal("0,0", Cell());
            Assert.Equal(Tile.Target, Layer.Tiles[0, 0].Type);
            Assert.True(GamePlay.Instance.OnPause);
            Assert.StartsWith("text \"Make your moves by", Shown("SceneRoot/Layer0/New Game Object/_moveHint"));

            // The tap hides the first hint (alpha 0) and ends the pause. The first move then shows
            // the second hint and pauses again.
            GameRun.Run("tap 320 600", "wait 1");
            Assert.EndsWith("(1,1,1,0)", Shown("SceneRoot/Layer0/New Game Object/_moveHint"));
            Assert.False(GamePlay.Instance.OnPause);

            GameRun.Run(Up, "wait 1");
            Assert.Equal("1,0", Cell());
            var hint = Shown("SceneRoot/Layer0/New Game Object/_moveHint");
            Assert.StartsWith("text \"Repaint all tiles to", hint);
            Assert.EndsWith("(1,1,1,1)", hint);
            Assert.True(GamePlay.Instance.OnPause);
        }

        // Past the tutorial a level is generated for CurrentLevel when none is saved; the hero
        // stands on its start cell, repainted, and nothing moves before the first move.
        [Fact]
        public void LaterStartGeneratesTheCurrentLevelAndWaitsForTheFirstMove()
        {
            if (GameRun.Elsewhere(this)) return;
            GameRun.Boot();
            GameRun.Run("wait 3");
            Data.Sessions = 1;
            Data.CurrentLevel = 5;
            GameRun.Run("tap 320 500", "wait 2");
            // The label shows CurrentLevel + 1, so level 5 reads "6".
            Assert.Equal(typeof(Level), Layer.GetType());
            Assert.Equal("text \"6\" (1,1,1,1)", Shown("SceneRoot/TopPanel/LevelLabel/Label"));
            Assert.Equal(Tile.Target, Layer.Tiles[Hero.Row, Hero.Column].Type);
            Assert.Equal(Hero.Row, Data.PlayerRow);
            var bots = Layer.ObjectsList.OfType<Bot>().ToList();
            Assert.Equal(2, bots.Count);
            var cells = bots.Select(b => b.Row + "," + b.Column).ToList();
            // Four seconds without input leave the game paused and both bots on their cells.
            GameRun.Run("wait 4");
            Assert.True(GamePlay.Instance.OnPause);
            Assert.Equal(cells, bots.Select(b => b.Row + "," + b.Column).ToList());
        }

        // Sizes, hazards and bots grow by bands of the level; level 0 is fixed.
        [Fact]
        public void GeneratedLevelsGrowWithTheLevel()
        {
            if (GameRun.Elsewhere(this)) return;
            GameRun.BootToGameplay();
            var gen = CrystallizationGenerator.Instanse;
            // Level 0 is the fixed 5 by 3 layout, whatever else the generator returns.
            var first = gen.Generate(0);
            Assert.Equal(5, first.GetInt32("RowCount", 0));
            Assert.Equal(3, first.GetInt32("ColCount", 0));
            // level: rows, cols, bot count, bot kinds allowed
            var bands = new[] {
                new { Level = 1, Rows = new[] { 4, 6 }, Cols = new[] { 4, 5 }, Bots = 0, Kinds = new Obj[0] },
                new { Level = 3, Rows = new[] { 4, 6 }, Cols = new[] { 6, 6 }, Bots = 1, Kinds = new[] { Obj.Bot } },
                new { Level = 6, Rows = new[] { 5, 7 }, Cols = new[] { 7, 9 }, Bots = 2, Kinds = new[] { Obj.Bot } },
                new { Level = 9, Rows = new[] { 6, 7 }, Cols = new[] { 9, 12 }, Bots = 2, Kinds = new[] { Obj.Bot, Obj.PainterBot } },
                new { Level = 13, Rows = new[] { 7, 8 }, Cols = new[] { 10, 12 }, Bots = 3, Kinds = new[] { Obj.Bot, Obj.PainterBot, Obj.DiagonalBot } },
            };
            // Each band is generated five times, since output can differ between calls, as the
            // Teleports loop below relies on.
            foreach (var band in bands)
                for (int n = 0; n < 5; n++)
                {
                    var d = gen.Generate(band.Level);
                    int rows = d.GetInt32("RowCount", 0), cols = d.GetInt32("ColCount", 0);
                    Assert.InRange(rows, band.Rows[0], band.Rows[1]);
                    Assert.InRange(cols, band.Cols[0], band.Cols[1]);
                    var objs = new List<Obj>();
                    int hazards = 0;
                    for (int i = 0; i < rows; i++)
                        for (int j = 0; j < cols; j++)
                        {
                            // A cell without Object.0 reads as 0.
                            var o = (Obj)d.GetInt32("Cells." + i + "." + j + ".Object.0", 0);
                            var t = (Tile)d.GetInt32("Cells." + i + "." + j + ".Tile", 0);
                            objs.Add(o);
                            // Every tile type from CannonUp onward counts as a hazard, which
                            // relies on the cannon types being last in the enum.
                            if (o == Obj.Spikes || t == Tile.Pitfall || o == Obj.Crack || o == Obj.ButtonTrap || t >= Tile.CannonUp)
                                hazards++;
                        }
                    Assert.Equal(5, objs.Count(o => o == Obj.Coin));
                    Assert.Equal(band.Bots, objs.Count(o => o == Obj.Bot || o == Obj.PainterBot || o == Obj.DiagonalBot));
                    Assert.All(objs.Where(o => o == Obj.Bot || o == Obj.PainterBot || o == Obj.DiagonalBot), o => Assert.Contains(o, band.Kinds));
                    // Level 1 needs at least one hazard; every later band needs at least two.
                    Assert.True(hazards >= (band.Level < 2 ? 1 : 2), "hazards on level " + band.Level);
                }
            // Teleports belong to the layer of islands that they join, not to the store after it.
            while (gen.Generate(13).GetNode("Teleports") == null) { }
            Assert.Null(gen.GenerateStore().GetNode("Teleports"));
        }

        // A swipe below the top panel or a tap on an arrow moves the hero one tile and repaints it.
        [Fact]
        public void SwipeOrArrowMovesTheHeroOneTileAndRepaintsIt()
        {
            if (GameRun.Elsewhere(this)) return;
            // A 3 by 3 level of base tiles, with the hero at the centre, whose tile is repainted
            // on arrival.
            StartAt(Layout("BBB", "BBB", "BBB"), 1, 1, 1);
            Assert.Equal(Tile.Target, Layer.Tiles[1, 1].Type);
            Assert.Equal(Tile.Base, Layer.Tiles[1, 2].Type);
            GameRun.Run(Right, "wait 0.5");
            Assert.Equal("1,2", Cell());
            Assert.Equal(Tile.Target, Layer.Tiles[1, 2].Type);
            Assert.Equal(2, Data.PlayerCol);
            // The arrows along y 137 are Left at 200, Up at 280, Right at 360 and Down at 440.
            // This tap moves Up, from 1,2 to 2,2.
            GameRun.Run("tap 280 137", "wait 0.5");
            Assert.Equal("2,2", Cell());
            Assert.Equal(2, Data.PlayerRow);
            // Traced: Left to 2,1, Right back to 2,2, Down to 1,2. The hero's visit leaves 2,1
            // repainted.
            GameRun.Run("tap 200 137", "wait 0.5", "tap 360 137", "wait 0.5", "tap 440 137", "wait 0.5");
            Assert.Equal("1,2", Cell());
            Assert.Equal(Tile.Target, Layer.Tiles[2, 1].Type);
            // Over the top panel a swipe is not a move.
            GameRun.Run("swipe 250 1050 400 1050", "wait 0.5", "swipe 200 1000 200 1100", "wait 0.5");
            Assert.Equal("1,2", Cell());
        }

        // Moves off the map, onto empty or cannon tiles, an armed bomb or the princess are
        // refused; at most four moves wait behind the one being made.
        [Fact]
        public void RefusedMovesAndTheQueueOfFour()
        {
            if (GameRun.Elsewhere(this)) return;
            // Traced from 1,1: Left hits '.' at 1,0, Right hits the cannon at 1,2, and Up hits the
            // princess at 2,1.
            StartAt(Layout("BqBBBBBBBBB", ".B^BBBBBBBB", "BBBBBBBBBBB"), 1, 1, 1);
            foreach (var refused in new[] { Left, Right, Up })
            {
                GameRun.Run(refused, "wait 0.5");
                Assert.Equal("1,1", Cell());
            }
            // The first Down reaches 0,1; the second would leave the map and is dropped.
            GameRun.Run(Down, "wait 0.5", Down, "wait 0.5");
            Assert.Equal("0,1", Cell());
            Assert.Equal(0, Data.PlayerRow);
            Assert.Equal(1, Data.PlayerCol);
            Assert.True(Hero.BoosterUsed(Obj.Bomb));
            // After Right to 0,2 an armed bomb lies on 0,1, so the Left back is refused.
            GameRun.Run(Right, "wait 0.5", Left, "wait 0.5");
            Assert.Equal("0,2", Cell());
            Assert.Single(Layer.GetObjByType(0, 1, Obj.ActivatedBomb));

            // Right, Up, Up: 0,3, then 1,3, then 2,3.
            GameRun.Run(Right, "wait 0.5", Up, "wait 0.5", Up, "wait 0.5");
            Assert.Equal("2,3", Cell());
            // Seven moves are issued at once, but only five are made: the running one and four
            // queued. That gives column 3 + 5 = 8.
            for (int n = 0; n < 7; n++)
                Hero.Move(Direction.Right);
            GameRun.Run("wait 3");
            Assert.Equal("2,8", Cell());
        }

        // With no base tile left a door opens on the top edge; Up on it slides in the next
        // level, labelled CurrentLevel+1, and saves it.
        [Fact]
        public void ClearingTheLayerOpensADoorAndUpLeadsToTheNextLevel()
        {
            if (GameRun.Elsewhere(this)) return;
            StartAt(Layout("BB", "BB"), 1, 0, 0);
            // Right then Up leaves 1,0 as the only base tile, so no door yet.
            GameRun.Run(Right, "wait 0.5", Up, "wait 0.5");
            Assert.DoesNotContain(Layer.Tiles.Cast<AbstractTile>(), t => t is DoorTile);
            // Repainting 1,0 clears the layer, and the door opens on 1,1 in the top row.
            GameRun.Run(Left, "wait 1");
            Assert.IsType<DoorTile>(Layer.Tiles[1, 1]);
            Assert.Contains("sprite door_light_6", Shown("SceneRoot/Layer1/lift_tile/door"));
            // Back to the door and Up through it: CurrentLevel and MaxLevel both become 2, and the
            // label reads "3".
            GameRun.Run(Right, "wait 0.5", Up, "wait 2");
            Assert.Equal(2, Data.CurrentLevel);
            Assert.Equal(2, Data.MaxLevel);
            Assert.Equal("text \"3\" (1,1,1,1)", Shown("SceneRoot/TopPanel/LevelLabel/Label"));
            Assert.Equal("Layer2", Layer.name);
            // The level just entered is the one saved.
            Assert.Equal(Layer.RowCount, Data.LastSavedLevel().GetInt32("RowCount", 0));
            Assert.Equal(Layer.StartPlayerRow + "," + Layer.StartPlayerCol, Cell());
            Assert.Equal(Tile.Target, Layer.Tiles[Hero.Row, Hero.Column].Type);
            // Control is enabled again once the slide-in is over.
            Assert.True(GamePlay.Instance.Control.isEnabled);
        }

        // A store (label S) follows an odd level above 2 and is left by Up on its dark door;
        // other levels lead straight to the next one.
        [Fact]
        public void AStoreFollowsAnOddLevelAboveTwo()
        {
            if (GameRun.Elsewhere(this)) return;
            StartAt(Layout("BB", "BB"), 1, 0, 0);
            foreach (var next in new[] { 2, 3 })
            {
                // LevelUp is called directly, so no door has to be reached. Levels 2 and 3 follow
                // level 1 without a store.
                GamePlay.Instance.LevelUp();
                GameRun.Run("wait 1");
                Assert.False(Layer.isStore);
                Assert.Equal(next, Data.CurrentLevel);
                Assert.Equal("text \"" + (next + 1) + "\" (1,1,1,1)", Shown("SceneRoot/TopPanel/LevelLabel/Label"));
            }
            // After level 3, an odd level above 2, a store comes. CurrentLevel stays 3 and the
            // label shows "S".
            GamePlay.Instance.LevelUp();
            GameRun.Run("wait 1");
            Assert.True(Layer.isStore);
            Assert.Equal(3, Data.CurrentLevel);
            Assert.StartsWith("text \"S\"", Shown("SceneRoot/TopPanel/LevelLabel/Label"));
            Assert.True(Data.LastSavedLevel().GetBoolean("IsStore", false));
            Assert.Equal("1,2", Cell());
            // Two Ups from 1,2 leave the store through its door into level 4, labelled "5".
            GameRun.Run(Up, "wait 0.5", Up, "wait 2");
            Assert.False(Layer.isStore);
            Assert.Equal(4, Data.CurrentLevel);
            Assert.Equal("text \"5\" (1,1,1,1)", Shown("SceneRoot/TopPanel/LevelLabel/Label"));
        }

        // The coin counter follows GameData.Coins; the level circle; hearts and swords in a
        // row centred on the screen, at most 12 split in proportion.
        [Fact]
        public void TopPanelShowsCoinsLevelHeartsAndSwords()
        {
            if (GameRun.Elsewhere(this)) return;
            // The coin is at 1,1, straight above the hero's start at 0,1.
            StartAt(Layout("BcB", "BBB"), 1, 0, 1);
            Assert.Equal("sprite circle (1,0,0,1)", Shown("SceneRoot/TopPanel/LevelLabel/Background"));
            Assert.Equal("text \"2\" (1,1,1,1)", Shown("SceneRoot/TopPanel/LevelLabel/Label"));
            Assert.Equal("text \"0\" (0.96,0.77,0.07,1)", Shown("SceneRoot/TopPanel/Money/Text"));
            GameRun.Run(Up, "wait 1");
            Assert.Equal(1, Data.Coins);
            Assert.Equal("text \"1\" (0.96,0.77,0.07,1)", Shown("SceneRoot/TopPanel/Money/Text"));
            // Setting GameData.Coins directly shows up on the counter after a wait, with no game
            // event.
            Data.Coins = 37;
            GameRun.Run("wait 1");
            Assert.Equal("text \"37\" (0.96,0.77,0.07,1)", Shown("SceneRoot/TopPanel/Money/Text"));

            var hearts = IconsX("HeartIcon");
            var swords = IconsX("SwordIcon");
            Assert.Equal(2, hearts.Count);
            Assert.Single(swords);
            Assert.All(hearts.Concat(swords), x => Assert.InRange(x, 30, 610));
            // Hearts sit left of swords, so the leftmost heart and the rightmost sword centre on x
            // 320, rounded to whole units.
            Assert.Equal(320, (hearts.Min() + swords.Max()) / 2, 0);

            // 10 lives and 5 swords make 15 icons, over the limit of 12. Split in proportion, that
            // is 12 * 10 / 15 = 8 hearts and 12 * 5 / 15 = 4 swords.
            Data.Lifes = 10;
            Data.Swords = 5;
            GamePlay.Instance.BoosterUpperPanel.UpdatePanel();
            Assert.Equal(8, IconsX("HeartIcon").Count);
            Assert.Equal(4, IconsX("SwordIcon").Count);
            Assert.All(IconsX("HeartIcon").Concat(IconsX("SwordIcon")), x => Assert.InRange(x, 30, 610));
        }

        // The pause button opens Pause (sound, music, RESUME); the game stays paused until the
        // next move, and bots, cannons and spikes wait meanwhile.
        [Fact]
        public void PauseOpensItsDialogAndEverythingWaitsUntilTheNextMove()
        {
            if (GameRun.Elsewhere(this)) return;
            // Level 3 layout: spikes at 2,3, a bot at 2,6, a cannon at 0,0, and the hero at 0,3.
            StartAt(Layout("BBBsBBb", "BBBBBBB", "^BBBBBB"), 3, 0, 3);
            // A move ends the start pause, so the pause seen next comes only from the button.
            GameRun.Run(Right, "wait 0.5", Left, "wait 0.3");
            Assert.False(GamePlay.Instance.OnPause);

            // The pause button sits on the top panel, at its right.
            GameRun.Run("tap 566 1052", "wait 1");
            Assert.True(GamePlay.Instance.OnPause);
            Assert.Equal("text \"Pause\" (0.67,0.67,0.67,1)", Shown("modalCamera(Clone)/Pause/Title"));
            Assert.Contains("sprite sound", Shown("modalCamera(Clone)/Pause/SoundButton/icon"));
            Assert.Contains("sprite music", Shown("modalCamera(Clone)/Pause/MusicButton/icon"));
            Assert.StartsWith("text \"RESUME\"", Shown("modalCamera(Clone)/Pause/ResumeButton/Label"));
            // Tapping RESUME closes the dialog, but the game stays paused until a move.
            GameRun.Run("tap 320 370", "wait 1");
            Assert.Null(Object.FindObjectOfType<OptionDialog>());
            Assert.True(GamePlay.Instance.OnPause);

            var bot = Layer.ObjectsList.OfType<Bot>().Single();
            // The bot's cell and the spikes' screen text are recorded to compare after the wait.
            string botCell = bot.Row + "," + bot.Column, spikes = Shown("SceneRoot/Layer3/spikes");
            var busy = new[] { "cannon_fire", "cannon_ball_bounce", "spikes_", "enemy_jump" };
            // Sounds are cleared so that only those played from here on are checked against the
            // busy names.
            Host.Sounds.Clear();
            GameRun.Run("wait 4");
            Assert.Equal(botCell, bot.Row + "," + bot.Column);
            Assert.Equal(spikes, Shown("SceneRoot/Layer3/spikes"));
            Assert.DoesNotContain(Host.Sounds, s => busy.Any(b => s.Contains(b)));

            // One move unpauses. Thirty samples 0.1 s apart must then show the spikes changing,
            // the bot moving and the cannon firing.
            GameRun.Run(Up, "wait 0.2");
            Assert.False(GamePlay.Instance.OnPause);
            var shown = new HashSet<string>();
            for (int n = 0; n < 30; n++)
            {
                GameRun.Run("wait 0.1");
                shown.Add(Shown("SceneRoot/Layer3/spikes"));
            }
            Assert.NotEqual(botCell, bot.Row + "," + bot.Column);
            Assert.True(shown.Count > 1);
            Assert.Contains(Host.Sounds, s => s.Contains("cannon_fire"));
        }

        // Pause and quit write sessionData and playersData; the next start resumes the saved
        // level, place, coins, lives, swords and boosters.
        [Fact]
        public void QuitSavesAndTheNextStartResumes()
        {
            // A new data path is used, so the first game starts with no saved files.
            var dataPath = GameRun.NewDataPath();
            GameRun.InFreshGame(this, nameof(PlayThenQuit), dataPath);
            Assert.True(File.Exists(Path.Combine(dataPath, "sessionData.dat")));
            Assert.True(File.Exists(Path.Combine(dataPath, "playersData.dat")));
            // The next start runs where a comma separates decimals.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator = ",";
            CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator = ".";
            try { GameRun.InFreshGame(this, nameof(StartAgain), dataPath); }
            finally { CultureInfo.CurrentCulture = culture; }
        }

        public void PlayThenQuit(string dataPath)
        {
            // A half-blue base colour checks that a non-default colour survives saving and
            // loading.
            var level = Layout("BBB", "BBB", "BBB");
            level.SetString("BaseColor", "0 0 0.5 1");
            StartAt(level, 2, 1, 1, dataPath);
            // Right moves the hero to 1,2.
            GameRun.Run(Right, "wait 0.5");
            Data.Coins = 7;
            Data.Lifes = 4;
            Data.Swords = 3;
            // Two bombs are added so the saved lower bar must hold a count of 2.
            GamePlay.Instance.BoosterLoverBar.AddBooster(Obj.Bomb);
            GamePlay.Instance.BoosterLoverBar.AddBooster(Obj.Bomb);
            // Pausing writes the session file. Deleting it afterwards means its presence after
            // quit proves that quit wrote it again.
            GameRun.Run("pause");
            var session = Path.Combine(dataPath, "sessionData.dat");
            Assert.True(File.Exists(session));
            File.Delete(session);
            // After resume, Up moves the hero to 2,2 before quitting.
            GameRun.Run("resume", Up, "wait 0.5", "quit");
            Assert.True(File.Exists(session));
        }

        public void StartAgain(string dataPath)
        {
            GameRun.BootToGameplay(dataPath);
            // Level 2 is restored from the saved session rather than generated.
            Assert.Equal(2, Data.CurrentLevel);
            Assert.Equal("text \"3\" (1,1,1,1)", Shown("SceneRoot/TopPanel/LevelLabel/Label"));
            Assert.Equal(3, Layer.RowCount);
            Assert.Equal("2,2", Cell());
            // Cells 1,1 and 2,2 were visited and repainted; 0,0 never was.
            Assert.Equal(new[] { Tile.Target, Tile.Target, Tile.Base }, new[] { Layer.Tiles[1, 1].Type, Layer.Tiles[2, 2].Type, Layer.Tiles[0, 0].Type });
            // The saved "0 0 0.5 1" reads back correctly although the current culture uses commas
            // as the decimal separator.
            Assert.Equal(new Color(0, 0, 0.5f, 1), Layer.BaseColor);
            // Saving writes the colour back with dots, as before.
            Assert.Equal("0 0 0.5 1", Layer.Save().GetString("BaseColor", null));
            Assert.Equal("text \"7\" (0.96,0.77,0.07,1)", Shown("SceneRoot/TopPanel/Money/Text"));
            Assert.Equal(4, Data.Lifes);
            Assert.Equal(3, Data.Swords);
            // 4 lives and 3 swords are under the 12-icon limit, so each is shown in full.
            Assert.Equal(4, IconsX("HeartIcon").Count);
            Assert.Equal(3, IconsX("SwordIcon").Count);
            var bar = GamePlay.Instance.BoosterLoverBar.Save();
            // Both bombs stack in slot 0 with a count of 2.
            Assert.Equal((int)Obj.Bomb, bar.GetInt32("0.Type", -1));
            Assert.Equal(2, bar.GetInt32("0.Count", -1));
        }
    }
}
