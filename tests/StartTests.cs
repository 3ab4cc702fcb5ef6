using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsSplashThenMainPageAndATapSlidesToGameplay()
        {
            if (GameRun.Elsewhere(this)) return;
            GameRun.Boot();
            GameRun.Run("wait 0.5");
            Assert.Contains("sprite splash ", GameRun.Screen());
            GameRun.Run("wait 3");
            var menu = GameRun.Screen();
            Assert.DoesNotContain("sprite splash ", menu);
            Assert.Contains("tap to start", menu);

            GameRun.Run("tap 320 500", "wait 2");
            Assert.NotNull(Object.FindObjectOfType<GamePlay>());
            Assert.Null(Object.FindObjectOfType<MainMenuController>());
            Assert.Contains("sprite control ", GameRun.Screen());
            Assert.NotNull(GamePlay.Instance.Player);
        }
    }
}
