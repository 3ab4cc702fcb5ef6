/*
 * Boots the game, mostly in fresh copies, to check the start, the main menu's pages and dialogs,
 * the timed gift, the back key and the pause reminder. Taps go to fixed screen points, and Line
 * picks one row of the screen dump to check. Tests that need a restart are split into public part
 * methods that GameRun.InFreshGame runs one after the other on one data path, so the second part
 * sees what the first saved. Time-of-day cases instead run the built start as a child process
 * under faketime and read its printed log.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using ralnoBex;
using ralnoBex.Ads;
using ralnoBex.GameCenter;
using ralnoBex.InAppPurchases;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Parts run in a fresh game through GameRun.InFreshGame, which needs them public.
#pragma warning disable xUnit1013

namespace Tests
{
    /// <summary>The start and the menus, the seasonal event behind its date check, and reminder times under a fake clock (outside the event).</summary>
    public class MenuTests
    {
        /// <summary>
        /// The main menu's buttons along the bottom row at y = 1036.
        /// </summary>
        const string MedalsButton = "tap 256 1036", SkinsButton = "tap 384 1036", OptionsButton = "tap 512 1036";

        static string Line(string screen, string part)
        {
            // Returns the first dump line containing the part, or null when none does, so
            // Assert.Null can show that something is absent.
            return screen.Split('\n').FirstOrDefault(l => l.Contains(part));
        }

        // ---- start

        public void FirstStart(string dataPath)
        {
            GameRun.Boot(dataPath);
            GameRun.Run("wait 0.5");
            // On the first start the reminder service is not started yet; SecondStart checks that
            // it is.
            Assert.False(LocalNotifications.Instance.Initialized);
            Assert.Contains("Audio/Music/CrossyMaze_IrishMenu", Host.Sounds);
            // These values are saved for SecondStart to read back from the same data path.
            GameData.Instance.Sessions = 3;
            GameData.Instance.Coins = 12;
            GameData.Instance.MusicEnabled = false;
            GameData.Instance.SaveToFile();
        }

        public void SecondStart(string dataPath)
        {
            GameRun.Boot(dataPath);
            Assert.Equal(12, GameData.Instance.Coins);
            Assert.True(SoundManager.Instance.MuteMusic);
            Assert.False(SoundManager.Instance.MuteSfx);
            // Music saved as off means the menu tune is never played.
            Assert.DoesNotContain("Audio/Music/CrossyMaze_IrishMenu", Host.Sounds);
            Assert.True(uxIapManager.Instance.IsStarted);
            Assert.Equal(5, AdMediator.Instance.GetEntriesCycle(AdTypes.Interstitial).Count);
            Assert.NotNull(uxGameCenterManager.Instance.Leaderboards.Find(uxAssembly.Instance.LbLevel));
            Assert.NotNull(AppConfigurator.Instance.Config);
            Assert.True(LocalNotifications.Instance.Initialized);

            // The splash stays 2 s and blocks touch, then fades over 0.5 s.
            GameRun.Run("wait 1", "tap 320 500", "wait 0.7");
            // About 1.7 s in, after a tap, the splash is still opaque while the menu controller
            // already exists beneath it.
            Assert.Contains("Splash (320,568,0) sprite splash (1,1,1,1)", GameRun.Screen());
            Assert.NotNull(Object.FindObjectOfType<MainMenuController>());
            GameRun.Run("wait 0.3");
            // During the fade the alpha is a fraction between 0 and 1; half a second later the
            // splash is gone and the menu prompt shows.
            Assert.Matches(@"sprite splash \(1,1,1,0\.\d+\)", GameRun.Screen());
            GameRun.Run("wait 0.5");
            Assert.DoesNotContain("sprite splash ", GameRun.Screen());
            Assert.Contains("tap to start", GameRun.Screen());
        }

        [Fact]
        public void StartLoadsTheSaveAppliesSoundStartsServicesAndShowsTheSplash()
        {
            var dataPath = GameRun.NewDataPath();
            GameRun.InFreshGame(this, nameof(FirstStart), dataPath);
            GameRun.InFreshGame(this, nameof(SecondStart), dataPath);
        }

        [Fact]
        public void AControllerMadeOnFirstUseStartsTheAppOnce()
        {
            if (GameRun.Elsewhere(this)) return;
            // Resets the host and gives it a data path, then asks for the controller without
            // booting.
            Host.Reset();
            Host.PersistentDataPath = GameRun.NewDataPath();
            // A second start of the app would add the level leaderboard again, which throws.
            Assert.NotNull(Alpha.SceneController.Instance);
        }

        // ---- run from the main page

        [Fact]
        public void TapOnMainPageHopsTheHeroAwayThenSlidesToGameplay()
        {
            if (GameRun.Elsewhere(this)) return;
            GameRun.Boot();
            GameRun.Run("wait 3");
            var hero = Object.FindObjectOfType<MainMenuPage>().GetComponentInChildren<Player>();
            float x = hero.transform.position.x;
            // Clearing the list means the jump check sees only sounds played after the tap.
            Host.Sounds.Clear();
            GameRun.Run("tap 320 500", "wait 0.25");
            // A quarter second after the tap the hero is 100 further along x, to one decimal
            // place.
            Assert.Equal(x + 100, hero.transform.position.x, 1);
            Assert.Contains(Host.Sounds, s => s.StartsWith("Audio/Sfx/jump"));
            GameRun.Run("wait 2");
            Assert.NotNull(Object.FindObjectOfType<GamePlay>());
            // After the slide the main page is destroyed, and Gameplay is up with its control.
            Assert.Null(Object.FindObjectOfType<MainMenuPage>());
            Assert.Contains("sprite control ", GameRun.Screen());
        }

        // ---- timed gift

        [Fact]
        public void GiftAfterNinetyMinutesWigglesAndClosingItsDialogAddsTheGift()
        {
            if (GameRun.Elsewhere(this)) return;
            GameRun.Boot();
            GameRun.Run("wait 3");
            // Read at the first start: the gift waits 1 h 30 min from now.
            Assert.Contains("text \"1  29\"", Line(GameRun.Screen(), "Gift/_timeLabel"));
            // Moving the stored start two hours back puts the gift's 90 minutes in the past;
            // visiting Medals and coming back rebuilds the menu so it reads the new time.
            GameData.Instance.LastSessionStartDateTime = DateTime.Now.AddHours(-2).ToString();
            GameRun.Run(MedalsButton, "wait 1", "tap 157 1036", "wait 1");
            Assert.DoesNotContain("_timeLabel", GameRun.Screen());
            var icon = Object.FindObjectOfType<GiftLabel>().transform.Find("gift");
            float turned = 0;
            // Samples the icon's tilt every 0.1 s for 1.5 s and keeps the largest, which must fall
            // between 5 and 25 degrees.
            for (int i = 0; i < 15; i++)
            {
                GameRun.Run("wait 0.1");
                turned = Math.Max(turned, icon.rotation.eulerAngles.z % 360);
            }
            Assert.InRange(turned, 5f, 25f);

            GameRun.Run("wait 2", "tap 50 52", "wait 1");   // off the icon's centre (35,40)
            var dialog = GameRun.Screen();
            Assert.Contains("text \"x3\"", dialog);
            Assert.Contains("text \"BOMB\"", dialog);
            // Closing the dialog stores the gift as booster entry 0, and the -1 defaults make a
            // missing key fail the checks.
            GameRun.Run("tap 320 568", "wait 1");
            Assert.DoesNotContain("text \"BOMB\"", GameRun.Screen());
            var gift = GameData.Instance.Boosters().GetNode("0", false);
            Assert.Equal((int)AbstractObject.ObjectType.Bomb, gift.GetInt32("Type", -1));
            Assert.Equal(3, gift.GetInt32("Count", -1));
            // The tap stored now: the next gift is 1 h 30 min away.
            Assert.True(DateTime.Now - DateTime.Parse(GameData.Instance.LastSessionStartDateTime) < TimeSpan.FromMinutes(1));
        }

        [Fact]
        public void GiftsOtherThanLivesAndSwordsWaitForTheNextRunsBoosterBar()
        {
            if (GameRun.Elsewhere(this)) return;
            GameRun.Boot();
            // A sword gift is added to the sword count at once, while the bomb gift waits for the
            // next run's bar and shows there as one unit with counter 3.
            int swords = GameData.Instance.Swords;
            GameData.Instance.AddGift(AbstractObject.ObjectType.Sword, 3);
            GameData.Instance.AddGift(AbstractObject.ObjectType.Bomb, 3);
            Assert.Equal(swords + 3, GameData.Instance.Swords);
            GameRun.Run("wait 3", "tap 320 500", "wait 2");
            var bomb = GamePlay.Instance.BoosterLoverBar.GetComponentsInChildren<BoosterUnit>().Single();
            Assert.Equal(AbstractObject.ObjectType.Bomb, bomb.Type);
            Assert.Equal(3, bomb.Counter());
        }

        // ---- leaderboard

        class RecordingGameCenter : uxGameCenterManager_NA
        {
            public bool Shown;
            public override void ShowLeaderboards() { Shown = true; }
        }

        [Fact]
        public void LeaderboardButtonReachesTheGameCenterManager()
        {
            if (GameRun.Elsewhere(this)) return;
            GameRun.Boot();
            GameRun.Run("wait 3");
            // The game booted with the NA manager; it is destroyed and replaced by a recorder
            // under the same name, and the leaderboard button's call lands on the recorder.
            Assert.IsType<uxGameCenterManager_NA>(uxGameCenterManager.Instance);
            Object.DestroyImmediate(uxGameCenterManager.Instance);
            var recorder = new GameObject("uxGameCenterManager").AddComponent<RecordingGameCenter>();
            GameRun.Run("tap 128 1036", "wait 1");
            Assert.True(recorder.Shown);
            Assert.Contains("tap to start", GameRun.Screen());
        }

        // ---- medals

        [Fact]
        public void MedalsPageShowsBestScoreAndEarnedMedalsAndBackReturns()
        {
            if (GameRun.Elsewhere(this)) return;
            GameRun.Boot();
            // BestLevel 11 shows as score 12; medal 1, earned three times, shows a count, while
            // medal 5, earned once, shows none.
            GameData.Instance.BestLevel = 11;
            Medals.Instance().Items[0] = 3;
            Medals.Instance().Items[4] = 1;
            GameRun.Run("wait 3", MedalsButton, "wait 1");
            var page = GameRun.Screen();
            Assert.Contains("text \"MEDALS\"", page);
            Assert.Contains("text \"12\"", Line(page, "_scoreLabel"));
            Assert.Contains("sprite medal_1 ", Line(page, "/medal_1 "));
            Assert.Contains("text \"3\"", Line(page, "/medal_1/countLabel"));
            Assert.Contains("sprite medal_5 ", Line(page, "/medal_5 "));
            Assert.Null(Line(page, "/medal_5/countLabel"));
            Assert.Equal(7, page.Split('\n').Count(l => l.Contains("sprite medal_trace_")));

            // The tap at (157,1036) is the page's back button and returns to the menu.
            GameRun.Run("tap 157 1036", "wait 1");
            Assert.Contains("tap to start", GameRun.Screen());
        }

        // ---- skins

        [Fact]
        public void ChosenUnlockedSkinIsTheHeroInMenuAndPlayLockedOneIsNotChosen()
        {
            if (GameRun.Elsewhere(this)) return;
            GameRun.Boot();
            GameData.Instance.BestLevel = 6;    // score 7: Color mage (7) unlocked, Pirate (10) not
            GameRun.Run("wait 3");
            // The skins button carries a mark before the page is visited and has lost it by the
            // time the menu returns.
            Assert.Contains("SkinsButton/exclamation", GameRun.Screen());
            GameRun.Run(SkinsButton, "wait 1");
            var page = GameRun.Screen();
            Assert.Contains("text \"Your character\"", Line(page, "MenuPage/Header "));
            Assert.Equal(8, page.Split('\n').Count(l => l.Contains("/SkinTitle ")));
            Assert.Null(Line(page, "Color mage/_unlockString"));
            Assert.Contains("text \"will be unlocked at score 10\"", Line(page, "Pirate/_unlockString"));
            Assert.Contains("sprite Pirate_locked ", Line(page, "Pirate/icon"));
            Assert.False(GameData.Instance.IsUnlockedSkin);

            // A tap at x = 500 makes Color mage current, and the next tap, onto the locked Pirate,
            // leaves Default current; the tap at x = 140 goes back to Color mage.
            GameRun.Run("tap 500 568", "wait 1.5");
            Assert.Equal((int)PlayerSkin.SkinType.ColorMage, GameData.Instance.CurrentSkin);
            GameRun.Run("tap 500 568", "wait 1.5");
            Assert.Equal((int)PlayerSkin.SkinType.Default, GameData.Instance.CurrentSkin);
            GameRun.Run("tap 140 568", "wait 1.5");
            Assert.Equal((int)PlayerSkin.SkinType.ColorMage, GameData.Instance.CurrentSkin);

            // Back returns to the menu, which now shows the ColorMage hero, and play uses the same
            // skin.
            GameRun.Run("tap 25 1036", "wait 1");
            var menu = GameRun.Screen();
            Assert.Contains("SceneRoot/MenuPage/ColorMage(Clone)/", menu);
            Assert.DoesNotContain("SkinsButton/exclamation", menu);
            GameRun.Run("tap 320 500", "wait 2");
            Assert.Equal("ColorMage(Clone)", GamePlay.Instance.Player.name);
        }

        // ---- options

        public void ToggleSoundAndMusicOff(string dataPath)
        {
            GameRun.Boot(dataPath);
            // Taps the sound button and then the music button; both show as off and both mutes are
            // on.
            GameRun.Run("wait 3", OptionsButton, "wait 1", "tap 256 590", "tap 384 590", "wait 0.5");
            var dialog = GameRun.Screen();
            Assert.Contains("sprite button_off ", Line(dialog, "Options/SoundButton "));
            Assert.Contains("sprite button_off ", Line(dialog, "Options/MusicButton "));
            Assert.True(SoundManager.Instance.MuteSfx);
            Assert.True(SoundManager.Instance.MuteMusic);
            // Closes the dialog and pauses the app, which saves the choices for the restart.
            GameRun.Run("tap 521 786", "wait 1", "pause");
        }

        public void RestartWithSoundAndMusicOff(string dataPath)
        {
            GameRun.Boot(dataPath);
            // The restart applies both saved mutes during boot, before the menu opens.
            Assert.True(SoundManager.Instance.MuteSfx);
            Assert.True(SoundManager.Instance.MuteMusic);
            GameRun.Run("wait 3", OptionsButton, "wait 1");
            var dialog = GameRun.Screen();
            Assert.Contains("sprite button_off ", Line(dialog, "Options/SoundButton "));
            Assert.Contains("sprite button_off ", Line(dialog, "Options/MusicButton "));
            // Turning sound back on clears the sfx mute and sets the saved flag.
            GameRun.Run("tap 256 590");
            Assert.False(SoundManager.Instance.MuteSfx);
            Assert.True(GameData.Instance.SfxEnabled);
        }

        [Fact]
        public void SoundAndMusicChoicesAreKeptAcrossARestart()
        {
            var dataPath = GameRun.NewDataPath();
            GameRun.InFreshGame(this, nameof(ToggleSoundAndMusicOff), dataPath);
            GameRun.InFreshGame(this, nameof(RestartWithSoundAndMusicOff), dataPath);
        }

        [Fact]
        public void RestorePurchaseFailsThroughTheProjectsBillingAndBackWaitsForIt()
        {
            if (GameRun.Elsewhere(this)) return;
            GameRun.Boot();
            // Restore is tapped, then back is pressed at once while it waits; the dialog stays up
            // with its waiting mark.
            GameRun.Run("wait 3", OptionsButton, "wait 1", "tap 320 370", "back", "wait 0.5");
            var dialog = GameRun.Screen();
            Assert.Contains("Options/ResumeButton/Waiting", dialog);
            // After 5 s the restore has failed and no piggy bank was granted, and back now closes
            // the dialog.
            GameRun.Run("wait 5");
            Assert.Contains("text \"FAILED\"", Line(GameRun.Screen(), "Options/ResumeButton/Label"));
            Assert.False(GameData.Instance.HasPiggy);
            GameRun.Run("back", "wait 1");
            Assert.DoesNotContain("modalCamera", GameRun.Screen());
        }

        // ---- back key

        [Fact]
        public void BackClosesTheTopDialogAndReturnsFromMedalsAndSkinsPages()
        {
            if (GameRun.Elsewhere(this)) return;
            GameRun.Boot();
            // Back closes the options dialog and shows the menu again.
            GameRun.Run("wait 3", OptionsButton, "wait 1", "back", "wait 1");
            var menu = GameRun.Screen();
            Assert.DoesNotContain("modalCamera", menu);
            Assert.Contains("tap to start", menu);

            // A press while the page slides in is ignored.
            GameRun.Run(MedalsButton, "back", "wait 1");
            Assert.Contains("text \"MEDALS\"", GameRun.Screen());
            // Once the page has slid in, back returns to the menu; the skins page is left the same
            // way.
            GameRun.Run("back", "wait 1");
            Assert.Contains("tap to start", GameRun.Screen());
            GameRun.Run(SkinsButton, "wait 1", "back", "wait 1");
            Assert.Contains("tap to start", GameRun.Screen());
            Assert.DoesNotContain("SkinTitle", GameRun.Screen());
        }

        // ---- seasonal event, and reminder times under a fake clock (outside the event)

        /// <summary>
        /// Runs the built start (Example.dll) under faketime at the given local time with the
        /// commands on its standard input; returns what it printed.
        /// </summary>
        static string RunAt(string time, string dataPath, params string[] commands)
        {
            // faketime runs dotnet Example.dll with the data path, under the given clock time.
            var start = new ProcessStartInfo("faketime")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            foreach (var arg in new[] { time, "dotnet", Path.Combine(AppContext.BaseDirectory, "Example.dll"), dataPath })
                start.ArgumentList.Add(arg);
            using (var game = Process.Start(start))
            {
                // Reading the output starts before any input is written, so a full output pipe
                // cannot stall the child while the test waits for it.
                var output = game.StandardOutput.ReadToEndAsync();
                // Commands go one per line and end with quit so the start exits; closing the input
                // marks the end.
                game.StandardInput.Write(string.Join("\n", commands) + "\nquit\n");
                game.StandardInput.Close();
                // Fails if the child has not exited after two minutes.
                Assert.True(game.WaitForExit(120000), "the start did not end");
                return output.Result;
            }
        }

        public void SaveCloverCount(string dataPath)
        {
            GameRun.Boot(dataPath);
            // Saved here so NoSeasonalEventToday boots with clovers already in the save.
            GameData.Instance.AddonsObjects = 54;
            GameData.Instance.SaveToFile();
        }

        public void NoSeasonalEventToday(string dataPath)
        {
            GameRun.Boot(dataPath);
            GameRun.Run("wait 3");
            var menu = GameRun.Screen();
            Assert.DoesNotContain("St. Patrick's Day", menu);
            // Today the menu and play show the default hero and none of the event's items.
            Assert.Contains("SceneRoot/MenuPage/Player(Clone)/", menu);
            GameRun.Run("tap 320 500", "wait 2");
            var play = GameRun.Screen();
            Assert.Contains("/Player(Clone)/Body/_spriteDown ", play);
            Assert.DoesNotContain("Lepricon", menu + play);
            Assert.DoesNotContain("clover counter", play);
        }

        [Fact]
        public void SeasonalEventStaysBehindItsDateCheckToday()
        {
            // The event runs from February 28 to April 1 only; clovers saved do not open it.
            var dataPath = GameRun.NewDataPath();
            GameRun.InFreshGame(this, nameof(SaveCloverCount), dataPath);
            GameRun.InFreshGame(this, nameof(NoSeasonalEventToday), dataPath);
        }

        [Theory]
        [InlineData("2016-05-10 17:59:30", "2016-05-10 18:00")]
        [InlineData("2016-05-10 18:00:00", "2016-05-11 18:00")]
        public void ReminderIsForTheNextSixPm(string time, string remindAt)
        {
            // Pauses the built start one second in and reads the reminder line from its log: at
            // 17:59:30 it is set for six that day, and at six exactly it moves to the next day.
            var log = RunAt(time, GameRun.NewDataPath(), "wait 1", "pause");
            Assert.Contains("LocalNotifications: scheduled 'idle' at " + remindAt + ": Hey! Come back to the tower!", log);
        }

        // ---- reminder

        public void PauseAndResume(string dataPath)
        {
            GameRun.Boot(dataPath);
            GameRun.Run("wait 3");
            // The coins set here are saved by the pause and read again by StartAgain.
            GameData.Instance.Coins = 7;
            // A badge of 1 lets resume show it cleared to 0.
            LocalNotifications.Instance.ApplicationIconBadgeNumber = 1;
            GameRun.Run("pause");
            // Pause schedules exactly one reminder, idle, at six in the evening within the next
            // day.
            var idle = LocalNotifications.Instance.Scheduled.Single();
            Assert.Equal("idle", idle.Id);
            Assert.StartsWith("Hey! Come back to the tower!", idle.Message);
            Assert.Equal(new TimeSpan(18, 0, 0), idle.Time.TimeOfDay);
            Assert.InRange(idle.Time - DateTime.Now, TimeSpan.Zero, TimeSpan.FromDays(1));

            // Resume cancels the scheduled reminder.
            GameRun.Run("resume");
            Assert.Empty(LocalNotifications.Instance.Scheduled);
            Assert.Equal(0, LocalNotifications.Instance.ApplicationIconBadgeNumber);
        }

        public void StartAgain(string dataPath)
        {
            GameRun.Boot(dataPath);
            Assert.Equal(7, GameData.Instance.Coins);
        }

        [Fact]
        public void PauseSchedulesTheReminderAndSavesResumeCancelsItAndClearsTheBadge()
        {
            var dataPath = GameRun.NewDataPath();
            GameRun.InFreshGame(this, nameof(PauseAndResume), dataPath);
            GameRun.InFreshGame(this, nameof(StartAgain), dataPath);
        }
    }
}
