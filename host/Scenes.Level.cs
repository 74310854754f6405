// The level: the "<EnvironmentType>LevelScene" scenes (camera rig, environment controller), the additive
// "LevelSceneCanvas" (game controller, toolbox, code canvas, buttons, typed code, results, colour picker, tutorials,
// portrait), the "Results" scene, the board prefabs ("BoardAssets/<enum type>/<value>"), the environment prefabs
// ("Environments/<Env>Environment") and the token prefabs; with small stand-ins for the clips and layout they need.
using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using Assets.Code;
using Assets.Code.Board.Objects.Enemy;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Boxes.Condition;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Every value of the enum, in declaration order. One array serves the scene and
        /// environment prefab registrations, the camera points, the portrait lights, the colour
        /// picker's sprite mapping and the movable box's textures, so each of these gets one entry
        /// per environment.
        /// </summary>
        static readonly EnvironmentType[] Environments = (EnvironmentType[])Enum.GetValues(typeof(EnvironmentType));
        /// <summary>
        /// The order sets each spawner's height in the toolbox. Index i sits at local y 290 - 60 *
        /// i, so Forward is at 290 and If at -10.
        /// </summary>
        static readonly ActionType[] Spawners = { ActionType.Forward, ActionType.Left, ActionType.Right, ActionType.Backward, ActionType.RepeatUntil, ActionType.If };
        /// <summary>
        /// Each name is joined into reflection lookups. "Red" needs a ColorPicker field "RedButton"
        /// and a ConditionType value "OnRedTile". A colour with no match makes LevelSceneCanvas
        /// throw.
        /// </summary>
        static readonly string[] Colors = { "Red", "Yellow", "Green", "Blue" };

        /// <summary>
        /// Each registration pairs a name with a builder delegate that makes the scene or prefab.
        /// Since C# 5, a foreach variable is fresh on each pass, so every lambda keeps its own
        /// environment, tile or splash value.
        /// </summary>
        static partial void RegisterLevel()
        {
            foreach (var environment in Environments)
            {
                // For example, an environment Oasis registers "OasisLevelScene" and the prefab
                // path "Environments/OasisEnvironment". The path is the same one LevelScene's
                // environment controller is built beside.
                StandIn.Scene(environment + "LevelScene", () => LevelScene(environment));
                StandIn.Prefab("Environments/" + environment + "Environment", () => EnvironmentPrefab(environment));
            }
            StandIn.Scene("LevelSceneCanvas", LevelSceneCanvas);
            StandIn.Scene("Results", Results);
            // One prefab per TileType value, named by Asset: TileType.EdgeTile gives
            // "BoardAssets/TileType/EdgeTile".
            foreach (TileType tile in Enum.GetValues(typeof(TileType))) StandIn.Prefab(Asset(tile), () => TilePrefab(tile));
            StandIn.Prefab(Asset(BoardObjectType.PlayerCharacter), HeroPrefab);
            StandIn.Prefab(Asset(BoardObjectType.MovableBox), () => Mover<UnityMovableBox>("MovableBox"));
            // The clip names are given to the enemy's animationClips field, if it has one, by
            // Mover.
            StandIn.Prefab(Asset(BoardObjectType.StaticEnemy), () => Mover<UnityStaticEnemy>("StaticEnemy", "KickedForward", "KickedBackward", "KickedLeft", "KickedRight", "Kill"));
            StandIn.Prefab(Asset(BoardObjectType.LineOfSightEnemy), LineOfSightEnemyPrefab);
            StandIn.Prefab(Asset(BoardObjectType.PlayerTrail), TrailPrefab);
            StandIn.Prefab(Asset(BoardObjectType.Star), StarPrefab);
            // Each splash value gets a bare object with ParticleAutoDestruct under
            // "BoardAssets/InteractableWorldObjectType/<value>".
            foreach (InteractableWorldObjectType splash in Enum.GetValues(typeof(InteractableWorldObjectType)))
                StandIn.Prefab(Asset(splash), () => Build.Object(splash.ToString(), null, typeof(ParticleAutoDestruct)));
            // TokenPrefab returns the token component, so its game object is taken to match the
            // other builders.
            StandIn.Prefab("Tokens/SimpleToken", () => TokenPrefab<SimpleToken>("SimpleToken").gameObject);
            StandIn.Prefab("Tokens/OnStartToken", () => TokenPrefab<OnStartToken>("OnStartToken").gameObject);
            StandIn.Prefab("Tokens/TwoBranchToken", TwoBranchTokenPrefab);
        }

        /// <summary>
        /// typeof(T).Name is the static type, so an enum value gives "BoardAssets/&lt;enum
        /// name&gt;/&lt;value&gt;". For example, BoardObjectType.Star gives
        /// "BoardAssets/BoardObjectType/Star".
        /// </summary>
        static string Asset<T>(T value) => "BoardAssets/" + typeof(T).Name + "/" + value;

        #region Level scenes
        /// <summary>The camera rig (high and low points for each environment) over the board, its camera tilting with the device, and the environment.</summary>
        static void LevelScene(EnvironmentType type)
        {
            // The tags set here and on the camera let code find the rig and main camera by tag
            // rather than by reference.
            var rig = Build.Object("CameraController", null, typeof(CameraController));
            rig.tag = "CameraController";
            var camera = Build.Object("Camera", rig.transform, typeof(Camera), typeof(AudioListener), typeof(AccelerometerCamera)).GetComponent<Camera>();
            camera.tag = "MainCamera";
            // The controller is handed the camera directly, as well as through the tag.
            rig.GetComponent<CameraController>().Camera = camera;
            // Both groups get one child per environment, named after it. The high point children
            // sit at local y 10 and the low point children at y 6.
            foreach (var point in new[] { "HighPointEnvironentSettings", "LowPointEnvironentSettings" })
            {
                var group = Build.Object(point, rig.transform);
                foreach (var environment in Environments)
                    Build.Object(environment.ToString(), group.transform).transform.localPosition = new Vector3(0, point.StartsWith("High") ? 10 : 6, 0);
            }
            // Blanks runs first, so the controller's empty art fields are filled before its
            // environment type is set.
            Blanks(Build.Object("EnvironmentController", null, typeof(EnvironmentController)).GetComponent<EnvironmentController>()).Type = type;
        }

        /// <summary>What is seen around the board: water (none in the dark forest) and a coconut tree right of it.</summary>
        static GameObject EnvironmentPrefab(EnvironmentType type)
        {
            // The root is named like its registration path's last part, for example
            // "OasisEnvironment".
            var root = Build.Object(type + "Environment");
            // Only ForestDark is built without water. Every other environment gets the wide flat
            // trigger-less box 1 below the board, 40 by 40 across.
            if (type != EnvironmentType.ForestDark)
                Collider(Build.Object("Water", root.transform, typeof(InteractableFluid)), new Vector3(0, -1, 0), new Vector3(40, 0.2f, 40));
            var tree = Build.Object("CoconutTree", root.transform, typeof(InteractableCoconutTree), typeof(Animator));
            // The tree is placed in world space at x 8.5, to the right of the board, with a box 1
            // wide and 3 tall centred 1 up.
            tree.transform.position = new Vector3(8.5f, 0, 2);
            Collider(tree, new Vector3(0, 1, 0), new Vector3(1, 3, 1));
            return root;
        }
        #endregion

        #region Level canvas
        /// <summary>
        /// Screen (1024 x 768): toolbox on the left (spawners at x 60, y 620 down by 60), trash bin at 60,60; the start
        /// token at 300,684 with each next token 60 below; play at 960,60, stop at 840,60; typed code at 700,740; the
        /// board to the right.
        /// </summary>
        static void LevelSceneCanvas()
        {
            // All four controllers share one object, so each can be reached from the others
            // through GetComponent.
            var game = Build.Object("GameController", null, typeof(GameController), typeof(SimulationController), typeof(TokenPoolController), typeof(GameControllerStaticRouter));
            var router = game.GetComponent<GameControllerStaticRouter>();
            var pool = game.GetComponent<TokenPoolController>();
            // These load the three token prefabs registered under the same paths in RegisterLevel.
            // The pool's prefab fields are set before Blanks, which only fills fields that are
            // still null.
            pool.SimpleTokenPrefab = Resources.Load<GameObject>("Tokens/SimpleToken").GetComponent<SimpleToken>();
            pool.OnStartTokenPrefab = Resources.Load<GameObject>("Tokens/OnStartToken").GetComponent<OnStartToken>();
            pool.TwoBranchTokenPrefab = Resources.Load<GameObject>("Tokens/TwoBranchToken").GetComponent<TwoBranchToken>();
            // Blanks on the game controller only touches its public fields of the placeholder
            // types. The pool fields set above belong to another component.
            Blanks(game.GetComponent<GameController>());

            // Canvas positions below are local offsets from the centre of a 1024 x 768 screen.
            // Screen x is 512 + x and screen y is 384 + y.
            var canvas = Build.Canvas("LevelSceneCanvas").transform;
            var ui = canvas.gameObject.AddComponent<UIController>();
            // A clear full-screen image gives touch input a surface that covers the whole canvas
            // without drawing anything.
            var touch = Build.Ui("CanvasTouchInput", canvas, 0, 0, 1024, 768, typeof(Image), typeof(CanvasTouchInput));
            touch.GetComponent<Image>().color = Color.clear;
            ui.CanvasTouchInput = touch;

            // The toolbox is centred at -452, -54, which is screen 60, 330. A spawner's screen y
            // is 330 plus its own offset: Forward at 290 lands at 620, the next at 560.
            var toolbox = Build.Ui("ToolBox", canvas, -452, -54, 120, 660, typeof(ToolBoxController), typeof(Animator));
            toolbox.tag = "ToolBoxManager";
            // The debug fill's art covers the spawners while it is on.
            var spawners = Build.Ui("Spawners", toolbox.transform, 0, 0, 120, 660, typeof(CanvasGroup));
            // With CoveredWhileOn, the spawners' panel counts as covered while the animator's
            // ShowDebugFill bool is set.
            var cover = spawners.AddComponent<AnimatorPanel>();
            cover.Parameter = "ShowDebugFill";
            cover.CoveredWhileOn = true;
            for (int i = 0; i < Spawners.Length; i++)
            {
                // Each spawner takes its type from the array at the same index and gets a counter
                // label as a child.
                var spawner = Build.Ui(Spawners[i] + "Spawner", spawners.transform, 0, 290 - 60 * i, 100, 50, typeof(Image), typeof(Button), typeof(ATokenSpawner));
                spawner.GetComponent<ATokenSpawner>().TokenType = Spawners[i];
                Build.Text("CounterText", spawner.transform);
            }
            // -452, -324 from the centre is screen 60, 60, the bottom left corner.
            var trash = Build.Ui("TrashBin", canvas, -452, -324, 100, 100, typeof(Image), typeof(TrashBin));
            trash.tag = "TrashBin";
            var bin = Build.Ui("Bin", trash.transform);
            Build.Ui("Lid", bin.transform, 0, 30, 80, 20, typeof(Image));
            Build.Ui("Base", bin.transform, 0, -10, 80, 60, typeof(Image));
            // The delete cloud has zero size and only carries an Animator.
            Build.Ui("DeleteCloud", trash.transform, 0, 0, 0, 0, typeof(Animator));

            // The code panel is centred at screen x 330. OnStartPosition sits a further -30, 300
            // in, which puts the start token at screen 300, 684.
            var code = Build.Ui("DebugUIPanel", canvas, -182, 0, 300, 768, typeof(DebugUIPanel));
            code.tag = "DebugUIPanel";
            // The pointer sits 110 left of the start position, and its arrow carries the animator.
            var pointer = Build.Ui("Pointer", Build.Ui("OnStartPosition", code.transform, -30, 300, 160, 50).transform, -110, 0, 30, 30);
            Build.Ui("Arrow", pointer.transform, 0, 0, 30, 30, typeof(Animator));
            Blanks(code.GetComponent<DebugUIPanel>());

            // 448, -324 is screen 960, 60. The stop container at 328 is screen 840, 60. Both slide
            // in on their own bool.
            ui.PlayButtonAnimator = Slide("PlayButton", canvas, "OnScreen", 448, -324, 120, 50);
            ui.PlayButtonAnimator.tag = "PlayButton";
            ui.PlayButtonAnimator.gameObject.AddComponent<Image>();
            // The play button is wired straight to the static router, so a click starts the
            // simulation without the UI controller.
            ui.PlayButtonAnimator.gameObject.AddComponent<Button>().onClick.AddListener(router.StartSimulation);
            ui.StopButtonContainer = Slide("StopButtonContainer", canvas, "StopOnScreen", 328, -324, 120, 50);
            // The stop button lives inside its sliding container, so it moves with it.
            Build.Button("StopButton", ui.StopButtonContainer.transform, router.StopSimulation, 0, 0, "Stop");

            // The corner is centred at screen 60, 720, top left.
            var corner = Build.Ui("TopLeftCorner", canvas, -452, 336, 120, 60, typeof(Animator));
            var settings = Build.Ui("SettingsMenu", corner.transform, 0, 0, 60, 60, typeof(Image), typeof(Animator), typeof(SlidingButtonContainer));
            var menu = settings.GetComponent<SlidingButtonContainer>();
            // The transparent overlay is switched off before Blanks, so Blanks cannot alter that
            // choice.
            menu.UseTransparentOverlay = false;
            // The sliding layout is nested under SettingsButton and then Mask. It slides to 100, 0
            // within them while its OnScreen bool is set.
            menu.ButtonAnimator = Slide("SettingsButtonLayout", Build.Ui("Mask", Build.Ui("SettingsButton", settings.transform).transform).transform, "OnScreen", 100, 0, 100, 60);
            // The exit button has no click handler.
            Build.Button("ExitButton", menu.ButtonAnimator.transform, null, 0, 0, "Exit");
            ui.SettingsButtonAnimator = settings.GetComponent<Animator>();
            Blanks(menu);

            // The field is centred at screen 700, 740.
            var field = Build.Ui("CodeField", canvas, 188, 356, 400, 40, typeof(Image), typeof(InputField)).GetComponent<InputField>();
            // The typed text passed to the listener is ignored. The router is handed the field
            // itself and reads it there.
            field.onEndEdit.AddListener(text => router.StartSimulationWithCode(field));

            // The quick results container is added to the sliding panel's object, so its panel
            // shows while the Show bool is set.
            var quick = Slide("QuickResults", canvas, "Show", 100, 0, 400, 200).gameObject.AddComponent<QuickResultContainer>();
            var panel = Build.Ui("Panel", quick.transform, 0, 0, 400, 200, typeof(Image)).transform;
            // Each sign's label follows the sign image's enabled state, through Shown. The two
            // signs overlap at the same spot.
            quick.FullStarOnContinueSign = Sign("FullStarOnContinueSign", panel, "2 stars");
            quick.EmptyStarOnContinueSign = Sign("EmptyStarOnContinueSign", panel, "1 star");
            Build.Button("RetryButton", panel, quick.RetryPressed, -100, -60, "Retry");
            Build.Button("ContinueButton", panel, quick.ContinuePressed, 100, -60, "Continue");
            // Blanks comes after the signs are assigned, so it only fills what is still empty.
            ui.QuickResults = Blanks(quick);

            // The picker is centred at screen 612, 134 and slides on Show.
            var picker = Slide("ColorPicker", canvas, "Show", 100, -250, 400, 80).gameObject.AddComponent<ColorPicker>();
            picker.tag = "ColorPicker";
            for (int i = 0; i < Colors.Length; i++)
            {
                // The buttons sit at x -150, -50, 50 and 150 for Red, Yellow, Green and Blue.
                var button = Build.Button(Colors[i] + "Button", picker.transform, null, -150 + 100 * i, 0, Colors[i]);
                var color = button.gameObject.AddComponent<ColorButton>();
                // For "Red" this parses "OnRedTile". The parse throws if no ConditionType value of
                // that name exists.
                color.conditionType = (ConditionType)Enum.Parse(typeof(ConditionType), "On" + Colors[i] + "Tile");
                button.onClick.AddListener(color.PlayColorPaletteClick);
                // This sets the picker's public field named after the colour. GetField returns
                // null for a missing name, and SetValue on it then throws.
                typeof(ColorPicker).GetField(Colors[i] + "Button").SetValue(picker, color);
            }
            // Sprites are new and named only, for example "RedIslandButton" and "RedIslandToken",
            // one per colour in the same order.
            picker.ButtonBackgrounds = Colors.Select(c => new Sprite { name = c + "IslandButton" }).ToArray();
            picker.ConditionalTokenImages = Colors.Select(c => new Sprite { name = c + "IslandToken" }).ToArray();
            // Every environment maps to the same sprite name "Island".
            picker.NameMaping = Environments.Select(e => new ColorPicker.EnvironmentSpriteNames { Environment = e, SpriteName = "Island" }).ToArray();

            Tutorial(canvas);
            // The portrait is a separate camera object outside the canvas.
            var portrait = Build.Object("HiroPortrait", null, typeof(Camera), typeof(HiroPortraitController));
            Build.Object("Hiro", portrait.transform, typeof(SkinnedMeshRenderer));
            var lights = Build.Object("Lights", portrait.transform);
            // One inactive light object per environment.
            foreach (var environment in Environments) Build.Object(environment.ToString(), lights.transform).SetActive(false);
            // The UI controller is blanked last, after every field above has been assigned, so
            // none of those are replaced.
            Blanks(portrait.GetComponent<HiroPortraitController>());
            Blanks(ui);
        }

        /// <summary>The tutorial overlay with its hands, and a dismissable overlay tutorial for level 1 of each edition.</summary>
        static void Tutorial(Transform canvas)
        {
            // A zero-size holder. Its overlay and hands are children sized on their own.
            var tutorial = Build.Ui("Tutorial", canvas, 0, 0, 0, 0, typeof(AgnosticTutorialController)).GetComponent<AgnosticTutorialController>();
            // The full-screen clear overlay starts inactive.
            tutorial.Overlay = Build.Ui("Overlay", tutorial.transform, 0, 0, 1024, 768, typeof(Image));
            tutorial.Overlay.GetComponent<Image>().color = Color.clear;
            tutorial.Overlay.SetActive(false);
            // Each hand is returned and its finger is written through out into the matching
            // controller field in the same call.
            tutorial.DragHand = Hand("DragHand", tutorial.transform, out tutorial.DragHandFinger);
            tutorial.PlayButtonPointHand = Hand("PlayButtonPointHand", tutorial.transform, out tutorial.PlayButtonPointHandFinger);
            tutorial.ColorHand = Hand("ColorHand", tutorial.transform, out tutorial.ColorHandFinger);
            // Every overlay tutorial built here holds one HeroTutorial and is tied to level 1 at
            // the given difficulty.
            Func<string, int, AgnosticTutorialController.OverlayTutorial> overlay = (name, difficulty) => new AgnosticTutorialController.OverlayTutorial
            {
                Tutorials = new[] { Build.Ui(name, tutorial.transform, 0, 0, 1024, 768, typeof(Image), typeof(HeroTutorial)).GetComponent<HeroTutorial>() },
                Difficulty = difficulty,
                Level = 1
            };
            // The box island edition has a single overlay, at difficulty 0.
            tutorial.BoxIslandOverlay = new[] { overlay("HeroTutorial", 0) };
            // Three overlays for difficulties 0, 1 and 2, named "HourOfCodeTutorial0" to
            // "HourOfCodeTutorial2".
            tutorial.HourOfCodeOverlay = Enumerable.Range(0, 3).Select(d => overlay("HourOfCodeTutorial" + d, d)).ToArray();
            // Each hero tutorial gets a child called "Animator" that holds an Animator.
            foreach (var hero in tutorial.GetComponentsInChildren<HeroTutorial>()) Build.Object("Animator", hero.transform, typeof(Animator));
        }

        static RectTransform Hand(string name, Transform parent, out RectTransform finger)
        {
            // The hand image gets a new sprite named "Hand". The finger is a child 20 above its
            // centre.
            var hand = Build.Ui(name, parent, 0, 0, 60, 60, typeof(Image));
            hand.GetComponent<Image>().sprite = new Sprite { name = "Hand" };
            finger = (RectTransform)Build.Ui("Finger", hand.transform, 0, 20, 20, 40, typeof(Image)).transform;
            // Hands start hidden.
            hand.SetActive(false);
            return (RectTransform)hand.transform;
        }

        /// <summary>A sign image whose label shows while the image is on.</summary>
        static Image Sign(string name, Transform parent, string label)
        {
            // The sign sits 40 above its parent's centre.
            var image = Build.Ui(name, parent, 0, 40, 100, 40, typeof(Image)).GetComponent<Image>();
            Build.Text("Label", image.transform, label);
            // The label is the image's only child, so Shown shows it exactly while the image is
            // enabled.
            image.gameObject.AddComponent<Shown>().When = () => image.enabled;
            return image;
        }

        /// <summary>The results: stars filled one by one, the road of stars won so far, next and retry.</summary>
        static void Results()
        {
            // The results scene brings its own tagged main camera.
            Build.Object("Main Camera", null, typeof(Camera), typeof(AudioListener)).tag = "MainCamera";
            var canvas = Build.Canvas("ResultsCanvas").transform;
            var results = Build.Ui("ResultContainer", canvas, 0, 0, 1024, 768, typeof(Animator), typeof(ResultContainer)).GetComponent<ResultContainer>();
            // No trigger is set, so the clip fires once the container's Animator is enabled. With
            // one event and length 1, FillStars is sent after one second.
            var fill = results.gameObject.AddComponent<Clip>();
            fill.Length = 1;
            fill.Events = new[] { "FillStars" };
            // Stars 1 to 3 sit at x -100, 0 and 100, each on its own ShowStar bool.
            results.Stars = Enumerable.Range(1, 3).Select(i =>
            {
                var star = Slide("Star" + i, results.transform, "ShowStar", -200 + 100 * i, 150, 80, 80);
                Build.Text("Text", star.transform, "star");
                return star;
            }).ToArray();
            var road = Build.Ui("StarRoad", results.transform, 0, 0, 900, 80, typeof(ResultStarRoad));
            // Nine road stars from x -400 to 400, 100 apart. Each holds a child "Star" with an
            // Animator and an image.
            for (int i = 0; i < 9; i++)
                Build.Ui("Star", Build.Ui("RoadStar" + i, road.transform, -400 + 100 * i, 0, 60, 60, typeof(Image), typeof(ResultRoadStar)).transform, 0, 0, 60, 60, typeof(Animator), typeof(Image));
            // Each road star is blanked before the road, and the results container is blanked
            // last.
            foreach (var star in road.GetComponentsInChildren<ResultRoadStar>()) Blanks(star);
            Blanks(road.GetComponent<ResultStarRoad>());
            Blanks(Build.Object("ResultsHiroPortrait", canvas, typeof(ResultsHiroPortraitController)).GetComponent<ResultsHiroPortraitController>());
            // Next and retry are wired to the container's handlers, 100 to either side of centre.
            Build.Button("NextButton", results.transform, results.NextPressed, 100, -250, "Next");
            Build.Button("RetryButton", results.transform, results.RetryLevelPressed, -100, -250, "Retry");
            Blanks(results);
        }
        #endregion

        #region Tokens
        /// <summary>
        /// A token: its label first, the grab point at its centre, the trash cloud, the lock (its fly-in clip calls
        /// DesaturateToken, then FlyInAnimationDone) and the fall-in clip; a simple token's next slot lies 60 below.
        /// </summary>
        static T TokenPrefab<T>(string name) where T : AToken
        {
            // The token is its own canvas with a raycaster, so it can be grabbed and drawn apart
            // from the main canvas.
            var go = Build.Object(name, null, typeof(RectTransform), typeof(Canvas), typeof(GraphicRaycaster), typeof(CanvasGroup), typeof(LayoutElement), typeof(Image));
            ((RectTransform)go.transform).sizeDelta = new Vector2(160, 50);
            go.transform.localPosition = Vector3.zero;
            // A preferred height of 60 is the 60-unit step between tokens in the code column.
            go.GetComponent<LayoutElement>().preferredHeight = 60;
            // Only the start token gets a label text. Others get an empty one.
            Build.Text("Text", go.transform, name == "OnStartToken" ? "Start" : "");
            Build.Ui("GrapPoint", go.transform, 0, 0, 0, 0);
            Build.Ui("TrashCloud", go.transform, 0, 0, 0, 0, typeof(Animator), typeof(TokenTrashCloud));
            // The lock sits 70 left of the token's centre.
            var lockGo = Build.Ui("Lock", go.transform, -70, 0, 0, 0, typeof(Animator), typeof(TokenLock));
            // AnimatorClip switches the lock's Animator off. Once something enables it,
            // DesaturateToken fires after 0.25 and FlyInAnimationDone after 0.5 more, each quarter
            // being 0.5 split over two events.
            AnimatorClip(lockGo, "DesaturateToken", "FlyInAnimationDone");
            var token = go.AddComponent<T>();
            // The lock is blanked, then assigned, before the token itself is blanked, so Blanks
            // leaves it in place.
            token.TokenLock = Blanks(lockGo.GetComponent<TokenLock>());
            Blanks(go.AddComponent<TokenFallOnCanvas>());
            go.AddComponent<Animator>();
            // The root's Animator is added just before, because AnimatorClip needs one on the
            // object.
            AnimatorClip(go, "FallInAnimationDone");
            if (token is SimpleToken simple)
            {
                // The arrow sits 60 left inside a "Stretchable" child.
                Build.Ui("Arrow", Build.Ui("Stretchable", go.transform).transform, -60, 0, 30, 30, typeof(Image));
                // The next slot lies 60 below the token and is not always open.
                Slot("Placement", go.transform, 0, -60, false);
                // Only the four move types get arrow sprites, each a new sprite named like
                // "ForwardArrow".
                simple.backgrounds = new[] { ActionType.Forward, ActionType.Left, ActionType.Right, ActionType.Backward }
                    .Select(t => new SimpleToken.BackgroundImageInfo { ActionType = t, ArrowImage = new Sprite { name = t + "Arrow" } }).ToArray();
            }
            return Blanks(token);
        }

        /// <summary>
        /// A repeat or if token: the inside branch (always open) indented below it, the end part with the outside
        /// branch kept below what the inside holds, and the colour picker button at its right.
        /// </summary>
        static GameObject TwoBranchTokenPrefab()
        {
            // Everything TokenPrefab adds comes first. The branch parts below hang under a "Token"
            // child holding the scaler.
            var token = TokenPrefab<TwoBranchToken>("TwoBranchToken");
            var branches = Build.Ui("BranchContainer", Build.Ui("Token", token.transform, 0, 0, 0, 0, typeof(RepeatScaler)).transform);
            // The inside slot is indented 40 and sits 60 below. It stays open even when filled.
            Slot("InsideBranchPlacement", branches.transform, 40, -60, true);
            token.GetComponentInChildren<RepeatScaler>().container = (RectTransform)Build.Ui("Container", branches.transform, -70, -60, 20, 50).transform;
            // The outside slot is held by EndContainer. Its starting y of -120 is overwritten each
            // frame by BranchLayout.
            Slot("outsideBranchPlacement", Build.Ui("EndContainer", branches.transform, 0, -120, 0, 0, typeof(BranchLayout)).transform, 0, 0, false);
            // The picker sits 60 right of the token's centre, with glow parts and a locked tile
            // image beneath it.
            var picker = Build.Ui("ParameterPicker", token.transform, 60, 0, 40, 40, typeof(Image), typeof(Animator), typeof(TwoBranchTokenParameterPicker));
            var glow = Build.Ui("Glow", picker.transform);
            foreach (var part in new[] { "Clockwise", "CounterClockwise", "Background" }) Build.Ui(part, glow.transform, 0, 0, 0, 0, typeof(Image));
            Build.Ui("ColoredTileImage", Build.Ui("LockComp", picker.transform).transform, 0, 0, 0, 0, typeof(Image));
            Blanks(picker.GetComponent<TwoBranchTokenParameterPicker>());
            // The icon image sits 60 left of centre and gets a new, unnamed sprite.
            token.IfIcon = new TwoBranchToken.TokenIcon { IconSprite = new Sprite(), IconComponent = Build.Ui("Icon", token.transform, -60, 0, 0, 0, typeof(Image)).GetComponent<Image>() };
            // The token is blanked last, after all its fields set here.
            return Blanks(token).gameObject;
        }

        static void Slot(string name, Transform parent, float x, float y, bool alwaysOpen)
        {
            // A slot is 160 wide with zero height at the given offset, with layout, image and
            // placement components.
            var slot = Build.Ui(name, parent, x, y, 160, 0, typeof(LayoutElement), typeof(Image), typeof(Placement)).GetComponent<Placement>();
            slot.IsAlwaysOpen = alwaysOpen;
            Blanks(slot);
        }
        #endregion

        #region Board assets
        /// <summary>A tile: a trigger box and a hidden look per environment group.</summary>
        static GameObject TilePrefab(TileType type)
        {
            // EdgeTile gets EdgeTile and a death tile gets the "DeathTrapTile" type looked up by
            // name in Tile's assembly. Every other tile gets plain Tile.
            var kind = type == TileType.EdgeTile ? typeof(EdgeTile) : BoxesGameBoard.IsDeathTile(type) ? typeof(Tile).Assembly.GetType("DeathTrapTile") : typeof(Tile);
            var go = Build.Object(type.ToString(), null, kind);
            // Each tile is a unit trigger box, so things overlap it without being stopped by it.
            Collider(go, Vector3.zero, Vector3.one).isTrigger = true;
            // The component added above is read back through its Tile base to set the looks.
            var tile = go.GetComponent<Tile>();
            // All three looks start inactive.
            tile.OasisTile = Look("OasisTile", go.transform);
            tile.ForestTile = Look("ForestTile", go.transform);
            tile.VolcanoTile = Look("VolcanoTile", go.transform);
            return go;
        }

        static GameObject Look(string name, Transform parent)
        {
            // A look is a mesh holder that starts hidden.
            var look = Build.Object(name, parent, typeof(MeshRenderer));
            look.SetActive(false);
            return look;
        }

        /// <summary>The hero: its model carries the animator (with the jump clips' stand-in) and the collider.</summary>
        static GameObject HeroPrefab()
        {
            // The body is kinematic, which HeroClip reads to choose whether the model falls.
            var go = Build.Object("Hero", null, typeof(UnityHero), typeof(Rigidbody));
            go.GetComponent<Rigidbody>().isKinematic = true;
            // The model is the collider's owner, half a unit cube raised 0.25. It carries the
            // animator read by HeroClip.
            Collider(Build.Object("GEO_Hiro", go.transform, typeof(Animator), typeof(HeroClip), typeof(SkinnedMeshRenderer)), new Vector3(0, 0.25f, 0), Vector3.one * 0.5f);
            var hero = go.GetComponent<UnityHero>();
            // Eight blank clips, each HeroClip.Length long. HeroClip also lists eight moves.
            hero.HeroAnimationClips = Enumerable.Range(0, 8).Select(i => new AnimationClip { length = HeroClip.Length }).ToArray();
            return Blanks(hero).gameObject;
        }

        /// <summary>A box or enemy: body, collider and a model with the animator, and the named clips it plays.</summary>
        static GameObject Mover<T>(string name, params string[] clips) where T : Component
        {
            // Every mover gets a body and a 0.8 box raised 0.4.
            var go = Build.Object(name, null, typeof(T), typeof(Rigidbody));
            Collider(go, new Vector3(0, 0.4f, 0), Vector3.one * 0.8f);
            // The model gets a fresh material as its shared material.
            Build.Object("Model", go.transform, typeof(Animator), typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = new Material();
            var component = go.GetComponent<T>();
            // The clips are written only if T has a public field "animationClips". Otherwise ?.
            // skips the write.
            var field = typeof(T).GetField("animationClips");
            // Each clip is named after a given string and is 0.5 long.
            field?.SetValue(component, clips.Select(c => new AnimationClip { name = c, length = 0.5f }).ToArray());
            if (component is UnityMovableBox box)
                box.EnvironmentTextures = Environments.Select(e => new UnityMovableBox.EnvironmentTexture { Environment = e, Texture = new Texture() }).ToArray();
            return Blanks(component).gameObject;
        }

        /// <summary>The watching enemy: its vision (a trigger stretched along its gaze, which is -z) under the model.</summary>
        static GameObject LineOfSightEnemyPrefab()
        {
            // A line-of-sight enemy is a mover with its own clip names, plus a vision part.
            var go = Mover<UnityLineOfSightEnemy>("LineOfSightEnemy", "MoveForward", "MoveBackward", "MoveLeft", "MoveRight", "JumpKill", "RangedKill");
            // The model is found by the name Mover gave it.
            var model = go.transform.Find("Model").gameObject;
            model.AddComponent<LineOfSightEnemyAnimationEventsRouter>();
            // These clips fire when the named bool is set on the model's Animator. Clip clears
            // that bool again in the same frame.
            AnimatorClip(model, "JumpKillStartParticles").Trigger = "JumpKill";
            AnimatorClip(model, "RangeKillStartParticles").Trigger = "RangedKill";
            var effect = Build.Object("LOS_EyeEffect", Build.Object("Vision", model.transform, typeof(LOSEnemyVision), typeof(Rigidbody)).transform);
            // The vision's body is kinematic, so physics does not move it.
            effect.transform.parent.GetComponent<Rigidbody>().isKinematic = true;
            // The box spans z 0 to -1 and y 0 to 0.5, the one tile in front along -z.
            Collider(Build.Object("StaticEffect", effect.transform), new Vector3(0, 0.25f, -0.5f), new Vector3(0.6f, 0.5f, 1)).isTrigger = true;
            Build.Object("KillEffect", effect.transform);
            return go;
        }

        static GameObject TrailPrefab()
        {
            var trail = Build.Object("PlayerTrail", null, typeof(HeroTrail)).GetComponent<HeroTrail>();
            // Both trail looks start hidden.
            trail.WhiteTileTrail = Look("WhiteTileTrail", trail.transform);
            trail.ColoredTileTrail = Look("ColoredTileTrail", trail.transform);
            return trail.gameObject;
        }

        static GameObject StarPrefab()
        {
            var star = Build.Object("Star", null, typeof(BoardStar)).GetComponent<BoardStar>();
            // The star floats half a unit up.
            star.transform.position = new Vector3(0, 0.5f, 0);
            star.StarShadowPrefab = Build.Object("StarShadow");
            return Blanks(star).gameObject;
        }

        static BoxCollider Collider(GameObject go, Vector3 center, Vector3 size)
        {
            var collider = go.AddComponent<BoxCollider>();
            collider.center = center;
            collider.size = size;
            return collider;
        }
        #endregion

        #region Placeholders
        /// <summary>
        /// The field types Blanks may fill. An array field qualifies when its element type is
        /// listed.
        /// </summary>
        static readonly Type[] Placeholders = { typeof(AudioEmitter), typeof(ParticleSystem), typeof(Image), typeof(Animator), typeof(Shadow), typeof(Transform), typeof(AnimationClip), typeof(Sprite), typeof(Material), typeof(Texture), typeof(GameObject) };

        /// <summary>
        /// Fills the component's empty public art and sound fields with blanks, as placeholders: a child holding the
        /// component (an emitter with a silent clip), a new clip, sprite, material or texture, an empty array.
        /// </summary>
        static T Blanks<T>(T component) where T : Component
        {
            // The runtime type's public instance fields are used, so fields of subclasses count
            // too.
            foreach (var field in component.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                var type = field.FieldType;
                // Fields already set are kept, so anything assigned before the call survives.
                if (field.GetValue(component) != null || !Placeholders.Contains(type.IsArray ? type.GetElementType() : type)) continue;
                object value;
                // Any qualifying array, even GameObject[], becomes empty. A lone GameObject field
                // is left null.
                if (type.IsArray) value = Array.CreateInstance(type.GetElementType(), 0);
                else if (type == typeof(GameObject)) continue;
                else if (!typeof(Component).IsAssignableFrom(type)) value = Build.Set(Activator.CreateInstance(type), "name", field.Name);
                else
                {
                    // UI parents get a UI child, named after the field, so the child has a
                    // RectTransform too.
                    var child = component.transform is RectTransform ? Build.Ui(field.Name, component.transform, 0, 0, 0, 0) : Build.Object(field.Name, component.transform);
                    // A Transform field takes the child's own transform. Other component types are
                    // added to the child.
                    value = type == typeof(Transform) ? child.transform : child.AddComponent(type);
                    // An emitter gets one new, silent clip.
                    if (value is AudioEmitter emitter) emitter.clips = new[] { new AudioClip() };
                }
                field.SetValue(component, value);
            }
            return component;
        }

        /// <summary>A panel at (x, y) shown while its animator's bool is set (see AnimatorPanel).</summary>
        static Animator Slide(string name, Transform parent, string parameter, float x, float y, float width, float height)
        {
            // Build.Panel makes the animator and sizes it. The position is set here as a local
            // offset.
            var animator = Build.Panel(name, parent, parameter, width, height);
            animator.transform.localPosition = new Vector3(x, y, 0);
            return animator;
        }

        static Clip AnimatorClip(GameObject go, params string[] events)
        {
            // The object must already hold an Animator, or the next line throws.
            var clip = go.AddComponent<Clip>();
            // With the Animator off and no trigger, the clip's events fire when something switches
            // the Animator on.
            go.GetComponent<Animator>().enabled = false;
            clip.Events = events;
            return clip;
        }
        #endregion
    }

    /// <summary>Stands in for drawn state that shows on screen: the children are active while the condition holds.</summary>
    public class Shown : MonoBehaviour
    {
        /// <summary>
        /// Must be set, since LateUpdate calls it every frame.
        /// </summary>
        public Func<bool> When;

        /// <summary>
        /// Awake runs the update once, so the children match the condition before the first frame.
        /// </summary>
        private void Awake() { LateUpdate(); }

        private void LateUpdate()
        {
            // Only direct children are switched, all to the same state.
            foreach (Transform child in transform) child.gameObject.SetActive(When());
        }
    }

    /// <summary>
    /// Stands in for a clip with animation events: when the Animator on this object gets the trigger (with no trigger:
    /// is switched on), the events are sent by name to the object's behaviours, spread over the clip's length.
    /// </summary>
    public class Clip : MonoBehaviour
    {
        /// <summary>
        /// When set, the clip fires on this Animator bool. When empty, it fires on the Animator
        /// becoming enabled.
        /// </summary>
        public string Trigger;
        /// <summary>
        /// Total time over which the events are spread.
        /// </summary>
        public float Length = 0.5f;
        public string[] Events;
        /// <summary>
        /// Whether the clip was seen on last frame, so a clip starts only on an off-to-on change.
        /// </summary>
        private bool _on;

        private void Update()
        {
            var animator = GetComponent<Animator>();
            // A missing Animator counts as off.
            var on = animator != null && (string.IsNullOrEmpty(Trigger) ? animator.enabled : animator.GetBool(Trigger));
            if (on && !_on) StartCoroutine(Play());
            // A trigger bool is cleared at once and counted as off. Setting it again next frame
            // starts another play.
            if (on && !string.IsNullOrEmpty(Trigger))
            {
                animator.SetBool(Trigger, false);
                on = false;
            }
            // Without a trigger, the clip plays again only after the Animator is disabled and
            // enabled once more.
            _on = on;
        }

        private IEnumerator Play()
        {
            // Plays can overlap if the clip fires again before one ends.
            foreach (var name in Events)
            {
                // Each event waits its share first, so the last event lands at the end. Length 0.5
                // with two events sends them at 0.25 and 0.5.
                yield return new WaitForSeconds(Length / Events.Length);
                foreach (var behaviour in GetComponents<MonoBehaviour>())
                    behaviour.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, null, null);
            }
        }
    }

    /// <summary>
    /// Stands in for the hero's jump and push clips: on a move trigger the model is carried from the hero's body over the
    /// clip's time to the tile the hero now belongs to, where the hero stays; then the landing event plays and the idle
    /// state is entered, as the animator does.
    /// </summary>
    public class HeroClip : MonoBehaviour
    {
        /// <summary>
        /// One clip's length in seconds at animator speed 1. HeroPrefab uses it for the hero's
        /// clips.
        /// </summary>
        public const float Length = 0.5f;
        static readonly string[] Moves = { "JumpForward", "JumpBackward", "JumpLeft", "JumpRight", "PushForward", "PushBackward", "PushLeft", "PushRight" };

        private void Update()
        {
            var animator = GetComponent<Animator>();
            // Each move bool that is set is cleared and starts its own carry. Two set in one frame
            // start two.
            foreach (var move in Moves.Where(animator.GetBool))
            {
                animator.SetBool(move, false);
                StartCoroutine(Jump(animator));
            }
        }

        private IEnumerator Jump(Animator animator)
        {
            // The hero is the nearest UnityHero above the model.
            var hero = GetComponentInParent<UnityHero>();
            // The hero's parent is taken as the tile it now belongs to. The move is that tile's
            // position minus the body's.
            var move = hero.transform.parent.position - hero.transform.position;
            // A body that physics has taken over falls (no gravity is simulated): the model is carried below the board.
            var body = hero.GetComponent<Rigidbody>();
            // The y part of the move is dropped, unless the body is no longer kinematic.
            move.y = body != null && !body.isKinematic ? -2 : 0;
            // Time shrinks with animator speed: at speed 2 a clip takes 0.25 seconds.
            var time = Length / animator.speed;
            for (float t = 0; t < time; t += Time.deltaTime)
            {
                // The model moves a fraction t / time of the way from the body each frame.
                transform.position = hero.transform.position + move * (t / time);
                yield return null;
            }
            // The hero stays where the move took it: its body is brought under the model.
            var at = hero.transform.position + move;
            // The model goes back to its body's origin and the body jumps to the end point. The
            // model's world position stays where the carry left it.
            transform.localPosition = Vector3.zero;
            hero.transform.position = at;
            // The landing is reported only after the body is in place.
            hero.JumpEnd();
            // The idle state is entered by calling the behaviour directly, with a default state
            // info and layer 0.
            animator.GetBehaviour<BoardHiroIdleBehaviour>().OnStateEnter(animator, default, 0);
        }
    }

    /// <summary>Stands in for a two-branch token's vertical layout: keeps its end part below what its inside branch holds.</summary>
    public class BranchLayout : MonoBehaviour
    {
        private void LateUpdate()
        {
            // Found each frame through the nearest parent two-branch token.
            var inside = GetComponentInParent<TwoBranchToken>().InsideBranchPlacement;
            // With nothing inside, held is 0, so the end part keeps at least 60 below the inside
            // slot.
            var held = inside.TokenInPlacement != null ? inside.TokenInPlacement.TreeHeight() : 0;
            // The end part sits at the inside slot's y minus the larger of 60 and the held height
            // plus the slot's preferred height. For example, with the slot at -60, a held height
            // of 180 and preferred height 0, it sits at -240.
            transform.localPosition = new Vector3(0, inside.RectTransform.localPosition.y - Mathf.Max(60, held + inside.LayoutElement.preferredHeight), 0);
        }
    }
}
