/*
 * Each fact drives the game with scripted taps and waits through GameRun, then checks the screen
 * dump, the log, the played sounds and GameData once a run has ended on the Result page. Screen
 * lines have the form "path (x,y,z) text …" or "path (x,y,z) sprite …", so assertions match on
 * those substrings. Facts that run in place return early when GameRun.Elsewhere is true; the
 * others pass a named non-fact method and its arguments to GameRun.InFreshGame, one call per case.
 * PaidStore stands in for the in-app store: it answers price requests at once and answers every
 * purchase with its Answer field.
 */
using System.Linq;
using ralnoBex.Ads;
using ralnoBex.InAppPurchases;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Result page after a game over, TRY AGAIN with its offers, SHARE,
    /// the bundle and piggy offers, the rewarded video button and the in-app purchase buttons.
    /// </summary>
    public class ResultTests
    {
        /// <summary>
        /// The tap points match the dumped positions of their targets: the bundleButton is at
        /// (615,50), the InAppOfferButton at (320,540), and the TRY AGAIN and SHARE labels sit 10
        /// pixels below their taps.
        /// </summary>
        const string TryAgain = "tap 320 150", Share = "tap 320 300", BundleIcon = "tap 615 50";
        const string OfferButton = "tap 320 540", CloseOffer = "tap 531 898";

        /// <summary>Boots, plays to maxLevel, then loses the last life below level 3 and waits for the page.</summary>
        static void DieToResult(int sessions, int maxLevel = 6, int best = 0)
        {
            // The counters are set only after boot, so the values the game loaded at startup don't
            // override them.
            GameRun.BootToGameplay();
            GameData.Instance.Sessions = sessions;
            GameData.Instance.BestLevel = best;
            // CurrentLevel is raised to maxLevel first and then lowered to 2, but the page still
            // reports maxLevel + 1 (7 for the default 6, see
            // GameOverShowsTheResultPageAndResetsTheRun). Level 2 keeps the death below level 3,
            // where no revive offer stops the slide to the Result page.
            GameData.Instance.CurrentLevel = maxLevel;
            GameData.Instance.CurrentLevel = 2;
            // With one life left, LostLife is the final loss and ends the run.
            GameData.Instance.Lifes = 1;
            GamePlay.Instance.Player.LostLife();
            GameRun.Run("wait 10");
            // Every caller starts from the Result page, so a build failure stops here and not in a
            // later assertion.
            Assert.NotNull(Object.FindObjectOfType<ResultController>());
        }

        static bool InGameplay()
        {
            // Both conditions are needed, because a GamePlay that exists alongside a
            // ResultController still means the Result page is showing.
            return Object.FindObjectOfType<GamePlay>() != null && Object.FindObjectOfType<ResultController>() == null;
        }

        static int Count(string text, string part)
        {
            // Counts lines, not occurrences: a line that contains part twice still counts once.
            return text.Split('\n').Count(l => l.Contains(part));
        }

        [Fact]
        public void GameOverShowsTheResultPageAndResetsTheRun()
        {
            if (GameRun.Elsewhere(this)) return;
            DieToResult(0, 6);
            var page = GameRun.Screen();

            // With Sessions at 0 and ads still on, the game over shows exactly one interstitial.
            Assert.Equal(1, GameRun.Log.Count(l => l == "Ads: showed Interstitial"));
            // The game over raises Sessions by one, from 0 to 1. Every later use of DieToResult(n)
            // therefore reaches the page with n + 1 sessions.
            Assert.Equal(1, GameData.Instance.Sessions);
            Assert.Contains("ResultPage/LevelLabel (100,666,0) text \"7\"", page);
            // The counter loop sound plays six times for maxLevel 6.
            Assert.Equal(6, Host.Sounds.Count(s => s == "Audio/Sfx/UI/ui_counter_loop"));
            Assert.Contains("ResultPage/bestLabel", page);
            Assert.Contains("Audio/Sfx/UI/ui_best", Host.Sounds);
            // BestLevel was 0, so 6 is a new best: the best label, the best sound and the stored
            // value all follow from that.
            Assert.Equal(6, GameData.Instance.BestLevel);
            Assert.Contains("sprite medal_1 ", page);
            // This run earns medal_1 and is counted in Items[0]. Compare index 8 for medal_9 in
            // MedalIsCappedAtNine.
            Assert.Equal(1, Medals.Instance().Items[0]);
            Assert.Contains("TryAgainButton/Label (320,140,-0.02) text \"TRY AGAIN\"", page);
            Assert.Contains("ShareButton/Label (320,290,-0.02) text \"SHARE\"", page);
            Assert.Contains("ShareButton/Icon", page);
            Assert.Contains("_boosterBundl/bundleButton", page);
            // The run is reset to its starting counters: 2 lives, 1 sword, 0 coins and levels at
            // 0. Gifts below measures against the same baseline.
            Assert.Equal(2, GameData.Instance.Lifes);
            Assert.Equal(1, GameData.Instance.Swords);
            Assert.Equal(0, GameData.Instance.Coins);
            Assert.Equal(0, GameData.Instance.CurrentLevel);
            Assert.Equal(0, GameData.Instance.MaxLevel);
        }

        /// <summary>
        /// Run only through InFreshGame, with maxLevel 3 and best 10. Because the best is above the
        /// reached level, the best is unchanged, no best label or sound appears, no medal is drawn
        /// and no medal is counted. The level label still reads maxLevel + 1, which is 4.
        /// </summary>
        public void NoBestAndNoMedal(int maxLevel, int best)
        {
            DieToResult(0, maxLevel, best);
            var page = GameRun.Screen();
            Assert.Contains("LevelLabel (100,666,0) text \"" + (maxLevel + 1) + "\"", page);
            Assert.DoesNotContain("bestLabel", page);
            Assert.DoesNotContain("Audio/Sfx/UI/ui_best", Host.Sounds);
            Assert.Equal(best, GameData.Instance.BestLevel);
            Assert.DoesNotContain("medal_", page);
            Assert.Equal(0, Medals.Instance().Items.Sum());
        }

        public void MedalIsCappedAtNine()
        {
            // maxLevel 60 still draws medal_9 and counts it in Items[8], the highest medal shown.
            DieToResult(0, 60);
            Assert.Contains("sprite medal_9 ", GameRun.Screen());
            Assert.Equal(1, Medals.Instance().Items[8]);
        }

        public void NoInterstitialOnceAdsAreOff()
        {
            GameRun.BootToGameplay();
            // AdsDisabled is set before the death, so the game over skips the interstitial. Die is
            // used here, without first dropping to one life.
            GameData.Instance.AdsDisabled = true;
            GamePlay.Instance.Player.Die();
            GameRun.Run("wait 6");
            Assert.NotNull(Object.FindObjectOfType<ResultController>());
            Assert.DoesNotContain("Ads: showed Interstitial", GameRun.Log);
        }

        [Fact]
        public void BestMedalAndInterstitialFollowTheirRules()
        {
            // Each call runs the named method in a fresh game, passing the trailing values as its
            // arguments.
            GameRun.InFreshGame(this, nameof(NoBestAndNoMedal), 3, 10);
            GameRun.InFreshGame(this, nameof(MedalIsCappedAtNine));
            GameRun.InFreshGame(this, nameof(NoInterstitialOnceAdsAreOff));
        }

        public void SkinBadge(int maxLevel, int best, bool badge)
        {
            // The skin flag is cleared after boot, so the badge can only come from this game over.
            GameRun.BootToGameplay();
            GameData.Instance.IsUnlockedSkin = false;
            DieToResultHere(maxLevel, best);
            Assert.Equal(badge, GameData.Instance.IsUnlockedSkin);
            Assert.Equal(badge, GameRun.Screen().Contains("SkinsButton/exclamation"));
            // In every case the best is below maxLevel, so maxLevel always becomes the new best.
            // MaxLevel is reset to 0 either way, even when no skin remains to unlock.
            Assert.Equal(maxLevel, GameData.Instance.BestLevel);
            Assert.Contains("TryAgainButton", GameRun.Screen());
            Assert.Equal(0, GameData.Instance.MaxLevel);
        }

        /// <summary>
        /// Unlike DieToResult, this leaves Sessions and Lifes as they are, calls Die directly and
        /// does not assert on the page.
        /// </summary>
        static void DieToResultHere(int maxLevel, int best)
        {
            GameData.Instance.BestLevel = best;
            GameData.Instance.CurrentLevel = maxLevel;
            GamePlay.Instance.Player.Die();
            GameRun.Run("wait 10");
        }

        [Fact]
        public void NewBestSetsTheNewSkinBadgeOnReachingTheShownRequiredLevel()
        {
            // Color mage needs shown level 7 (index 6); Pirate shown 10; Dragon knight, the last, shown 40.
            GameRun.InFreshGame(this, nameof(SkinBadge), 6, 0, true);
            // Shown level 6 is one short of Color mage's 7, so no badge is set.
            GameRun.InFreshGame(this, nameof(SkinBadge), 5, 0, false);
            // All skins unlocked: the page still builds and resets the run.
            GameRun.InFreshGame(this, nameof(SkinBadge), 45, 39, false);
        }

        // TRY AGAIN and the sale offers

        public void TryAgainAfter(int sessions, bool piggy, bool bundle, bool rated, string offer)
        {
            // The flags are set after the death but before TRY AGAIN, so the offer choice reads
            // them at the tap. A null offer means gameplay should start with no modal at all.
            DieToResult(sessions);
            GameData.Instance.HasPiggy = piggy;
            GameData.Instance.BoosterBandleBoughted = bundle;
            GameData.Instance.IsRated = rated;
            GameRun.Run(TryAgain, "wait 1");
            var shown = GameRun.Screen();
            if (offer == null)
            {
                // A modal camera clone on screen means some offer is open.
                Assert.DoesNotContain("modalCamera(Clone)/", shown);
                GameRun.Run("wait 2");
                Assert.True(InGameplay());
                return;
            }
            Assert.Contains("modalCamera(Clone)/" + offer + "/Title (320,730,-1.2) text \"" + offer + "\"", shown);
            // Every sale offer carries the SALE badge, while RATE US does not.
            Assert.Equal(offer != "RATE US", shown.Contains(offer + "/Sale/Text (105,932,-0.2) text \"SALE\""));
            Assert.False(InGameplay());
            // Closing any offer goes on to gameplay without rating and leaves HasPiggy as it was
            // set.
            GameRun.Run(CloseOffer, "wait 2");
            Assert.True(InGameplay());
            Assert.False(GameData.Instance.IsRated);
            Assert.Equal(piggy, GameData.Instance.HasPiggy);
        }

        [Fact]
        public void TryAgainShowsTheOfferTheSessionCountCallsForThenGoesToGameplay()
        {
            if (GameRun.Elsewhere(this)) return;
            // At one session, TRY AGAIN goes straight to gameplay.
            DieToResult(0);
            GameRun.Run(TryAgain, "wait 2");
            Assert.True(InGameplay());
            Assert.DoesNotContain("modalCamera(Clone)/", GameRun.Screen());

            // Session counts reach the page one higher: 4→5 gives POWERFUL BOX! unless the bundle
            // is bought, 9→10 gives PIGGY BANK unless a piggy is owned, 7→8 gives RATE US unless
            // rated, and 5→6 gives nothing.
            GameRun.InFreshGame(this, nameof(TryAgainAfter), 4, false, false, false, "POWERFUL BOX!");
            GameRun.InFreshGame(this, nameof(TryAgainAfter), 4, false, true, false, null);
            GameRun.InFreshGame(this, nameof(TryAgainAfter), 9, false, false, false, "PIGGY BANK");
            GameRun.InFreshGame(this, nameof(TryAgainAfter), 9, true, false, false, null);
            GameRun.InFreshGame(this, nameof(TryAgainAfter), 7, false, false, false, "RATE US");
            GameRun.InFreshGame(this, nameof(TryAgainAfter), 7, false, false, true, null);
            GameRun.InFreshGame(this, nameof(TryAgainAfter), 5, false, false, false, null);
        }

        [Fact]
        public void AcceptingRateItOpensTheReviewPage()
        {
            if (GameRun.Elsewhere(this)) return;
            // Two sessions become three at the page, and that count brings up RATE US (checked
            // next).
            DieToResult(2);
            GameRun.Run(TryAgain, "wait 1");
            Assert.Contains("RATE US/ButtonOne/Label (320,530,-1.02) text \"RATE\"", GameRun.Screen());
            // The offer button here is RATE. Pressing it marks the game rated, logs the review URL
            // being opened and goes on to gameplay.
            GameRun.Run(OfferButton, "wait 2");
            Assert.True(GameData.Instance.IsRated);
            Assert.Contains("OpenURL " + uxAssembly.Instance.GetRateAndReviewUrl(), GameRun.Log);
            Assert.True(InGameplay());
        }

        // SHARE

        static int Gifts()
        {
            // Counts gifts above the reset baseline: booster bar entries, plus lives above 2, plus
            // swords above 1. A null booster list counts as none. For example, one extra bomb with
            // 2 lives and 1 sword gives 1 + 0 + 0 = 1.
            var bar = GameData.Instance.Boosters();
            return (bar == null ? 0 : bar.Count()) + GameData.Instance.Lifes - 2 + GameData.Instance.Swords - 1;
        }

        [Fact]
        public void FirstShareSendsTheLadderAndGivesARandomBooster()
        {
            if (GameRun.Elsewhere(this)) return;
            DieToResult(0);
            // The first share logs the share with a screenshot and sets IsShared. Its present is
            // granted only when the YOU GOT IT popup is dismissed with the tap at 320 568.
            GameRun.Run(Share, "wait 1");
            Assert.Contains("ShareUtil: share " + uxAssembly.Instance.IxlariaFbUrl + " with a screenshot", GameRun.Log);
            Assert.True(GameData.Instance.IsShared);
            Assert.Equal(1, Count(GameRun.Screen(), "text \"YOU GOT IT\""));
            Assert.Equal(0, Gifts());
            GameRun.Run("tap 320 568", "wait 1");
            Assert.DoesNotContain("YOU GOT IT", GameRun.Screen());
            Assert.Equal(1, Gifts());

            // A second share still logs a share but brings no present.
            GameRun.Run(Share, "wait 1");
            Assert.Equal(2, GameRun.Log.Count(l => l.StartsWith("ShareUtil: share ")));
            Assert.DoesNotContain("YOU GOT IT", GameRun.Screen());

            // The next Result page shows SHARE without the present.
            GameRun.Run(TryAgain, "wait 2");
            // Die on the new run leads back to a Result page, where the SHARE button no longer
            // shows the present icon.
            GamePlay.Instance.Player.Die();
            GameRun.Run("wait 6");
            var page = GameRun.Screen();
            Assert.Contains("ShareButton/Label", page);
            Assert.DoesNotContain("ShareButton/Icon", page);
        }

        // The bundle offer from its icon, without a store

        [Fact]
        public void BundleIconOpensTheBundleOfferWhosePriceReadsNotAvailable()
        {
            if (GameRun.Elsewhere(this)) return;
            DieToResult(0);
            // No PaidStore is installed here, so the price request goes unanswered. While it is
            // pending, the button uses its inactive sprite with three waiting dots.
            GameRun.Run(BundleIcon, "wait 0.5");
            var opening = GameRun.Screen();
            Assert.Contains("POWERFUL BOX!/Title (320,730,-1.2) text \"POWERFUL BOX!\"", opening);
            Assert.Contains("POWERFUL BOX!/Text (320,660,-1.3) text \"21 BOOSTERS!\"", opening);
            // Opened from the icon, the bundle has no SALE badge, unlike the session offer checked
            // in TryAgainAfter.
            Assert.DoesNotContain("POWERFUL BOX!/Sale", opening);
            Assert.Contains("InAppOfferButton (320,540,-1) sprite button_blueInactive", opening);
            Assert.Equal(3, Count(opening, "InAppOfferButton/Waiting/dot"));

            // After five seconds the request gives up and the label reads N/A.
            GameRun.Run("wait 5");
            var answered = GameRun.Screen();
            Assert.Contains("InAppOfferButton/Label (320,530,-1.02) text \"N/A\"", answered);
            Assert.DoesNotContain("Waiting/dot", answered);

            // A press asks for the price again instead of buying.
            GameRun.Run(OfferButton);
            Assert.Equal(3, Count(GameRun.Screen(), "InAppOfferButton/Waiting/dot"));
            GameRun.Run("wait 5");
            Assert.Contains("InAppOfferButton/Label (320,530,-1.02) text \"N/A\"", GameRun.Screen());
            Assert.DoesNotContain("Message/Text", GameRun.Screen());
            Assert.DoesNotContain("Audio/Sfx/UI/ui_purchase", Host.Sounds);
            Assert.False(GameData.Instance.BoosterBandleBoughted);
            Assert.False(GameData.Instance.AdsDisabled);

            // Closing this offer returns to the Result page, not to gameplay as the TRY AGAIN
            // offers do.
            GameRun.Run(CloseOffer, "wait 1");
            Assert.DoesNotContain("POWERFUL BOX!", GameRun.Screen());
            Assert.NotNull(Object.FindObjectOfType<ResultController>());
        }

        // With a store that only the tests stand in

        [Fact]
        public void BoughtBundleIsGrantedAtTheNextGameplayStart()
        {
            if (GameRun.Elsewhere(this)) return;
            DieToResult(0);
            // The store is installed after the page is reached but before the offer opens. The
            // bundle id has no _sale suffix, so PaidStore prices it at $1.99.
            PaidStore.Install();
            GameRun.Run(BundleIcon, "wait 1");
            Assert.Contains("InAppOfferButton/Label (320,530,-1.02) text \"$1.99\"", GameRun.Screen());
            // With Answer at Ok, the purchase closes the offer, plays both purchase sounds, sets
            // the bundle and no-ads flags, empties the interstitial cycle and fades the bundle
            // icon to alpha 0.
            GameRun.Run(OfferButton, "wait 1");
            Assert.DoesNotContain("POWERFUL BOX!", GameRun.Screen());
            Assert.Contains("Audio/Sfx/bonus_buy", Host.Sounds);
            Assert.Contains("Audio/Sfx/UI/ui_purchase", Host.Sounds);
            Assert.True(GameData.Instance.BoosterBandleBoughted);
            Assert.True(GameData.Instance.AdsDisabled);
            Assert.Empty(AdMediator.Instance.GetEntriesCycle(AdTypes.Interstitial));
            Assert.Contains("bundleButton (615,50,-10) sprite boostersBundle (1,1,1,0)", GameRun.Screen());

            // The bundle is granted when gameplay starts and its flag is cleared: lives go from 2
            // to 4, swords from 1 to 3, and five booster bar counters read 2.
            GameRun.Run(TryAgain, "wait 2");
            Assert.True(InGameplay());
            Assert.False(GameData.Instance.BoosterBandleBoughted);
            Assert.Equal(4, GameData.Instance.Lifes);
            Assert.Equal(3, GameData.Instance.Swords);
            Assert.Equal(5, GameRun.Screen().Split('\n').Count(l => l.Contains("SceneRoot/BoosterBar/") && l.Contains("/Counter") && l.Contains("text \"2\"")));
        }

        [Fact]
        public void BoughtPiggySaleTurnsAdsOffAndGivesAHundredCoins()
        {
            if (GameRun.Elsewhere(this)) return;
            // Nine sessions become ten, which brings up PIGGY BANK. Its sale id ends in _sale, so
            // the store shows $0.99 against an old price of $1.99.
            DieToResult(9);
            PaidStore.Install();
            GameRun.Run(TryAgain, "wait 1");
            var offer = GameRun.Screen();
            Assert.Contains("PIGGY BANK/InAppOfferButton/Label (320,530,-1.02) text \"$0.99\"", offer);
            Assert.Contains("PIGGY BANK/InAppOfferButton/OldPrice (225,590,-1.5) text \"$1.99\"", offer);
            GameRun.Run(OfferButton, "wait 2");
            Assert.True(GameData.Instance.HasPiggy);
            Assert.True(GameData.Instance.AdsDisabled);
            Assert.True(InGameplay());
            // The coins are not paid at purchase; they arrive through YOU GOT IT popups, dismissed
            // at most twice here, for a total of 100.
            Assert.Equal(0, GameData.Instance.Coins);
            for (int i = 0; i < 2 && GameRun.Screen().Contains("YOU GOT IT"); i++)
                GameRun.Run("tap 320 568", "wait 1");
            Assert.Equal(100, GameData.Instance.Coins);
        }

        [Fact]
        public void FailedPurchaseSlidesInTheRedBanner()
        {
            if (GameRun.Elsewhere(this)) return;
            DieToResult(0);
            // A Failed answer shows the red banner and returns the button to its active sprite,
            // with no flags changed. The banner is gone five seconds later.
            PaidStore.Install().Answer = IapResultCodes.Failed;
            GameRun.Run(BundleIcon, "wait 1", OfferButton, "wait 1");
            var shown = GameRun.Screen();
            Assert.Contains("Message/Text (320,1096,-1.1) text \"It is not possible to fulfill the request. Please try again later.\"", shown);
            Assert.Contains("POWERFUL BOX!/InAppOfferButton (320,540,-1) sprite button_blue ", shown);
            Assert.False(GameData.Instance.BoosterBandleBoughted);
            Assert.False(GameData.Instance.AdsDisabled);
            GameRun.Run("wait 5");
            Assert.DoesNotContain("Message/", GameRun.Screen());
        }

        [Fact]
        public void VideoButtonWaitsForAnAdThenPlaysItAndClosesAsPositive()
        {
            if (GameRun.Elsewhere(this)) return;
            GameRun.BootToGameplay();
            // The list from GetEntriesCycle is emptied in place, with a copy kept, so no rewarded
            // network is available when FREE is first tapped.
            var rewarded = AdMediator.Instance.GetEntriesCycle(AdTypes.Rewarded);
            var networks = rewarded.ToList();
            rewarded.Clear();
            // Level 3 with the last life lost brings up the revive offer, whose FREE button is at
            // 320 594.
            GameData.Instance.CurrentLevel = 3;
            GameData.Instance.Lifes = 1;
            GamePlay.Instance.Player.LostLife();
            GameRun.Run("wait 2", "tap 320 594", "wait 1");
            var waiting = GameRun.Screen();
            Assert.Contains("VideoOfferButton (320,594,-1) sprite button_greenInactive", waiting);
            Assert.Equal(3, Count(waiting, "VideoOfferButton/Waiting/dot"));
            Assert.DoesNotContain("Ads: showed Rewarded", GameRun.Log);
            Assert.Equal(0, GameData.Instance.Lifes);

            // Putting the networks back lets the waiting button find an ad within 1.1 s, after
            // which it reads FREE.
            foreach (var n in networks)
                rewarded.Add(n);
            GameRun.Run("wait 1.1");
            var ready = GameRun.Screen();
            Assert.Contains("VideoOfferButton/Label (320,584,-1.02) text \"FREE\"", ready);
            Assert.DoesNotContain("Waiting/dot", ready);
            // Watching the ad revives the hero with one life, closes the offer, and leaves sound
            // effects unmuted and touch enabled.
            GameRun.Run("tap 320 594", "wait 1");
            Assert.Contains("Ads: showed Rewarded", GameRun.Log);
            Assert.DoesNotContain("revive your hero", GameRun.Screen());
            Assert.Equal(1, GameData.Instance.Lifes);
            Assert.False(SoundManager.Instance.MuteSfx);
            Assert.True(Alpha.SceneController.Instance.TouchEnabled);
        }
    }

    /// <summary>A paid store for tests only: prices known at once, purchases answered with Answer.</summary>
    class PaidStore : uxIapManager
    {
        /// <summary>
        /// The result code given to every purchase, Ok unless a test sets it.
        /// </summary>
        public IapResultCodes Answer = IapResultCodes.Ok;

        public static PaidStore Install()
        {
            // The inherited static _instance is cleared first so that the new component replaces
            // any store created earlier. StartSdk is then called on it, and the store is returned
            // so callers can set Answer.
            _instance = null;
            var store = new GameObject("PaidStore").AddComponent<PaidStore>();
            store.StartSdk();
            return store;
        }

        /// <summary>
        /// The native and SDK hooks do nothing. Payments are always allowed, so every purchase
        /// reaches PurchaseProductImpl.
        /// </summary>
        protected override void CreateNativeInstance() { }
        protected override void DestroyNativeInstance() { }
        protected override void StartSdkImpl() { }
        protected override bool CanMakePaymentImpl { get { return true; } }
        protected override void AddVerifierImpl(uxIapVerifier verifier) { }
        protected override void RestorePurchasesImpl(IapEventHandler callback) { }

        protected override void PurchaseProductImpl(uxIapProduct product, IapEventHandler callback)
        {
            // Answers synchronously, within the purchase call.
            callback(this, new IapEventArgs(Answer));
        }

        protected override void RequestProductsDataImpl(uxIapProduct[] products, string[] productIds, bool reset, IapEventHandler callback)
        {
            foreach (var p in products)
            {
                // Ids ending in _sale cost $0.99 and all others $1.99. Every product is marked
                // Updated and returned in one Ok callback with the same array.
                p.FormattedPrice = p.Id.EndsWith("_sale") ? "$0.99" : "$1.99";
                p.State = uxIapProductState.Updated;
            }
            var args = new IapEventArgs(IapResultCodes.Ok);
            args.Products = products;
            callback(this, args);
        }
    }
}
