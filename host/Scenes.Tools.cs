// The tools beside the game, each opened first with --scene NAME: the level editor ("LevelEditor"), the stress-test
// play-through ("StressTest", which goes on to the first scene) and the debug log ("DebugLog"), with their prefabs.
using System;
using Assets.Code.StressTest;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Registers six prefab paths under "Tools/" and three scenes. The prefab paths match the
        /// Resources.Load calls in the scene builders below.
        /// </summary>
        static partial void RegisterTools()
        {
            // The tile tool carries Image, Toggle and TileManipulator, and the level editor takes
            // its TileManipulator as TileManipulatorPrefab.
            StandIn.Prefab("Tools/Tool", () => ToolPrefab("Tool", typeof(Image), typeof(Toggle), typeof(TileManipulator)));
            StandIn.Prefab("Tools/LOSTool", LOSToolPrefab);
            // A separator is a bare entry with only its Label.
            StandIn.Prefab("Tools/Separator", () => ToolPrefab("Separator"));
            StandIn.Prefab("Tools/ToolboxOption", ToolboxOptionPrefab);
            StandIn.Prefab("Tools/FileSelector", () => ToolPrefab("FileSelector", typeof(Image), typeof(Toggle)));
            // An entry is only a Text with no parent, and the debug log takes that Text as its
            // debugInfoPrefab.
            StandIn.Prefab("Tools/Entry", () => Build.Text("Entry", null).gameObject);
            StandIn.Scene("LevelEditor", LevelEditorScene);
            // The stress-test scene holds one object, whose StressTestPlayThrough component is
            // added when it is created.
            StandIn.Scene("StressTest", () => Build.Object("StressTestPlayThrough", null, typeof(StressTestPlayThrough)));
            StandIn.Scene("DebugLog", DebugLogScene);
        }

        /// <summary>
        /// Camera over the board at 50 pixels a tile: tile (x, y) of a W x H board is at screen (512 + 50x - 25W, 384 + 50y - 25H)
        /// (dark forest: y at 384 + 50y - 250). The UI keeps to the top strip and the left column, clear of the board.
        /// </summary>
        static void LevelEditorScene()
        {
            var camera = Build.Object("Main Camera", null, typeof(Camera), typeof(AudioListener), typeof(LevelEditorCamera));
            // The MainCamera tag makes this the camera that Camera.main returns.
            camera.tag = "MainCamera";
            // An orthographic size is half the view height in world units. A 768-pixel-high view
            // at 7.68 shows 15.36 units at 50 pixels each, so one unit is one tile.
            camera.GetComponent<Camera>().orthographicSize = 7.68f;
            camera.transform.position = new Vector3(3.5f, 10, 5);
            var environment = Build.Object("EnvironmentController").AddComponent<EnvironmentController>();
            // The environment controller gets an empty array of ambiences rather than none.
            environment.Ambiences = new AudioEmitter[0];

            var canvas = Build.Canvas("LevelEditorCanvas").transform;
            var editor = Build.Object("LevelEditor").AddComponent<LevelEditorController>();
            // The tool column is 150 wide and centred at x -437, so its left edge is at -437 - 75
            // = -512, the left edge of a 1024-wide screen measured from its centre.
            editor.manipulatorPanel = Build.Ui("Tools", canvas, -437, 0, 150, 768).AddComponent<LayoutGroup>();
            // These load the prefabs registered in RegisterTools under the same paths.
            editor.TileManipulatorPrefab = Resources.Load<GameObject>("Tools/Tool").GetComponent<TileManipulator>();
            editor.LOSEnemyPlacerPrefab = Resources.Load<GameObject>("Tools/LOSTool").GetComponent<LevelEditorLineOfSigthtEnemyPlacer>();
            editor.SeparatorPrefab = Resources.Load<GameObject>("Tools/Separator");
            editor.OasisEnvironment = Build.Object("OasisEnvironment");
            editor.ForestEnvironment = Build.Object("ForestEnvironment");
            editor.VolcanoEnvironment = Build.Object("VolcanoEnvironment");
            var group = Build.Object("Environments", canvas).AddComponent<ToggleGroup>();
            // types, names and EnvironmentButtons share one index, so toggle i pairs names[i] with
            // types[i]; for example, Forest maps to ForestDark.
            var types = new[] { EnvironmentType.OasisCave, EnvironmentType.ForestDark, EnvironmentType.VolcanoBeginning };
            var names = new[] { "Oasis", "Forest", "Volcano" };
            editor.EnvironmentButtons = new LevelEditorController.EnvironmentButton[3];
            for (int i = 0; i < 3; i++)
            {
                // The toggles sit 80 apart from x -300 at y 316, giving -300, -220 and -140.
                var toggle = Build.Toggle(names[i], canvas, -300 + 80 * i, 316, group);
                // Only Oasis starts on.
                toggle.isOn = i == 0;
                // The bool is ignored, so a change of choice within the group can call
                // EnvironmentChange for the toggle turned off as well as for the one turned on.
                toggle.onValueChanged.AddListener(on => editor.EnvironmentChange());
                editor.EnvironmentButtons[i] = new LevelEditorController.EnvironmentButton { Toggle = toggle, EnvironmentType = types[i] };
            }

            var picker = Build.Ui("SizePicker", canvas, 388, 336, 180, 80);
            // Two parts, height above at y 20 and width below at y -20. Each is a label and a
            // whole-number slider from 1 to 10.
            foreach (var (side, y) in new[] { ("height", 20f), ("width", -20f) })
            {
                var part = Build.Ui(side, picker.transform, 0, y, 180, 40).transform;
                Build.Text("label", part, "", -200, 0);
                var slider = Build.Ui("slider", part, 0, 0, 180, 20, typeof(Image)).AddComponent<Slider>();
                slider.minValue = 1;
                slider.maxValue = 10;
                slider.wholeNumbers = true;
            }
            // The picker component is added only after its height and width children, each with a
            // label and a slider, already exist.
            picker.AddComponent<LevelEditorBoardSziePicker>();

            // Both panels are built hidden, and the Save and Load buttons only show them.
            editor.SavePanel = SavePanel(canvas);
            editor.LoadPanel = LoadPanel(canvas);
            Build.Button("SaveButton", canvas, () => editor.SavePanel.gameObject.SetActive(true), -300, 356, "Save");
            Build.Button("LoadButton", canvas, () => editor.LoadPanel.gameObject.SetActive(true), -170, 356, "Load");
            Build.Button("ClearButton", canvas, editor.ClearSession, -40, 356, "Clear");
        }

        static LevelEditorSavePanel SavePanel(Transform canvas)
        {
            var go = Build.Ui("SavePanel", canvas, 0, 0, 1024, 768, typeof(Image));
            var panel = go.AddComponent<LevelEditorSavePanel>();
            var t = go.transform;
            // The five fields step down by 50 from y 300 to y 100, and each handler runs at the
            // end of an edit. The name field stores its text straight into FileName.
            panel.FileNameInput = ToolField("Name", t, 0, 300, text => panel.FileName = text);
            panel.optimalTokenCountInput = ToolField("OptimalTokens", t, 0, 250, panel.SetOptimalTokenCount);
            panel.subOptimalTokenCountInput = ToolField("SubOptimalTokens", t, 0, 200, panel.SetSubOptimalTokenCount);
            panel.SolutionInput = ToolField("Solution", t, 0, 150, panel.OnChangeSolution);
            panel.PreAssembledInput = ToolField("PreAssembled", t, 0, 100, panel.OnChangePreAssembled);
            // The tutorial toggle reports through onValueChanged rather than at the end of an
            // edit.
            panel.IsForcedTutorialToggle = Build.Toggle("ForcedTutorial", t, 0, 50);
            panel.IsForcedTutorialToggle.onValueChanged.AddListener(panel.OnChangeIsTutorial);
            // Each edition button passes its GameEdition value cast to int.
            Build.Button("BoxIslandEdition", t, () => panel.SetGameEdition((int)GameEdition.BoxIsland), -150, 0, "BoxIsland");
            Build.Button("HourOfCodeEdition", t, () => panel.SetGameEdition((int)GameEdition.HourOfCode), 0, 0, "HourOfCode");
            // The three warning texts start empty and are spaced 30 apart, from y -50 to y -110.
            panel.WarningText = Build.Text("Warning", t, "", 0, -50);
            panel.PreAssembleWarningText = Build.Text("PreAssembleWarning", t, "", 0, -80);
            panel.SolutionWarningText = Build.Text("SolutionWarning", t, "", 0, -110);
            // The JSON output is a text at x 300, to the right of the fields.
            panel.OutputJsonContent = Build.Text("Json", t, "", 300, 0);
            panel.ToolboxComponentPanel = Build.Ui("Toolbox", t, -350, 0, 200, 400).AddComponent<LayoutGroup>();
            panel.ToolboxOptionPrefab = Resources.Load<GameObject>("Tools/ToolboxOption");
            Build.Button("SaveLevelButton", t, panel.SaveButtonClicked, -150, -300, "Save");
            // Close only hides the panel.
            Build.Button("CloseSaveButton", t, () => go.SetActive(false), 0, -300, "Close");
            go.SetActive(false);
            return panel;
        }

        static LevelEditorBoardLoader LoadPanel(Transform canvas)
        {
            // The load panel's root carries a ToggleGroup along with its Image.
            var go = Build.Ui("LoadPanel", canvas, 0, 0, 1024, 768, typeof(Image), typeof(ToggleGroup));
            var loader = go.AddComponent<LevelEditorBoardLoader>();
            loader.BoardList = (RectTransform)Build.Ui("BoardList", go.transform, 0, 0, 400, 400).transform;
            loader.FileSelectorPrefab = Resources.Load<GameObject>("Tools/FileSelector").GetComponent<Toggle>();
            // The search field gets no end-of-edit handler. FilterBoardList is added to
            // onValueChange instead, so the list is filtered on each change of text.
            ToolField("Search", go.transform, 0, 300, null).onValueChange.AddListener(loader.FilterBoardList);
            Build.Button("LoadLevelButton", go.transform, loader.LoadLevelButtonPressed, -150, -300, "Load");
            Build.Button("RefreshButton", go.transform, loader.Refresh, 0, -300, "Refresh");
            Build.Button("CloseLoadButton", go.transform, () => go.SetActive(false), 150, -300, "Close");
            go.SetActive(false);
            return loader;
        }

        /// <summary>An entry of a list or panel, with its label; those of the tool panel lie bottom left of the screen.</summary>
        static GameObject ToolPrefab(string name, params Type[] components)
        {
            // Each prefab is built without a parent at (80, 100) and measures 140 by 30.
            var go = Build.Ui(name, null, 80, 100, 140, 30);
            // Components are added in the order given, after the object exists.
            foreach (var type in components) go.AddComponent(type);
            // Every prefab gets a Label text child, separators included.
            Build.Text("Label", go.transform);
            return go;
        }

        /// <summary>
        /// The line-of-sight enemy tool: direction toggles and a length slider from 1 to 11 at screen x 30..130, y 50
        /// (length v at x = 20 + 10v), wired to the placer as the inspector does.
        /// </summary>
        static GameObject LOSToolPrefab()
        {
            var go = ToolPrefab("LOSTool", typeof(Image), typeof(Toggle), typeof(LayoutElement), typeof(LevelEditorLineOfSigthtEnemyPlacer));
            var placer = go.GetComponent<LevelEditorLineOfSigthtEnemyPlacer>();
            // The tool's own toggle reports to ToggleValueChanged.
            go.GetComponent<Toggle>().onValueChanged.AddListener(placer.ToggleValueChanged);
            var group = Build.Object("Directions", go.transform).AddComponent<ToggleGroup>();
            // directions and names share an index, so the toggle named North calls
            // SetDirectionNorth. The four toggles sit 40 apart at x -60, -20, 20 and 60.
            var directions = new UnityAction<bool>[] { placer.SetDirectionNorth, placer.SetDirectionSouth, placer.SetDirectionEast, placer.SetDirectionWest };
            var names = new[] { "North", "South", "East", "West" };
            for (int i = 0; i < 4; i++)
            {
                var toggle = Build.Toggle(names[i], group.transform, -60 + 40 * i, -15, group);
                // North starts on. Its isOn is set before its listener is added, so setting it
                // does not call SetDirectionNorth.
                toggle.isOn = i == 0;
                toggle.onValueChanged.AddListener(directions[i]);
            }
            var length = Build.Ui("Length", go.transform, 0, -50, 100, 20, typeof(Image)).AddComponent<Slider>();
            length.minValue = 1;
            length.maxValue = 11;
            length.wholeNumbers = true;
            // The starting length of 2 is set before the listener exists, so this value is not
            // passed to the placer here.
            length.value = 2;
            // The listener binds by name to the VisionLength property setter of this placer.
            // CreateDelegate throws ArgumentException if no such method matches
            // UnityAction<float>.
            length.onValueChanged.AddListener((UnityAction<float>)Delegate.CreateDelegate(typeof(UnityAction<float>), placer, "set_VisionLength"));
            return go;
        }

        /// <summary>A toolbox choice of the save panel: its toggle, label and limit field.</summary>
        static GameObject ToolboxOptionPrefab()
        {
            var go = ToolPrefab("ToolboxOption", typeof(Image), typeof(Toggle));
            // The limit field sits 100 to the right of the option's centre and has no handler.
            ToolField("Limit", go.transform, 100, 0, null);
            return go;
        }

        static InputField ToolField(string name, Transform parent, float x, float y, UnityAction<string> onEndEdit)
        {
            var field = Build.Ui(name, parent, x, y, 200, 30, typeof(Image)).AddComponent<InputField>();
            // A null handler leaves the field without one. onEndEdit fires when editing ends, not
            // on each keystroke.
            if (onEndEdit != null) field.onEndEdit.AddListener(onEndEdit);
            return field;
        }

        /// <summary>The log list (a scroll view) that fills with entries logged through Radiant.Logger, and its clear button.</summary>
        static void DebugLogScene()
        {
            var canvas = Build.Canvas("DebugCanvas").transform;
            var list = Build.Ui("DebugLog", canvas, 0, 0, 1024, 700, typeof(Image));
            // The content has the same 1024 by 700 size as the view.
            list.AddComponent<ScrollRect>().content = (RectTransform)Build.Ui("Content", list.transform, 0, 0, 1024, 700).transform;
            var listener = list.AddComponent<DebugListener>();
            // Each entry is built from the Text of the Tools/Entry prefab.
            listener.debugInfoPrefab = Resources.Load<GameObject>("Tools/Entry").GetComponent<Text>();
            // Clear sits at y 364, above the 700-tall list, whose top edge is at 350.
            Build.Button("ClearButton", canvas, listener.ClearLog, 0, 364, "Clear");
        }
    }
}
