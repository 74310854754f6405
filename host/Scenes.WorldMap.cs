// The world maps ("WorldMap" with its gates and story points, "HourOfCodeWorldMap" with the certificate and funnel
// windows) and the "IAPCanvasPrefab" (the buy window with its tiers, message overlay and parental lock).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Vertical distance between consecutive level buttons. It also sets the scroll content's
        /// height in Map, so 30 levels need at least 300 + 29 * 100 = 3200 units.
        /// </summary>
        const float LevelSpacing = 100;

        /// <summary>
        /// Called from RegisterAll. The names given here must match the names the game loads:
        /// BuildWorldMap loads "IAPCanvasPrefab" through Resources.Load and gets the canvas that
        /// BuildIAPCanvas returns.
        /// </summary>
        static partial void RegisterWorldMap()
        {
            StandIn.Scene("WorldMap", BuildWorldMap);
            StandIn.Scene("HourOfCodeWorldMap", BuildHourOfCodeWorldMap);
            StandIn.Prefab("IAPCanvasPrefab", BuildIAPCanvas);
        }

        #region World maps
        /// <summary>
        /// The island map. On the path to the first level of each later environment: at the forest and the volcano a
        /// story end and the next tier's gate, at the last environment tier 3's gate too, elsewhere a star gate needing
        /// two stars for each level before it. Story points at the first levels of the waterfall and the light forest, where
        /// repeat and if tokens come in (or the next level, if taken).
        /// </summary>
        static void BuildWorldMap()
        {
            var levels = Managers.LevelManager;
            var canvas = Build.Canvas("WorldMapCanvas");
            // Map builds the camera, the scroll content and one button per level. Content and
            // buttons come back as out parameters because the gates and story points below are
            // laid out against the same content and attached to those buttons.
            var map = Map<BoxIslandWorldMap>(canvas.transform, levels.LevelCount, out var content, out var buttons);
            map.StarGatesContainer = Build.Object("StarGates", content);
            // The character starts 90 below level 1's y (level 1 sits at -height / 2 + 150), on
            // the left. The landing site is opposite it on the right, and both construction images
            // share one spot near the content's top.
            map.GreenBoxCharacter = (RectTransform)Build.Ui("GreenBoxCharacter", content, -300, -content.sizeDelta.y / 2 + 60, 60, 60, typeof(Image)).transform;
            map.LandingSite = Build.Ui("LandingSite", content, 300, -content.sizeDelta.y / 2 + 60, 80, 80);
            map.BeforeConstruction = Build.Ui("BeforeConstruction", content, -300, content.sizeDelta.y / 2 - 60, 80, 80, typeof(Image)).GetComponent<Image>();
            map.ConstructionSite = Build.Ui("ConstructionSite", content, -300, content.sizeDelta.y / 2 - 60, 80, 80, typeof(Image)).GetComponent<Image>();

            // One list per button, so every level ends up with a waypoint array, empty when
            // nothing stands before it. The lines below index this by level, which is why every
            // level used here is first checked to lie within the buttons' range.
            var waypoints = buttons.ToDictionary(b => b.LevelNumber, b => new List<Waypoint>());
            var stories = new Dictionary<int, StoryPart>();
            // Raised before each gate is made, so gates take the tiers after Tier0 one by one in
            // order of start level. The OrderBy below keeps that order along the path.
            var tier = IAPLevelTier.Tier0;
            // Level 1 is left out because a waypoint sits between the previous level and its own,
            // and level 1 has no previous level. Environments starting beyond the last button are
            // dropped too.
            foreach (var environment in levels.LevelEnvironments.Where(e => e.StartLevel > 1 && e.StartLevel <= buttons.Length).OrderBy(e => e.StartLevel))
            {
                var level = environment.StartLevel;
                var type = environment.Environment;
                // For example, a volcano beginning at level 31 gets a ForestEnd story point, while
                // any other environment starting at level 11 gets a star gate needing 2 * 10 = 20
                // stars.
                if (type == EnvironmentType.ForestLight || type == EnvironmentType.VolcanoBeginning)
                    stories[level] = type == EnvironmentType.ForestLight ? StoryPart.OasisEnd : StoryPart.ForestEnd;
                else
                    waypoints[level].Add(StarGate(map.StarGatesContainer.transform, content, level, 2 * (level - 1)));
                // At this point the stories dictionary holds only story ends from this loop, so
                // the check means a story end was just set here. VolcanoEnd also went through the
                // star-gate branch, so its level gets the star gate first and then the tier gate.
                if (stories.ContainsKey(level) || type == EnvironmentType.VolcanoEnd)
                {
                    // Parented straight to content, whereas star gates go under
                    // StarGatesContainer; both are positioned from content's size.
                    var gate = Waypoint<IAPGateWaypoint>(content, content, level, "IAPGate" + level);
                    gate.GateTier = ++tier;
                    waypoints[level].Add(gate);
                }
            }
            // Repeat goes to the first level of OasisWaterfall and Conditional to the first of
            // ForestLight. The while loop slides past levels that already have a story: if
            // ForestLight starts at 21, which holds OasisEnd, Conditional lands on 22. First
            // throws if no environment of that type exists.
            foreach (var story in new[] { StoryPart.Repeat, StoryPart.Conditional })
            {
                var level = levels.LevelEnvironments.First(e => e.Environment == (story == StoryPart.Repeat ? EnvironmentType.OasisWaterfall : EnvironmentType.ForestLight)).StartLevel;
                while (stories.ContainsKey(level)) level++;
                // A level slid past the last button, or level 1, gets no story point.
                if (level > 1 && level <= buttons.Length) stories[level] = story;
            }
            // Inserted at index 0 so each story point comes ahead of that level's gates in the
            // button's waypoint array.
            foreach (var story in stories)
                waypoints[story.Key].Insert(0, Build.Set(Waypoint<StoryWaypoint>(content, content, story.Key, "Story" + story.Value), "StoryPart", story.Value));
            // Replaces the empty array Map gave each button.
            foreach (var button in buttons) Build.Set(button, "_waypoints", waypoints[button.LevelNumber].ToArray());

            map.FlyingStars = FlyingStars(canvas.transform);
            var container = Build.Ui("ButtonsContainer", canvas.transform, 0, 0, Screen.width, Screen.height);
            // The play and story play buttons sit on the same spot. The story button has no action
            // here and starts hidden, as does the buy button.
            map.PlayButton = Build.Button("PlayButton", container.transform, map.PlayCurrent, 420, -330, "Play");
            map.StoryPlayButton = Build.Button("StoryPlayButton", container.transform, null, 420, -330, "Story");
            map.StoryPlayButton.gameObject.SetActive(false);
            map.OpenPurchaseWindowButton = Build.Button("OpenPurchaseWindowButton", container.transform, map.OpenIAPWindow, 420, 330, "Buy levels");
            map.OpenPurchaseWindowButton.gameObject.SetActive(false);
            map.StoryEndButton = Build.Ui("StoryEndButton", container.transform, -420, 330, 120, 40, typeof(Image), typeof(StoryButton)).GetComponent<StoryButton>();
            Build.Text("Text", map.StoryEndButton.transform, "The end story");
            map.ButtonsContainer = container;
            // Works only after RegisterWorldMap has registered this name.
            map.IAPCanvasPrefab = Resources.Load<GameObject>("IAPCanvasPrefab");
        }

        /// <summary>The Hour of Code map of the chosen age: its levels, the certificate window and the funnel window.</summary>
        static void BuildHourOfCodeWorldMap()
        {
            var canvas = Build.Canvas("HourOfCodeCanvas");
            // This map has no gates or story points, so the content and buttons are discarded and
            // every button keeps the empty waypoint array from Map.
            var map = Map<HourOfCodeWorldMap>(canvas.transform, Managers.LevelManager.LevelCount, out _, out _);
            map.PlayButton = Build.Button("PlayButton", canvas.transform, map.PlayCurrent, 420, -330, "Play");

            var certificate = Build.Ui("Certificate", canvas.transform, 0, 0, Screen.width, Screen.height, typeof(Image)).AddComponent<HourOfCodeCertificateWindow>();
            certificate.GetComponent<Image>().enabled = false;
            certificate.CertificateWindow = Build.Panel("CertificateWindow", certificate.transform, "OnScreen", 600, 400);
            var panel = certificate.CertificateWindow.transform;
            certificate.CertificateBadge = Build.Ui("CertificateBadge", panel, 0, 100, 100, 100, typeof(Animator)).GetComponent<Animator>();
            Build.Text("Title", panel, "Hour of Code certificate", 0, 160);
            Build.Button("CertificateButton", panel, certificate.CertificateButtonPressed, 0, 0, "Get the certificate");
            Build.Button("FacebookButton", panel, certificate.FacebookButtonPressed, -150, -100, "Facebook");
            Build.Button("TwitterButton", panel, certificate.TwitterButtonPressed, 150, -100, "Twitter");
            Build.Button("CertificateCloseButton", panel, certificate.CloseWindow, 250, 170, "X");
            map.CertificateWindow = certificate;

            // Build.Panel returns the panel's Animator, which the funnel uses as its enter-screen
            // animator. The funnel component sits on that same object, so Content becomes a child
            // of the panel.
            var funnelPanel = Build.Panel("FunnelWindow", canvas.transform, "OnScreen", 600, 400);
            var funnel = funnelPanel.gameObject.AddComponent<HourOfCodeFunnelWindow>();
            funnel.EnterScreenAnimator = funnelPanel;
            funnel.Content = (RectTransform)Build.Ui("Content", funnel.transform, 0, 0, 600, 400).transform;
            Build.Text("Title", funnel.Content, "Get the full game", 0, 160);
            Build.Button("GetFullVersionButton", funnel.Content, funnel.GetFullVersion, 0, 0, "Get it");
            Build.Button("FunnelCloseButton", funnel.Content, funnel.CloseWindow, 250, 170, "X");
            // Clicking the corner button calls OpenedByCorenerButton, given here, and also
            // OpenWindow, added on the next line.
            var corner = Build.Button("FullVersionButton", canvas.transform, funnel.OpenedByCorenerButton, 420, 330, "Full game");
            corner.onClick.AddListener(funnel.OpenWindow);
            // One lock window is shared by the certificate window and the funnel window.
            certificate.ParentalLockWindow = funnel.ParentalLockWindow = LockWindow(canvas.transform, "LockWindow");
        }

        /// <summary>
        /// A map on a scroll rect over a path of level buttons 1..count zigzagging upwards, with the hero, and a main
        /// camera that listens for the map's sounds.
        /// </summary>
        static T Map<T>(Transform canvas, int count, out RectTransform content, out LevelButton[] buttons) where T : AWorldMapController
        {
            // Tagged MainCamera so Camera.main finds it. The listener is its child, so map sounds
            // are heard from the camera's place.
            var camera = Build.Object("Main Camera", null, typeof(Camera));
            camera.tag = "MainCamera";
            Build.Object("AudioListener", camera.transform, typeof(AudioListener));

            var go = Build.Ui("WorldMap", canvas, 0, 0, Screen.width, Screen.height, typeof(ScrollRect), typeof(T));
            var scroll = go.GetComponent<ScrollRect>();
            // The height is the larger of screen height + 100 and 300 + (count - 1) *
            // LevelSpacing, so the content is always at least 100 taller than the screen. On a
            // screen 768 high, 3 levels give 868 and 30 levels give 3200.
            content = scroll.content = (RectTransform)Build.Ui("Content", go.transform, 0, 0, Screen.width, Math.Max(Screen.height + 100, 300 + (count - 1) * LevelSpacing)).transform;
            var map = go.GetComponent<T>();
            // Each array holds four sprites indexed by star count, 0 to 3.
            map.UnlockedButtonBackgrounds = Sprites("unlocked");
            map.UnlockedButtonBackgroundsBlue = Sprites("unlocked blue");
            map.UnlockedButtonBackgroundsRed = Sprites("unlocked red");
            map.SelectedButtonBackgrounds = Sprites("selected");
            // One locked sprite is shared by every button.
            var locked = new Sprite { name = "locked" };
            buttons = new LevelButton[count];
            // Levels are numbered from 1 but stored at i - 1, so buttons[n - 1] is level n; a
            // count of 0 gives an empty array.
            for (int i = 1; i <= count; i++)
            {
                var position = LevelPosition(content, i);
                var button = Build.Ui("Level" + i, content, position.x, position.y, 70, 70, typeof(Image), typeof(LevelButton)).GetComponent<LevelButton>();
                // Private fields are set by name through Build.Set, so these strings must match
                // the LevelButton field names.
                Build.Set(button, "_levelNumber", i);
                // The anchor sits 45 above the button's centre.
                Build.Set(button, "_characterAnchor", (RectTransform)Build.Ui("CharacterAnchor", button.transform, 0, 45, 10, 10).transform);
                Build.Set(button, "_waypoints", new Waypoint[0]);
                button.LockedBackground = locked;
                Build.Text("Number", button.transform, i.ToString());
                buttons[i - 1] = button;
            }
            // The idle and jump images share the hero's spot, and only idle starts shown.
            map.PlayerCharacter = (RectTransform)Build.Ui("Hero", content, 0, 0, 50, 50).transform;
            map.PlayerIdle = Build.Ui("HeroIdle", map.PlayerCharacter, 0, 0, 50, 50, typeof(Image));
            map.PlayerIdle.GetComponent<Image>().sprite = new Sprite { name = "hero" };
            map.PlayerJump = Build.Ui("HeroJump", map.PlayerCharacter, 0, 0, 50, 50, typeof(Image), typeof(Animator));
            map.PlayerJump.GetComponent<Image>().sprite = new Sprite { name = "hero jumping" };
            map.PlayerJump.SetActive(false);
            return map;
        }

        static Vector2 LevelPosition(RectTransform content, int level)
        {
            // Odd levels sit on the left at -150 and even ones on the right at 150, each 100
            // higher than the last. With content 3200 high, level 1 is at y -1450 and level 30 at
            // 1450, which is 150 from the top edge.
            return new Vector2(level % 2 == 0 ? 150 : -150, -content.sizeDelta.y / 2 + 150 + (level - 1) * LevelSpacing);
        }

        /// <summary>Backgrounds for 0 to 3 stars.</summary>
        static Sprite[] Sprites(string state)
        {
            // Names run from "state, 0 stars" to "state, 3 stars", so the index equals the star
            // count.
            return Enumerable.Range(0, 4).Select(n => new Sprite { name = state + ", " + n + " stars" }).ToArray();
        }

        /// <summary>A waypoint of the given kind halfway along the path to the level, named after it, with a hidden glow.</summary>
        static T Waypoint<T>(Transform parent, RectTransform content, int level, string name) where T : Waypoint
        {
            // Consecutive levels sit on opposite sides, so the midpoint's x is always 0. Level 11,
            // between (150, y10) and (-150, y11), lands at (0, y10 + 50). Level 1 would read level
            // 0's position, which is why callers pass 2 or more.
            var position = (LevelPosition(content, level - 1) + LevelPosition(content, level)) / 2;
            var waypoint = Build.Ui(name, parent, position.x, position.y, 60, 60, typeof(Image), typeof(Animator), typeof(T)).GetComponent<T>();
            // Story points get no open/closed label; gates show "open" or "closed" from their
            // Animator's Open bool.
            if (!(waypoint is StoryWaypoint)) Label(waypoint.transform, waypoint.GetComponent<Animator>(), "Open", "open", "closed");
            waypoint.GetComponent<Image>().sprite = new Sprite { name = typeof(T).Name };
            waypoint.Glow = Build.Ui("Glow", waypoint.transform, 0, 0, 70, 70, typeof(Image));
            waypoint.Glow.GetComponent<Image>().sprite = new Sprite { name = "glow" };
            waypoint.Glow.SetActive(false);
            return waypoint;
        }

        static StarGateWayPoint StarGate(Transform gates, RectTransform content, int level, int requiredStars)
        {
            var gate = Waypoint<StarGateWayPoint>(gates, content, level, "StarGate" + level);
            // The count passed in from BuildWorldMap, two stars per level before this one.
            gate.RequiredStars = requiredStars;
            gate.FlyToPlace = (RectTransform)Build.Ui("FlyToPlace", gate.transform, 0, 0, 10, 10).transform;
            gate.StarsText = Build.Text("Stars", gate.transform, "", 0, -40);
            // Only lengths are set on these clips: 0.5 s for the wobble and 1 s for the shutter.
            gate.WoobleAnimation = new AnimationClip { length = 0.5f };
            gate.ShutterAnimation = new AnimationClip { length = 1f };
            return gate;
        }

        /// <summary>Three stars (the most a map shows flying at once) with their hit and gate-open sounds.</summary>
        static FlyingStarsController FlyingStars(Transform canvas)
        {
            var flying = Build.Ui("FlyingStars", canvas, 0, 0, 10, 10).AddComponent<FlyingStarsController>();
            // Three stars, each with an inner Movable that carries the image.
            for (int i = 1; i <= 3; i++)
            {
                var star = Build.Ui("FlyingStar" + i, flying.transform, 0, 0, 40, 40).AddComponent<FlyingStar>();
                star.Movable = (RectTransform)Build.Ui("Movable", star.transform, 0, 0, 40, 40).transform;
                star.Star = Build.Ui("Star", star.Movable, 0, 0, 40, 40, typeof(Image)).GetComponent<Image>();
                // Alpha is 0, so each star starts invisible.
                star.Star.color = new Color(1, 1, 1, 0);
            }
            flying.StarHitGateSound = Sound(flying.transform, "StarHitGateSound");
            flying.StargateOpenSound = Sound(flying.transform, "StargateOpenSound");
            return flying;
        }

        static AudioEmitter Sound(Transform parent, string name)
        {
            var emitter = Build.Object(name, parent, typeof(AudioSource)).AddComponent<AudioEmitter>();
            // One clip per emitter, named like it and 0.3 s long.
            emitter.clips = new[] { new AudioClip { name = name, length = 0.3f } };
            return emitter;
        }
        #endregion

        #region Buying tiers
        /// <summary>
        /// The buy window: a tier button with its price per tier, buy and restore, the message overlay (one message
        /// each, the e-mail form after a purchase) and the parental lock in front of the store.
        /// </summary>
        static GameObject BuildIAPCanvas()
        {
            var canvas = Build.Canvas("IAPCanvas", 10);
            // The window's Window field points at its own object.
            var window = Build.Ui("IAPWindow", canvas.transform, 0, 0, 800, 600, typeof(Image)).AddComponent<IAPWindow>();
            window.Window = window.gameObject;
            Build.Text("Title", window.transform, "Unlock more levels", 0, 260);
            window.DoorHighlightBackground = Build.Ui("DoorHighlight", window.transform, 0, 120, 300, 150, typeof(Image)).GetComponent<Image>();
            window.Trailer = Build.Ui("Trailer", window.transform, -250, 120, 200, 150).AddComponent<MMT.MobileMovieTexture>();
            window.StaticTrailerImage = Build.Ui("StaticTrailerImage", window.transform, -250, 120, 200, 150, typeof(Image)).GetComponent<Image>();
            for (int i = 1; i <= 3; i++)
            {
                // Tier buttons sit at x -150, 0 and 150 and get tier values 1, 2 and 3.
                var tier = Build.Ui("Tier" + i, window.transform, -300 + i * 150, -50, 120, 80, typeof(Image), typeof(Animator)).AddComponent<IAPTierButton>();
                tier.Tier = (IAPLevelTier)i;
                tier.HighlightedDoorBackground = new Sprite { name = "door of tier " + i };
                tier.PriceTag = Build.Text("Price", tier.transform, "", 0, -30);
                // Shows "selected" while the Selected bool is on, and nothing otherwise.
                Label(tier.transform, tier.GetComponent<Animator>(), "Selected", "selected", "");
                Build.Text("Name", tier.transform, "Tier " + i, 0, 20);
            }
            Build.Button("BuyButton", window.transform, window.BuySelected, 150, -200, "Buy");
            Build.Button("RestoreButton", window.transform, window.RestorePurchase, -150, -200, "Restore purchases");

            var overlay = Build.Object("IAPOverlay", window.transform, typeof(RectTransform)).AddComponent<IAPOverlay>();
            window.MessageOverlay = overlay;
            // The overlay's exit button closes the whole window, while the dismiss button only
            // hides the overlay.
            overlay.ExitButton = Build.Button("ExitButton", overlay.transform, window.CloseWindow, 370, 270, "X").gameObject;
            overlay.Overlay = Build.Ui("Overlay", overlay.transform, 0, 0, 800, 600, typeof(Image));
            overlay.DismissButton = Build.Button("DismissButton", overlay.Overlay.transform, overlay.Hide, 0, -150, "OK").gameObject;
            overlay.MessageContainer = Build.Ui("Messages", overlay.Overlay.transform, 0, 50, 600, 300);
            // Each message is a panel under MessageContainer with one text, returned as its
            // Animator.
            Func<string, string, Animator> message = (name, text) =>
            {
                var shown = Build.Panel(name, overlay.MessageContainer.transform, "Show", 600, 300);
                Build.Text("Text", shown.transform, text, 0, 60);
                return shown;
            };
            overlay.NoInternetError = message("NoInternetError", "No internet connection");
            overlay.NetworkError = message("NetworkError", "The store could not be reached");
            overlay.Connecting = message("Connecting", "Connecting to the store...");
            overlay.Purchased = message("Purchased", "Thank you! The levels are unlocked");
            overlay.Restored = message("Restored", "Your purchases are restored");
            overlay.AlreadyPurchased = message("AlreadyPurchased", "You already own these levels");
            overlay.PaymentDeclined = message("PaymentDeclined", "The payment was declined");
            overlay.PaymentCanceled = message("PaymentCanceled", "The payment was cancelled");
            overlay.RestoreNothingNew = message("RestoreNothingNew", "Nothing new to restore");
            overlay.NothingToRestore = message("NothingToRestore", "There is nothing to restore");
            overlay.PurchaseWithEmail = message("PurchaseWithEmail", "Thank you! Get news by e-mail:");
            // The e-mail form lives on the purchase-with-e-mail message panel, so it shows with
            // that message. EmailForm is also given the overlay's exit button.
            var email = overlay.PurchaseWithEmail.gameObject.AddComponent<EmailWindow>();
            email.Window = email.gameObject;
            EmailForm(email, overlay.ExitButton.GetComponent<Button>());

            // This canvas gets its own lock window, separate from the one on the Hour of Code map.
            window.ParentalLockWindow = LockWindow(canvas.transform, "IAPLockWindow");
            return canvas.gameObject;
        }

        #endregion

        /// <summary>A text showing what the art would: whether an animator's bool is on.</summary>
        static void Label(Transform parent, Animator animator, string parameter, string on, string off)
        {
            // The text sits 25 below the parent's centre. The label is placed on the text's own
            // object because ArtLabel reads the Text through GetComponent.
            var label = Build.Text("Shows", parent, "", 0, -25).gameObject.AddComponent<ArtLabel>();
            label.Animator = animator;
            label.Parameter = parameter;
            label.On = on;
            label.Off = off;
        }
    }

    /// <summary>Stands in for art that shows an animator's state: each frame its text takes On or Off from a bool.</summary>
    public class ArtLabel : MonoBehaviour
    {
        public Animator Animator;
        public string Parameter, On, Off;

        private void LateUpdate()
        {
            // Runs in LateUpdate, after the frame's Update calls, so the text reflects the bool as
            // it was set that frame.
            GetComponent<Text>().text = Animator.GetBool(Parameter) ? On : Off;
        }
    }
}
