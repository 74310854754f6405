/*
 * Level editor panel that gathers a level's metadata from UI inputs: token counts, toolbox actions
 * with limits, solution, pre-assembled program, tutorial flag and game edition. It shows a live
 * syntax-highlighted JSON preview and writes the JSON to a file. Each setter and listener updates
 * its value and then calls UpdateJsonOuptput, which rebuilds a LevelInfo from the current board
 * and panel state. Toolbox state lives in two dictionaries, one for toggles and one for limits,
 * joined when the LevelInfo is built. SetLevel loads an existing level into the same values and
 * inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Radiant.Boxes;
using Radiant.Boxes.Parser;
using Radiant.Core;
using Radiant.Boxes.Action;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelEditorSavePanel : MonoBehaviour
{
    public InputField optimalTokenCountInput;
    public InputField subOptimalTokenCountInput;
    public LayoutGroup ToolboxComponentPanel;
    public InputField FileNameInput;
    public InputField PreAssembledInput;
    public InputField SolutionInput;
    public Toggle IsForcedTutorialToggle;
    public Text WarningText;
    public Text PreAssembleWarningText;
    public Text SolutionWarningText;
    public Text OutputJsonContent;
    public GameObject ToolboxOptionPrefab;

    private LevelEditorController _levelEditor;
    /// <summary>
    /// Set by MakeToolboxList so that Start builds the empty default list only if no level was
    /// loaded first.
    /// </summary>
    private bool _hasLoadedToolboxList;

    public int OptimalTokenCount { get; set; }

    public int SubOptimalTokenCount { get; set; }

    public string FileName { get; set; }

    public string Solution { get; set; }

    public string PreAssembled { get; set; }

    public bool IsForcedTutorial { get; set; }

    /// <summary>
    /// Until SetGameEdition runs, this holds the enum's zero value, which also names the save
    /// subfolder.
    /// </summary>
    private GameEdition GameEdition;

    /// <summary>
    /// Records whether each action's toggle is on; only actions that are on reach the saved
    /// toolbox.
    /// </summary>
    readonly Dictionary<ActionType, bool> _activeActions = new Dictionary<ActionType, bool>();
    /// <summary>
    /// Holds each action's limit, with -1 when no valid integer was entered.
    /// </summary>
    readonly Dictionary<ActionType, int> _toolBoxSetup = new Dictionary<ActionType, int>();

    /// <summary>
    /// Looked up lazily and again whenever the cached reference is null or destroyed, since Unity's
    /// bool conversion on objects covers both cases.
    /// </summary>
    private LevelEditorController LevelEditor
    {
        get
        {
            if (!_levelEditor)
            {
                _levelEditor = FindObjectOfType<LevelEditorController>();
            }
            return _levelEditor;
        }
    }

    private void Start()
    {
        if (!_hasLoadedToolboxList)
        {
            FileName = string.Empty;
            MakeToolboxList(new Dictionary<ActionType, int>());
        }
    }

    private void OnEnable()
    {
        // The checks run in priority order and only the first failing one is shown. For example, a
        // board with a hero and a victory location but 2 stars reads "There are 2 stars in the
        // board".
        if (LevelEditor.CurrentBoard.HeroLocation == null)
        {
            WarningText.text = "No hero location on board";
        }
        else if (LevelEditor.CurrentBoard.VictoryLocation == null && LevelEditor.CurrentBoard.StarsLocations.Count < 1)
        {
            WarningText.text = "There is no Victory Location Set and no stars are configured";
        }
        else if (LevelEditor.CurrentBoard.StarsLocations.Count != 3)
        {
            WarningText.text = "There are " + LevelEditor.CurrentBoard.StarsLocations.Count + " stars in the board";
        }
        else
        {
            WarningText.text = string.Empty;
        }

        UpdateJsonOuptput();
    }

    private void MakeToolboxList(Dictionary<ActionType, int> selected)
    {
        _hasLoadedToolboxList = true;
        // DestroyImmediate is needed here: Destroy would defer removal, childCount would never
        // drop, and the loop would not end.
        while (ToolboxComponentPanel.transform.childCount > 0)
        {
            DestroyImmediate(ToolboxComponentPanel.transform.GetChild(0).gameObject);
        }

        // Only the toggle map is cleared; every limit entry except OnStart is overwritten in the
        // loop below.
        _activeActions.Clear();

        Func<ActionType, UnityEngine.Events.UnityAction<bool>> toggleListener = actionType => isTogglePressed =>
        {
            _activeActions[actionType] = isTogglePressed;
            UpdateJsonOuptput();
        };

        Func<ActionType, UnityEngine.Events.UnityAction<string>> numLimitListener = actionType => inputText =>
        {
            int limitValue;

            if (int.TryParse(inputText, out limitValue))
            {
                this._toolBoxSetup[actionType] = limitValue;
            }
            else
            {
                // Text that is not an integer, including empty text, stores -1, so "5" gives 5 and
                // "abc" gives -1.
                this._toolBoxSetup[actionType] = -1;
            }

            UpdateJsonOuptput();
        };

        foreach (ActionType actionType in Radiant.Core.Utils.EnumValues<ActionType>())
        {
            // OnStart is never offered as a toolbox choice.
            if (actionType == ActionType.OnStart)
            {
                continue;
            }

            // Actions missing from the given selection start with limit -1 and their toggle off.
            this._toolBoxSetup[actionType] = !selected.ContainsKey(actionType) ? -1 : selected[actionType];

            Toggle tool = Instantiate(this.ToolboxOptionPrefab).GetComponent<Toggle>();
            tool.transform.SetParent(this.ToolboxComponentPanel.transform);
            tool.transform.localScale = Vector3.one;
            tool.GetComponentsInChildren<Text>(true).First().text = actionType.ToString();

            // The toggle state and the active-map entry are both set from the selection before any
            // listener is attached.
            this._activeActions[actionType] = tool.isOn = selected.ContainsKey(actionType);

            var inputField = tool.GetComponentsInChildren<InputField>(true).First();
            inputField.onValueChange.AddListener(numLimitListener(actionType));
            inputField.text = _toolBoxSetup[actionType].ToString();

            tool.onValueChanged.AddListener(toggleListener(actionType));
        }
    }

    public void SetOptimalTokenCount(string input)
    {
        // Input that does not parse leaves the previous count and the preview unchanged.
        int optimalNum = 0;

        if (int.TryParse(input, out optimalNum))
        {
            OptimalTokenCount = optimalNum;
            UpdateJsonOuptput();
        }
    }

    public void OnChangeSolution(string input)
    {
        // Clearing first means a rejected or empty input never leaves an earlier solution in the
        // preview or the saved level.
        Solution = string.Empty;
        UpdateJsonOuptput();

        if (input == string.Empty)
        {
            SolutionWarningText.text = string.Empty;
            return;
        }

        var tree = BoxesParser.ParseTree(input);
        if (tree == null)
        {
            SolutionWarningText.text = "Unable to parse Solution";
            return;
        }
        SolutionWarningText.text = string.Empty;
        // The parsed program is run against the current board, and the resulting board state is
        // checked for victory and stars.
        var finalBoardState = tree.Perform(LevelEditor.CurrentBoard);

        if (!BoxesActionTree.InVictoryState(finalBoardState))
        {
            SolutionWarningText.text = "Solution does not bring to victory";
            return;
        }

        // This rejects the solution when the board has stars and the final state still lists some.
        if (LevelEditor.CurrentBoard.StarsLocations.Count > 0 && finalBoardState.StarsLocations.Count > 0) {
            SolutionWarningText.text = "Solution only takes " + finalBoardState.CollectedStars + " stars out of " + LevelEditor.CurrentBoard.StarsLocations.Count;
            return;
        }

        SolutionWarningText.text = string.Empty;
        Solution = input;
        UpdateJsonOuptput();
    }

    public void OnChangePreAssembled(string input)
    {
        // Same clear-then-validate pattern as OnChangeSolution, but the only check is that the
        // text parses.
        PreAssembled = string.Empty;
        UpdateJsonOuptput();

        if (input == string.Empty)
        {
            PreAssembleWarningText.text = string.Empty;
            return;
        }

        var tree = BoxesParser.ParseTree(input);
        if (tree == null)
        {
            PreAssembleWarningText.text = "Unable to parse preassemble";
            return;
        }

        PreAssembleWarningText.text = string.Empty;
        PreAssembled = input;
        UpdateJsonOuptput();
    }

    public void OnChangeIsTutorial(bool ison)
    {
        IsForcedTutorial = ison;
        UpdateJsonOuptput();
    }

    public void SetSubOptimalTokenCount(string input)
    {
        int subOptimalNum = 0;

        if (int.TryParse(input, out subOptimalNum))
        {
            SubOptimalTokenCount = subOptimalNum;
            UpdateJsonOuptput();
        }
    }

    public void SetGameEdition(int edition)
    {
        // The int is cast straight to the enum with no range check, so 1 becomes the member whose
        // value is 1.
        this.GameEdition = (GameEdition)edition;
        UpdateJsonOuptput();
    }

    private void UpdateJsonOuptput()
    {
        // The preview uses Unity rich-text color tags produced by SyntaxHighlightJson over
        // indented JsonUtility output.
        OutputJsonContent.text = SyntaxHighlightJson(JsonUtility.ToJson(CreateLevelInfo(), true));
    }

    private LevelInfo CreateLevelInfo()
    {
        // Joins the two maps on action type and keeps the limits of toggled actions. For example,
        // toggles {A: on, B: off} with limits {A: 3, B: 2} give {A: 3}.
        var activeActions = (from tool in _activeActions
                             from setup in _toolBoxSetup
                             where setup.Key == tool.Key
                             where tool.Value
                             select setup).ToDictionary(i => i.Key, i => i.Value);

        return new LevelInfo(
            LevelEditor.CurrentBoard,
            activeActions,
            OptimalTokenCount,
            SubOptimalTokenCount,
            IsForcedTutorial,
            Solution == null ? string.Empty : Solution,
            PreAssembled == null ? string.Empty : PreAssembled);
    }

    public void SaveButtonClicked()
    {
        var levelInfo = CreateLevelInfo();

        var jsonLevelInfo = JsonUtility.ToJson(levelInfo, true);

        //Save to boxes Resource folder
        string savePath = Application.dataPath + "/GameAssets/Resources/GeneratedLevels/" + this.GameEdition;

        // The folder sits under Application.dataPath, named after the GameEdition member, and is
        // created if it is missing.
        if (!System.IO.Directory.Exists(savePath))
        {
            System.IO.Directory.CreateDirectory(savePath);
        }

        string fullPath = savePath + "/" + FileName + ".json";

        // File.CreateText overwrites any existing file with the same name.
        using (System.IO.StreamWriter writer = System.IO.File.CreateText(fullPath))
        {
            writer.Write(jsonLevelInfo);
        }

        Debug.Log("Saved " + FileName + " to " + fullPath);
    }

    public void SetLevel(LevelInfo selectedLevel)
    {
        // Rebuilding the toolbox first sets _hasLoadedToolboxList, so a later Start leaves this
        // level's selection in place.
        MakeToolboxList(selectedLevel.ToolBoxSetup.ToDictionary(i => i.Key, i => i.Value));

        // Each line assigns the property and writes the same value into its input field in one
        // expression.
        this.optimalTokenCountInput.text = (OptimalTokenCount = selectedLevel.OptimalTokenCount).ToString();
        this.subOptimalTokenCountInput.text = (SubOptimalTokenCount = selectedLevel.SubOptimalTokenCount).ToString();
        this.SolutionInput.text = (Solution = selectedLevel.Solution == null ? string.Empty : selectedLevel.Solution);
        this.PreAssembledInput.text = (PreAssembled = selectedLevel.PreAssembled == null ? string.Empty : selectedLevel.PreAssembled);
        this.IsForcedTutorialToggle.isOn = (IsForcedTutorial = selectedLevel.IsForcedTutorial);
    }

    public string SyntaxHighlightJson(string original)
    {
        // The pattern matches JSON tokens: quoted strings with escapes and an optional trailing
        // colon, true/false/null, and numbers. The ¤ placeholder is swapped for a double quote so
        // the verbatim string needs no escaped quotes.
        return Regex.Replace(
                    original,
                    @"(¤(\\u[a-zA-Z0-9]{4}|\\[^u]|[^\\¤])*¤(\s*:)?|\b(true|false|null)\b|-?\d+(?:\.\d*)?(?:[eE][+\-]?\d+)?)".Replace('¤', '"'),
        match =>
        {
            var color = "brown";
            // A string ending in a colon is a key and shown Grey; other strings are brown.
            if (Regex.IsMatch(match.Value, @"^¤".Replace('¤', '"')))
            {
                if (Regex.IsMatch(match.Value, ":$"))
                {
                    color = "Grey";
                }
                else
                {
                    color = "brown";
                }
            }
            else if (Regex.IsMatch(match.Value, "true|false"))
            {
                color = "blue";
            }
            else if (Regex.IsMatch(match.Value, "null"))
            {
                color = "purple";
            }
            // Numbers keep the brown default, because they match none of the tests above.
            return "<color=\"" + color + "\">" + match + "</color>";
        });
    }
}
