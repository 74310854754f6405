/*
 * Drives the world-map scenes through typed commands and asserts on what they print, on the
 * profile and settings managers, and on the analytics and mail-event queues. Each test begins with
 * Profile, which restarts the world through World.Start and builds a profile with a chosen
 * unlocked level and set of won levels; LoadWorldMap then loads the map and runs commands after a
 * two-second wait. Purchase turns store payment on only while its callback runs, so any other
 * purchase is declined. Statics that outlive a test, such as the purchase-failure event, the
 * console writer and the pending-purchase flag, are restored in finally blocks or reset right
 * after use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BoxIsland.IAP;
using BoxIsland.MailEventAPI;
using BoxIsland.Manager;
using Host;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using Xunit;

namespace Game.Tests
{
    /// <summary>The world maps (levels 1-15 of the shipped data, two stars each: star gates at 6, 11, 15, tier gates at 8, 12, 15), buying tiers, stories.</summary>
    public class WorldMapTests
    {
        /// <summary>
        /// Read through Managers on every use rather than cached, so it follows whatever profile
        /// manager the managers hold after a restart.
        /// </summary>
        static IUserProfileManager Progress => Managers.UserProfileManager;

        /// <summary>A started game with a new profile of the edition that has won the first levels (two stars each) and seen the opening story and the map.</summary>
        static void Profile(int unlocked, int won, GameEdition edition = GameEdition.BoxIsland, int age = 0, int stars = 2)
        {
            World.Start();
            // Lets the starting scene run for two seconds before the edition and profile are
            // changed under it.
            World.Do("wait 2");
            Managers.GameEditionManager.ChangeActiveEdition(edition, age);
            Progress.CreateProfile(AvatarType.Green, "Ann");
            Progress.UnlockedLevel = unlocked;
            // All three story flags start as seen so that loading the map shows the map itself;
            // tests that want a story clear the flags again afterwards.
            Progress.HasSeenStoryBeginning = Progress.HasSeenWorldMap = Progress.HasSeenRepeatStory = true;
            // Levels 1 to won each get the same star count: Profile(6, 5) gives five levels two
            // stars each, ten in all.
            for (int i = 1; i <= won; i++) Progress.SetStars(i, stars);
            // With won 0, Math.Max keeps the selection on level 1; otherwise the last won level is
            // selected, which is why the first test sees Level5 as selected.
            Progress.SelectedLevel = Math.Max(1, won);
        }

        /// <summary>The achievements of a type waiting in the mail-event queue.</summary>
        static int Achieved(AchivementType type)
        {
            // StoredEvents holds the queue as a JSON list, and a missing key reads as an empty
            // list. Events without data or without an Achievement entry are skipped, and
            // Convert.ToInt32 is used because the deserialized entry is not necessarily an int.
            return JsonConvert.DeserializeObject<List<EventRequest>>(PlayerPrefs.GetString("StoredEvents", "[]"))
                .Count(e => e.EventData != null && e.EventData.TryGetValue("Achievement", out var a) && Convert.ToInt32(a) == (int)type);
        }

        static string LoadWorldMap(params string[] commands)
        {
            // Loads the map before waiting; tests that must look at the map mid-animation call
            // SceneController.LoadWorldMap themselves and choose their own waits.
            SceneController.LoadWorldMap();
            return World.Do(new[] { "wait 2" }.Concat(commands).ToArray());
        }

        static T Find<T>(string name) where T : Component => Commands.Find(name).GetComponent<T>();

        static bool HeroOnAnchorOf(string level)
        {
            var anchor = Find<LevelButton>(level).CharacterAnchor;
            // The hero's local position is compared with the anchor's local position plus its
            // parent's, so this assumes the anchor sits one level under a parent in the hero's
            // space; within one unit counts as standing there.
            return (Find<RectTransform>("Hero").localPosition - anchor.localPosition - anchor.parent.localPosition).magnitude < 1;
        }

        static void Purchase(Action buy)
        {
            UnityPurchasing.StorePays = true;
            // StorePays is static, so finally resets it even when buy throws, leaving every later
            // purchase declined again.
            try { buy(); }
            finally { UnityPurchasing.StorePays = false; }
        }

        [Fact]
        public void TheMapShowsEachLevelAndPlaysTheChosenOne()
        {
            Profile(6, 5);
            var shown = LoadWorldMap("show");
            Assert.Contains("Level5 image selected, 2 stars", shown);
            Assert.Contains("Level3 image unlocked, 2 stars", shown);
            Assert.Contains("Level6 image unlocked, 0 stars", shown);
            Assert.Contains("Level7 image locked", shown);
            // Turned back on the way to level 6, past its first waypoint: the hero walks back to level 5.
            World.Do("click Level6", "click Level5", "wait 1");
            Assert.True(HeroOnAnchorOf("Level5"));
            Assert.Contains("HeroIdle", World.Do("show"));

            // The click on locked Level7 comes first; the later click on Level2 still selects that
            // level, walks the hero there and deselects level 5.
            shown = World.Do("click Level7", "click Level2", "wait 1", "show");
            Assert.Contains("Level2 image selected, 2 stars", shown);
            Assert.Contains("Level5 image unlocked, 2 stars", shown);
            Assert.Equal(2, Progress.SelectedLevel);
            Assert.True(HeroOnAnchorOf("Level2"));

            // A second click on the level already selected starts it rather than moving the hero.
            World.Do("click Level2", "wait 3");
            Assert.Equal("OasisCaveLevelScene", Application.loadedLevelName);
            // Every test of the map ends by checking that nothing was recorded in
            // StandIn.Exceptions during the run.
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void NewStarsFlyIntoTheGateAndOpenIt()
        {
            Profile(6, 5);
            // Three of the ten stars held count as new, so after one second the gate shows 10 - 3
            // = 7 of its 10 and level 6 is still out of reach.
            Progress.NewCollectedStars = 3;
            SceneController.LoadWorldMap();
            Assert.Contains("StarGate6/Stars \"7/10\"", World.Do("wait 1", "show"));
            Assert.Equal(5, Find<BoxIslandWorldMap>("WorldMap").MaxReachableLevel);

            // Three more seconds let the new stars arrive: the gate reaches 10/10 and opens, the
            // next gate counts the same 10 toward its 20, and the new-star count drops back to 0.
            var shown = World.Do("wait 3", "show");
            Assert.Contains("StarGate6/Shows \"open\"", shown);
            Assert.Contains("StarGate6/Stars \"10/10\"", shown);
            Assert.Contains("StarGate11/Stars \"10/20\"", shown);
            Assert.Equal(0, Progress.NewCollectedStars);
            Assert.Equal(6, Find<BoxIslandWorldMap>("WorldMap").MaxReachableLevel);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void BuyingATierFailsUnpaidAndOpensTheGateOnceWhenPaid()
        {
            // Seven levels at two stars each clear the star gate at 6, so the tier gate at 8 is
            // the next obstacle.
            Profile(8, 7);
            // Without Purchase the store declines: the payment-declined message shows and the tier
            // stays at Tier0.
            var shown = LoadWorldMap("click Tier1", "click BuyButton", "hold LockButton 3", "show");
            Assert.Contains("Tier1/Price \"$1.99\"", shown);
            Assert.Contains("Messages/PaymentDeclined/Text", shown);
            Assert.Equal(IAPLevelTier.Tier0, Managers.SettingsManager.UnlockedTier);
            Assert.Contains("IAPGate8/Shows \"closed\"", shown);
            // A restore with nothing bought shows the nothing-to-restore message.
            Assert.Contains("Messages/NothingToRestore/Text", World.Do("click DismissButton", "click RestoreButton", "hold LockButton 3", "show"));

            Purchase(() => World.Do("click DismissButton", "click Tier1", "click BuyButton", "hold LockButton 3"));
            Assert.Equal(IAPLevelTier.Tier1, Managers.SettingsManager.UnlockedTier);
            Assert.Contains("Messages/PurchaseWithEmail/Text", World.Do("show"));
            // After the exit the gate opens and the two flags record that its animation has
            // played, so it is expected only once.
            shown = World.Do("click ExitButton", "wait 3", "show");
            Assert.Contains("IAPGate8/Shows \"open\"", shown);
            Assert.True(Managers.SettingsManager.HasSeenTier1GateOpen);
            Assert.False(Managers.SettingsManager.ShouldPlayIAPGateAnimation);
            Assert.Contains("StoryOasisEnd/Glow", shown);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void StoriesPlayOnceWithTheirAchievementThenTheCaveTheMapOrTheCredits()
        {
            Profile(6, 5);
            // Both stories start unseen here, so the first map load plays the beginning story
            // first.
            Progress.HasSeenStoryBeginning = Progress.HasSeenRepeatStory = false;
            // The achievement counts checked at the end are gathered with custom analytics
            // enabled.
            Managers.EventManager.AnalyticsSender.CustomAnalyticsEnabled = true;
            LoadWorldMap("wait 3");
            Assert.True(Progress.HasSeenStoryBeginning);
            Assert.Equal("OasisCaveLevelScene", Application.loadedLevelName);

            // The repeat story played from its button returns to the map, where level 6 is shown
            // unlocked.
            LoadWorldMap("click StoryPlayButton", "wait 5");
            Assert.True(Progress.HasSeenRepeatStory);
            Assert.Equal("WorldMap", Application.loadedLevelName);
            Assert.Contains("Level6 image unlocked", World.Do("show"));

            // A single star on level 15 is enough for the next map load to play the end story and
            // then the credits.
            Progress.SetStars(15, 1);
            LoadWorldMap("wait 2");
            Assert.True(Progress.HasSeenStoryEnd);
            Assert.Equal("Credits", Application.loadedLevelName);
            // Replaying the end story from its button ends in the credits again.
            LoadWorldMap("click StoryEndButton", "wait 4");
            Assert.Equal("Credits", Application.loadedLevelName);
            // Four achievement types, each queued exactly once, even though the end story was
            // shown twice.
            Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { AchivementType.STORY_BEGINNING, AchivementType.STORY_REPEAT, AchivementType.TOOL_REPEAT, AchivementType.STORY_END }.Select(Achieved));
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void WinningTheLastLevelPlaysTheEndStoryAndTheCreditsAtFullVolume()
        {
            Profile(15, 14);
            Progress.HasSeenConditionalStory = Progress.HasSeenOasisStoryEnd = Progress.HasSeenForestStoryEnd = true;
            // Tier3 and the three story flags leave no gate between the hero and level 15.
            Managers.SettingsManager.UnlockedTier = IAPLevelTier.Tier3;
            Progress.SelectedLevel = 15;
            // The typed program wins level 15; Next then leads through the end story to the
            // credits.
            LoadWorldMap("click PlayButton", "wait 5", "type CodeField Forward RepeatUntil(OnBlueTile){Right}Forward", "wait 10", "click NextButton", "wait 8");
            Assert.Equal("Credits", Application.loadedLevelName);
            Assert.True(Progress.HasSeenStoryEnd);
            Assert.Equal(1f, GameObject.Find("SoundController").GetComponent<AudioSource>().volume);
        }

        [Fact]
        public void TheHourOfCodeMapOpensTheCertificateAfterTheLastLevelAndTheFunnel()
        {
            // Nineteen won levels at two stars each make the 38 stars the completion event is
            // expected to carry.
            Profile(20, 19, GameEdition.HourOfCode, 1);
            Progress.SelectedLevel = 20;
            Assert.Contains("Level20 image selected, 0 stars", LoadWorldMap("show"));
            Assert.Equal("HourOfCodeWorldMap", Application.loadedLevelName);
            var shown = World.Do("click PlayButton", "wait 5", "type CodeField Forward", "wait 8", "click ContinueButton", "wait 3", "click NextButton", "wait 6", "show");
            Assert.Contains("Level20 image selected, 1 stars", shown);
            Assert.Contains("CertificateWindow/CertificateButton", shown);
            // Winning the 20th level finishes them all: the event, once, with the stars of the 19 before it.
            Assert.Equal(new object[] { 38 }, Analytics.Events.Where(e => e.Key == "HasCompletedAllLevels_HourOfCode_Age9-11").Select(e => e.Value["TotalStars"]));
            Assert.True(Progress.HasFinishedAllLevels);
            // Opening a link is seen only as an "OpenURL:" line on the console, so the console is
            // swapped for a writer and restored in finally.
            var console = Console.Out;
            var opened = new System.IO.StringWriter();
            Console.SetOut(opened);
            try
            {
                // Holding the lock button for two seconds keeps the lock window up and opens
                // nothing; the three-second hold below gets through and opens the link.
                Assert.Contains("LockWindow/Panel/LockButton", World.Do("click CertificateButton", "hold LockButton 2", "show"));
                Assert.Equal("", opened.ToString());
                Assert.Contains("CertificateWindow/CertificateButton", World.Do("hold LockButton 3", "show"));
                Assert.Contains("OpenURL: https://code.org/api/hour/finish", opened.ToString());
                Assert.DoesNotContain("CertificateWindow/CertificateButton", World.Do("click CertificateCloseButton", "show"));

                // Cleared so the FunnelUsed check below sees only events from the funnel clicks.
                Analytics.Events.Clear();
                World.Do("click FullVersionButton", "click GetFullVersionButton", "hold LockButton 3", "click GetFullVersionButton", "hold LockButton 3");
                // Split yields one more piece than there are matches: two store links give three
                // pieces, so 3 - 1 = 2.
                Assert.Equal(2, opened.ToString().Split("OpenURL: market://details").Length - 1);
            }
            finally { Console.SetOut(console); }
            Assert.Equal(new object[] { true }, Analytics.Events.Where(e => e.Key == "FunnelUsed").Select(e => e.Value["CornerButtonUsed"]));
            Assert.True(Managers.SettingsManager.HasUsedHourOfCodeFunnel);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void TheMapLoadsAfterTheStoriesAndTheCaveAndTheHourOfCodeMapForItsEdition()
        {
            // With nothing won and level 5 unlocked, loading the map is expected to lead to the
            // cave scene.
            Profile(5, 0);
            LoadWorldMap("wait 2");
            Assert.Equal("OasisCaveLevelScene", Application.loadedLevelName);
            Progress.UnlockedLevel = 6;
            LoadWorldMap();
            Assert.Equal("WorldMap", Application.loadedLevelName);
            // Level 15 has a star, but with the beginning story unseen that story plays first and
            // the end story is still not marked seen.
            Progress.SetStars(15, 1);
            Progress.HasSeenStoryBeginning = false;
            LoadWorldMap("wait 2");
            Assert.True(Progress.HasSeenStoryBeginning);
            Assert.False(Progress.HasSeenStoryEnd);

            Managers.GameEditionManager.ChangeActiveEdition(GameEdition.HourOfCode, 0);
            Progress.ActivateProfile(AvatarType.Green, GameEdition.HourOfCode, 0);
            LoadWorldMap();
            Assert.Equal("HourOfCodeWorldMap", Application.loadedLevelName);
            // This flag is static, so it is checked after the edition switch to show a new map
            // load leaves it off.
            Assert.False(HourOfCodeWorldMap.OpenHourOfCodeCertificateWindow);
        }

        [Fact]
        public void TheFurthestReachableLevelStopsBeforeTheFirstGateThatCannotBeCrossed()
        {
            // Won with one star a level: the gate at 6 needs two for each level before it.
            Profile(9, 8, stars: 1);
            // Eight stars from eight levels fall short of the ten the first gate asks for.
            var shown = LoadWorldMap("show");
            Assert.Contains("StarGate6/Shows \"closed\"", shown);
            Assert.Contains("StarGate6/Stars \"8/10\"", shown);
            var map = Find<BoxIslandWorldMap>("WorldMap");
            Func<int> reachable = () => Managers.LevelManager.GetHighestReachableLevel(map.LevelButtons);
            Assert.Equal(5, reachable());
            // With the gate's count forced to 10 the hero can pass it, and the tier gate at 8
            // stops the path at 7 while the tier is Tier0.
            Find<StarGateWayPoint>("StarGate6").SetStars(10);
            Assert.Equal(7, reachable());
            // The unlocked level also caps the result: 6 with level 6 unlocked, 4 with level 4
            // unlocked.
            Progress.UnlockedLevel = 6;
            Assert.Equal(6, reachable());
            Progress.UnlockedLevel = 4;
            Assert.Equal(4, reachable());
            Progress.UnlockedLevel = 9;
            // With Tier1 and the oasis end story seen the path reaches 8; level 9 is reached only
            // after the conditional story is seen as well.
            Managers.SettingsManager.UnlockedTier = IAPLevelTier.Tier1;
            Progress.HasSeenOasisStoryEnd = true;
            Assert.Equal(8, reachable());
            Progress.HasSeenConditionalStory = true;
            Assert.Equal(9, reachable());
        }

        [Fact]
        public void EachStoryPointIsCrossedOnceItsPartIsSeen()
        {
            Profile(1, 0);
            var story = new GameObject("Story").AddComponent<StoryWaypoint>();
            var seen = new Dictionary<StoryPart, Action>
            {
                { StoryPart.Beginning, () => Progress.HasSeenStoryBeginning = true }, { StoryPart.Repeat, () => Progress.HasSeenRepeatStory = true },
                { StoryPart.Conditional, () => Progress.HasSeenConditionalStory = true }, { StoryPart.OasisEnd, () => Progress.HasSeenOasisStoryEnd = true },
                { StoryPart.ForestEnd, () => Progress.HasSeenForestStoryEnd = true }, { StoryPart.End, () => Progress.HasSeenStoryEnd = true },
            };
            // Profile marks these two as seen; clearing them lets the loop check each part
            // starting from unseen.
            Progress.HasSeenStoryBeginning = Progress.HasSeenRepeatStory = false;
            foreach (var part in seen.Keys)
            {
                // Flags set in earlier rounds stay set, so each part is refused even while other
                // parts are already seen.
                story.StoryPart = part;
                Assert.False(story.CanMoveOver());
                seen[part]();
                Assert.True(story.CanMoveOver());
            }
        }

        [Fact]
        public void TheStoreSellsTheStepFromTheOwnedTierAndRefusesWhatIsOwnedOrPending()
        {
            Profile(1, 0);
            var store = SceneController.IAPController;
            var errors = new List<PurchaseError>();
            Action<IAPLevelTier, PurchaseError> failed = (tier, error) => errors.Add(error);
            // The failure event is static, so the handler is removed in finally to keep other
            // tests from feeding this list.
            IAPController.OnPurchaseFail += failed;
            try
            {
                Assert.Equal(new[] { "$1.99", "$1.99", "$1.99" }, store.GetPrices().Values.ToArray());
                // Unpaid, so this only adds PaymentDeclined to the errors.
                store.BuyLevels(IAPLevelTier.Tier2);
                Purchase(() => store.BuyLevels(IAPLevelTier.Tier2));
                Assert.Equal(IAPLevelTier.Tier2, Managers.SettingsManager.UnlockedTier);
                Assert.True(Managers.SettingsManager.ShouldPlayIAPGateAnimation);
                // Prices for the tiers already owned come back empty; only the step to Tier3 still
                // costs.
                Assert.Equal(new[] { "", "", "$1.99" }, store.GetPrices().Values.ToArray());
                // Tier1 is already covered by Tier2, which adds AlreadyPurchased.
                store.BuyLevels(IAPLevelTier.Tier1);
                Purchase(() => store.BuyLevels(IAPLevelTier.Tier3));
                // Each product ID names the step from the owned tier to the bought one, so buying
                // Tier3 while owning Tier2 sells only the last step.
                Assert.Equal(new[] { "is.brinedor.boxes.unlock_tier0_to_tier2", "is.brinedor.boxes.unlock_tier2_to_tier3" },
                    Analytics.Events.Where(e => e.Key == "IAPPurchaseSuccess").Select(e => e.Value["ProductID"]).TakeLast(2));

                var pending = typeof(IAPController).GetField("_isPurchasing", BindingFlags.NonPublic | BindingFlags.Static);
                // The pending flag is set by hand so the next purchase is refused with
                // ExistingPurchasePending, then cleared so the store is left idle.
                pending.SetValue(null, true);
                Managers.SettingsManager.UnlockedTier = IAPLevelTier.Tier0;
                store.BuyLevels(IAPLevelTier.Tier1);
                pending.SetValue(null, false);
                // Each store failure reason is reported as the purchase error of the same name,
                // and the null product is passed along with it.
                foreach (var reason in new[] { PurchaseFailureReason.UserCancelled, PurchaseFailureReason.SignatureInvalid, PurchaseFailureReason.Unknown })
                    store.OnPurchaseFailed(null, reason);
                Assert.Equal(new[] { PurchaseError.PaymentDeclined, PurchaseError.AlreadyPurchased, PurchaseError.ExistingPurchasePending,
                    PurchaseError.UserCancelled, PurchaseError.SignatureInvalid, PurchaseError.Unknown }, errors);
            }
            finally { IAPController.OnPurchaseFail -= failed; }
        }

        [Fact]
        public void TheFullGameProductIsReadAsTier3AndTheFullUnlock()
        {
            Profile(1, 0);
            // Buying the full-game product sets both the full-unlock flag and Tier3.
            Purchase(() => SceneController.IAPController.BuyProductID(IAPController.FULLGAME_UNLOCK_PURCHASE_ID));
            Assert.True(Managers.SettingsManager.HasUnlockedFullUnlockOfEpicCodingAdventure);
            Assert.Equal(IAPLevelTier.Tier3, Managers.SettingsManager.UnlockedTier);
        }
    }
}
