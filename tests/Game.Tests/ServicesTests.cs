/*
 * Exercises the game's online services through the StandIn host. Each test starts the world and
 * maps the events and assets host names to a MailEventServer and a FileServer on local ports. It
 * then advances frames and checks what the servers received, what settings and MailEventQueue
 * hold, what Analytics recorded and what the screen shows. The Managers singletons, the queue,
 * PlayerPrefs and StandIn.Hosts are shared state. So a test can remap hosts mid-run to go offline
 * and back, and a Start with keepData checks what survives a restart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BoxIsland.MailEventAPI;
using Host;
using Servers;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Mail events, e-mail subscription, analytics and downloads, against stand-in servers started here.</summary>
    public class ServicesTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so every test gets
        /// its own pair of servers. They listen on ports that were free when asked for, and files
        /// come from the Downloads folder beside the test binaries.
        /// </summary>
        readonly MailEventServer _mail = new MailEventServer(LocalServer.FreePort());
        readonly FileServer _files = new FileServer(LocalServer.FreePort(), Path.Combine(AppContext.BaseDirectory, "Downloads"));
        /// <summary>
        /// Both shortcuts are read anew on each access rather than cached, so after a restart they
        /// return whatever the singletons hold then.
        /// </summary>
        static ISettingsManager Settings => Managers.SettingsManager;
        static MailEventQueue Queue => MailEventQueue.Instance;

        public void Dispose() { _mail.Dispose(); _files.Dispose(); }

        /// <summary>Starts the game as the host does with the servers mapped (or none: offline); keepData is a restart.</summary>
        void Start(bool online = true, bool keepData = false)
        {
            World.Start("Empty", keepData);
            if (online) { StandIn.Hosts["events.example"] = _mail.Url; StandIn.Hosts["assets.example"] = _files.Url; }
            StandIn.LoadScene(Program.FirstScene);
            // Running frames after the first scene loads lets start-up work, such as creating the
            // mail-event user, finish before a test checks it.
            StandIn.Run(3, Commands.FrameTime);
        }

        static void RunUntil(Func<bool> done, float seconds = 30)
        {
            // Advances in 0.1 steps until the condition holds or the budget runs out (30 by
            // default, so up to 300 frames). It then asserts, so a stalled wait fails the test
            // instead of hanging it.
            for (float t = 0; t < seconds && !done(); t += 0.1f) StandIn.Frame(0.1f);
            Assert.True(done());
        }

        static void Flush()
        {
            var done = false;
            // The flush is a coroutine on the scene controller, so it only moves on as frames run.
            // Its completion callback sets the flag that RunUntil polls.
            SceneController.Instance.StartCoroutine(Managers.MailEventManager.FlushEventQueue(() => done = true));
            RunUntil(() => done);
        }

        static EventRequest Event(int type) =>
            new EventRequest { EventID = Guid.NewGuid().ToString("N"), EventType = type, EventData = new Dictionary<string, object>() };

        /// <summary>
        /// Points both host names at a port that was free when asked for and has no server on it,
        /// so requests get no HTTP answer.
        /// </summary>
        static void Offline() => StandIn.Hosts["events.example"] = StandIn.Hosts["assets.example"] = "http://localhost:" + LocalServer.FreePort();

        /// <summary>
        /// Groups the recorded analytics by event name and keeps the last payload of each, so an
        /// event sent more than once reads as its latest.
        /// </summary>
        static Dictionary<string, IDictionary<string, object>> Sent() => Analytics.Events.GroupBy(e => e.Key).ToDictionary(g => g.Key, g => g.Last().Value);

        [Fact]
        public void EventsAreSentOldestFirstByAUserCreatedOnceAndKept()
        {
            Start();
            // Start-up registered exactly one user on the server and stored that user's ID and key
            // in settings.
            Assert.Equal(_mail.Users.Keys.Single(), Settings.MailEventAPIUserID);
            Assert.Equal(_mail.Users.Values.Single(), Settings.MailEventAPIUserKey);
            Assert.Contains("UnifiedUserID", Sent().Keys);

            Managers.GameEditionManager.ChangeActiveEdition(GameEdition.BoxIsland, 0);
            Managers.UserProfileManager.CreateProfile(AvatarType.Blue, "Ann");
            Managers.EventManager.AnalyticsSender.CustomAnalyticsEnabled = true;
            Managers.EventManager.SendStats();
            Managers.EventManager.AchievementUnlocked(AchivementType.JUNIOR_CODER);
            RunUntil(() => Queue.EventCount == 0);
            // The three calls produce event types 10, 11 and 1, which reach the server in that
            // order, each tagged with the active profile ID.
            Assert.Equal(new[] { 10, 11, 1 }, _mail.Events.Select(e => (int)e["EventType"]));
            Assert.All(_mail.Events, e => Assert.Equal(Managers.UserProfileManager.ProfileID, (string)e["ProfileID"]));
            // The achievement event carries the achievement's enum value in its data.
            Assert.Equal((int)AchivementType.JUNIOR_CODER, (int)_mail.Events[2]["EventData"]["Achievement"]);

            Start(keepData: true);
            // The restart creates no second user, and its last request to the server is a
            // successful GET of the stored user.
            Assert.Single(_mail.Users);
            Assert.StartsWith("GET /api/user 200", _mail.Received.Last());
        }

        [Fact]
        public void FlushRenewsRejectedCredentialsDropsMalformedEventsAndStopsOffline()
        {
            Start();
            // A forged key makes the server reject the stored credentials.
            Settings.MailEventAPIUserKey = "forged";
            Queue.EventAppend(Event(3));
            Queue.EventAppend(Event(2));
            // The flush registers a new user and saves its key, then sends the queue. Type 3 is
            // refused as malformed and dropped, type 2 is delivered, and the queue ends empty.
            Flush();
            Assert.Equal(2, _mail.Users.Count);
            Assert.Equal(_mail.Users[Settings.MailEventAPIUserID], Settings.MailEventAPIUserKey);
            Assert.Equal(new[] { 2 }, _mail.Events.Select(e => (int)e["EventType"]));
            Assert.Equal(0, Queue.EventCount);
            // The rejection is reported to analytics together with the server's status code.
            Assert.Equal("code_400", Sent()["MailEventValidationError"]["RetrunCodeStr"]);

            var id = Settings.MailEventAPIUserID;
            Offline();
            Queue.EventAppend(Event(10));
            Queue.EventAppend(Event(11));
            // With no server answering, the flush leaves both events queued and the user ID
            // unchanged. It reports code 0, since no status came back.
            Flush();
            Assert.Equal(2, Queue.EventCount);
            Assert.Equal(id, Settings.MailEventAPIUserID);
            Assert.Equal("code_0", Sent()["MailEventValidationError"]["RetrunCodeStr"]);
        }

        [Fact]
        public void QueueKeepsOrderAcrossARestartAndDropsEventsPastItsCap()
        {
            Start(online: false);
            Queue.EventAppend(Event(1));
            Queue.EventAppend(Event(2));
            // Both events were stored while offline and are reloaded by the restart.
            Start(online: false, keepData: true);
            Assert.Equal(2, Queue.EventCount);
            // The queue is first in, first out: EventPop returns the oldest event, and EventPeek
            // reads the next one without removing it. Popping an empty queue gives null.
            Assert.Equal(1, Queue.EventPop().EventType);
            Assert.Equal(2, Queue.EventPeek().EventType);
            Assert.Equal(2, Queue.EventPop().EventType);
            Assert.Null(Queue.EventPop());

            Managers.UserProfileManager.CreateProfile(AvatarType.Blue, "Ann");
            // Ten thousand and one events are written straight under the StoredEvents key. After
            // GenerateEvent the queue still reports that many, so the DEBUG event raised at that
            // size is not added.
            PlayerPrefs.SetString("StoredEvents", Newtonsoft.Json.JsonConvert.SerializeObject(Enumerable.Range(0, 10001).Select(i => Event(0))));
            Managers.MailEventManager.GenerateEvent(APIEventType.DEBUG, new StarStatsEventData());
            Assert.Equal(10001, Queue.EventCount);
        }

        [Fact]
        public void EmailSubscriptionShowsEachAnswerAndRemembersANewAddress()
        {
            Start();
            // Reaching the subscription window takes opening settings and the parents area, then
            // holding the lock button for 2.6 seconds.
            World.Do("click Settings", "click ParentsButton", "hold LockButton 2.6", "click SubscribeButton");
            var window = Commands.Find("EmailWindow").GetComponent<EmailWindow>();
            // Types an address, presses register, waits for the reply, and returns the single
            // warning or success text that is active. Single also fails the test if none or
            // several are shown.
            Func<string, Text> answer = address =>
            {
                World.Do("type EmailInput " + address, "click RegisterButton", "wait 2.5");
                var shown = new[] { window.InvaliEmailWarning, window.AlreadyRegisteredWarning, window.NetWorkErrorWarning, window.RegisterSuccess };
                return shown.Single(t => t.gameObject.activeSelf);
            };

            Offline();
            // With no server answering, a well-formed address gets the network error.
            Assert.Same(window.NetWorkErrorWarning, answer("ann@example.org"));
            // Restoring only the events host is enough for the later answers to come from the
            // server.
            StandIn.Hosts["events.example"] = _mail.Url;
            // An address without an @ is refused as invalid.
            Assert.Same(window.InvaliEmailWarning, answer("ann.example.org"));
            _mail.Emails.Add("bob@example.org");
            // An address the server already lists gets the already-registered warning and is not
            // saved in settings.
            Assert.Same(window.AlreadyRegisteredWarning, answer("bob@example.org"));
            Assert.Empty(Settings.RegisteredEmails);
            // A new address succeeds and is added to the server's list.
            Assert.Same(window.RegisterSuccess, answer("ann@example.org"));
            Assert.Contains("ann@example.org", _mail.Emails);
            Settings.RegisterEmail("ann@example.org");
            Settings.RegisterEmail("Ann@example.org");
            // Settings keep addresses that differ only in letter case as separate entries.
            Assert.Equal(new[] { "ann@example.org", "Ann@example.org" }, Settings.RegisteredEmails);
        }

        [Fact]
        public void AnalyticsEventsCarryTheDataOfRunsLevelsPurchasesAndLanguage()
        {
            Start();
            var profiles = Managers.UserProfileManager;
            // Edition index 0 puts the Age6-8 suffix on the event names below.
            Managers.GameEditionManager.ChangeActiveEdition(GameEdition.HourOfCode, 0);
            profiles.CreateProfile(AvatarType.Blue, "Ann");
            profiles.ActivateProfile(AvatarType.Blue, GameEdition.HourOfCode, 0);
            var events = Managers.EventManager;
            // The second simulation supplies the latest payload: the started level 4, then 3, 5
            // and false. Per-level event names pad the level to three digits, as in 004.
            events.LevelStarts(4);
            events.LogSimulation(1, 6, true);
            events.LogSimulation(3, 5, false);
            var sent = Sent();
            Assert.Equal(new object[] { 4, 3, 5, false }, sent["Simulation_HourOfCode_Age6-8"].Values);
            Assert.Equal("Level_004", sent["LevelComplete_HourOfCode_Age6-8"]["LevelName"]);
            Assert.Equal(5, sent["LevelComplete_004_HourOfCode_Age6-8"]["Tokens"]);
            // The three-star event records that this was no retry, and its per-level variant
            // carries three fields.
            Assert.Equal(false, sent["ThreeStars_HourOfCode_Age6-8"]["IsRetry"]);
            Assert.Equal(3, sent["ThreeStars_004_HourOfCode_Age6-8"].Count);

            // Twenty levels get a star under index 0 and five under index 1. The purchase
            // therefore reports 5 stars for the active Age9_11 group and 20 in a separate Age6_8
            // event.
            for (int level = 1; level <= 20; level++) profiles.SetStars(level, 1);
            Managers.GameEditionManager.ChangeActiveEdition(GameEdition.HourOfCode, 1);
            profiles.ActivateProfile(AvatarType.Blue, GameEdition.HourOfCode, 1);
            for (int level = 1; level <= 5; level++) profiles.SetStars(level, 1);
            events.LogIAPPurchaseSuccess("tier2", IAPLevelTier.Tier2);
            sent = Sent();
            Assert.Equal(new object[] { "tier2", "Tier2", 25 }, sent["IAPPurchaseSuccess"].Values);
            Assert.Equal(5, sent["PurchaseAfterHourOfCode"]["HourOfCode_Stars_Age9_11"]);
            Assert.Equal(20, sent["PurchaseAfterHourOfCode_Age6_8"]["HourOfCode_Stars"]);

            Settings.Language = Language.German;
            // Changing the language sends the new language first and the previous one second.
            Assert.Equal(new object[] { "German", "English" }, Sent()["LanguageSelected"].Values);
        }

        [Fact]
        public void AStoryVideoMissingLocallyIsDownloadedAndPlayedOrItsErrorShownWhileTheHostIsDown()
        {
            // The end story is one that the streaming assets lack.
            var local = Path.Combine(Application.streamingAssetsPath, "StoryEnd.mp4");
            // The console is captured to catch the PlayFullScreenMovie line. The local end video
            // is moved aside so the game has to fetch it, and finally puts both back.
            var played = new StringWriter();
            var console = Console.Out;
            if (File.Exists(local)) File.Move(local, local + ".away", true);
            try
            {
                Start();
                Managers.GameEditionManager.ChangeActiveEdition(GameEdition.BoxIsland, 0);
                Managers.UserProfileManager.CreateProfile(AvatarType.Blue, "Ann");
                Offline();
                // Offline, the download fails: the localized error text appears and the animator's
                // Show flag is set.
                SceneController.LoadStoryPart(StoryPart.End);
                StandIn.Run(3);
                var error = SceneController.Instance.GetComponentInChildren<DownloadScreenUI>().ErrorText;
                Assert.Equal(Managers.LanguageManager.GetTextValue("DownloadScreenDownloadErrorText"), error.text);
                Assert.True(error.GetComponent<Animator>().GetBool("Show"));
                // After the error the game moves on to the credits and still marks the end story
                // as seen.
                StandIn.Run(6);
                Assert.Equal("Credits", Application.loadedLevelName);
                Assert.True(Managers.UserProfileManager.HasSeenStoryEnd);

                // With the file server mapped again, a second attempt downloads the video and
                // plays it.
                StandIn.Hosts["assets.example"] = _files.Url;
                Console.SetOut(played);
                SceneController.LoadStoryPart(StoryPart.End);
                StandIn.Run(4);
            }
            finally
            {
                Console.SetOut(console);
                if (File.Exists(local + ".away")) File.Move(local + ".away", local, true);
            }
            var video = Path.Combine(Application.persistentDataPath, "StoryEnd.mp4");
            // The copy in persistent data matches the served file byte for byte and is played from
            // that path. The file server saw one successful request, because the offline attempt
            // never reached it.
            Assert.Equal(File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Downloads/bundles/videos/storyparts/StoryEnd.mp4")), File.ReadAllBytes(video));
            Assert.Contains("PlayFullScreenMovie: " + video, played.ToString());
            Assert.StartsWith("GET /bundles/videos/storyparts/StoryEnd.mp4 200", _files.Received.Single());
        }

        [Fact]
        public void EnvironmentsComeFromResourcesForSdFromTheirBundleOtherwiseAndFallBackToTheOtherVariant()
        {
            Start();
            var downloads = SceneController.Instance.GetComponent<DownloadController>();
            // Starts LoadEnvironment as a coroutine and runs half a unit of time. Returns the
            // first active asset-bundle variant, or null when the load failed.
            Func<EnvironmentType, string> load = environment =>
            {
                SceneController.Instance.StartCoroutine(downloads.LoadEnvironment(environment));
                StandIn.Run(0.5f);
                return downloads.IsSuccess ? AssetBundles.AssetBundleManager.ActiveVariants[0] : null;
            };
            // Matches on the start of each transform's name, so suffixes added to instance names
            // do not matter.
            Func<string, bool> shown = name => UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name.StartsWith(name));

            // The cave loads as sd, and its environment object appears.
            Assert.Equal("sd", load(EnvironmentType.OasisCave));
            Assert.True(shown("OasisCaveEnvironment"));
            Settings.SetSelectedVariantFor(EnvironmentType.OasisWaterfall, "hd");
            // Even with hd selected, the waterfall still loads as sd.
            Assert.Equal("sd", load(EnvironmentType.OasisWaterfall));
            // Registering a prefab under the bundle's asset path lets the hd variant load from its
            // bundle, seen through the object named ForestLightBundle.
            StandIn.Prefab("forest_light_environment/ForestLightEnvironment", () => new GameObject("ForestLightBundle"));
            Settings.SetSelectedVariantFor(EnvironmentType.ForestLight, "hd");
            Assert.Equal("hd", load(EnvironmentType.ForestLight));
            Assert.True(shown("ForestLightBundle"));
            StandIn.Prefab("Environments/ForestDarkEnvironment", () => new GameObject("NoEnvironment").transform); // not a GameObject: none
            // A failed load makes the helper return null, and the controller reports
            // FailedToDownload.
            Assert.Null(load(EnvironmentType.ForestDark));
            Assert.Equal(DownloadController.Results.FailedToDownload, downloads.Result);

            // A measured frame rate picks the variant when the same environment comes again.
            downloads._lastFpsMesurement = 40;
            // With 40 measured, the forest loads as hd.
            Assert.Equal("hd", load(EnvironmentType.ForestLight));
            downloads._lastFpsMesurement = 20;
            // With 20 measured, the forest drops to sd and saves sd as its selection, without
            // turning on downscaling yet.
            Assert.Equal("sd", load(EnvironmentType.ForestLight));
            Assert.Equal("sd", Settings.GetSelectedVariantFor(EnvironmentType.ForestLight));
            Assert.False(Settings.GetIsDownScaleResoultionFor(EnvironmentType.ForestLight));
            // Loading again at 20, with sd already selected, is what turns downscaling on.
            Assert.Equal("sd", load(EnvironmentType.ForestLight));
            Assert.True(Settings.GetIsDownScaleResoultionFor(EnvironmentType.ForestLight));
        }

        [Fact]
        public void AFrameRateUnder15LowersTheResolutionOfTheEnvironment()
        {
            Start();
            StandIn.SetScreen(2048, 1536, 400);
            var downloads = SceneController.Instance.GetComponent<DownloadController>();
            SceneController.Instance.StartCoroutine(downloads.LoadEnvironment(EnvironmentType.OasisCave));
            // Eleven units of 1/30 frames measure about 30 fps, inside 15 to 40, and leave the
            // width alone.
            StandIn.Run(11, 1f / 30);
            Assert.InRange(downloads._lastFpsMesurement, 15, 40);
            Assert.Equal(2048, Screen.width);
            // With 0.1 frames the rate falls to about 10, below 15. Downscaling is then set for
            // the cave, and the screen halves to 1024 x 768, which is 200 dpi for a 400 dpi
            // screen.
            StandIn.Run(11, 0.1f);
            Assert.True(downloads._lastFpsMesurement < 15);
            Assert.True(Settings.GetIsDownScaleResoultionFor(EnvironmentType.OasisCave));
            Assert.Equal(new[] { 1024, 768 }, new[] { Screen.width, Screen.height });
        }

        [Fact]
        public void DownScaleAimsAt200DpiAtMostByHalfOnceAndRestores()
        {
            Start();
            var resolution = Managers.ResolutionManager;
            // Each case sets a 1000 x 800 screen at one density and downscales twice, showing that
            // a second call shrinks no further. At 160 dpi the width stays 1000. At 300 it becomes
            // 1000 x 200 / 300 = 666. At 1000 it stops at half, 500, rather than going down to
            // 200.
            foreach (var (dpi, width) in new[] { (160f, 1000), (300f, 666), (1000f, 500) })
            {
                StandIn.SetScreen(1000, 800, dpi);
                resolution.DownScaleResolution();
                resolution.DownScaleResolution();
                Assert.Equal(width, Screen.width);
                // SetFullResolution puts the width back to 1000 each time.
                resolution.SetFullResolution();
                Assert.Equal(1000, Screen.width);
            }
        }
    }
}
