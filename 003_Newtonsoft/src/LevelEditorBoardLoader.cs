using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Radiant.Boxes;

/// <summary>
/// Lists the boards bundled under Resources/BoardBuilderBoards as toggles in one group, filters
/// them by search text and hands the chosen one to the editor.
/// </summary>
public class LevelEditorBoardLoader : MonoBehaviour {
	public RectTransform BoardList;
	public Toggle FileSelectorPrefab;

	private string _fileName;

	private LevelEditorController _levelEditor;
	private LevelInfo _selectedLevel;
    private Dictionary<string, Toggle> fileNames = new Dictionary<string, Toggle>();
	private ToggleGroup _toggleGroup;

	public void loadBoards()
	{
		// If there is a board list present, clear it
		foreach (Transform child in BoardList) {
			Destroy (child.gameObject);
		}

        LevelInfo[] levels = Resources.LoadAll<LevelInfo>("BoardBuilderBoards");

        foreach (LevelInfo level in levels)
        {
            Toggle boardSelector = Instantiate(FileSelectorPrefab);

            // Per-iteration copies so each listener captures its own level and name, not a shared
            // loop variable.
            LevelInfo selectedLevel = level;
            string fileName = level.Name;


            boardSelector.onValueChanged.AddListener(delegate(bool togglePressed)
            {
                // Toggles in a group also fire with false when deselected; only the newly selected
                // toggle updates the choice.
                if (togglePressed)
                {
                    _selectedLevel = selectedLevel;
                    _fileName = fileName;
                }
            });

            boardSelector.group = _toggleGroup;
            boardSelector.transform.SetParent(BoardList, false);
            boardSelector.GetComponentInChildren<Text>().text = selectedLevel.LevelPackName + " " + selectedLevel.Name;

            // Key is pack name plus board name with no separator, lowercased and without
            // underscores and spaces as the query, so "pack1 board" matches pack "Pack1", board "Board".
            fileNames[(selectedLevel.LevelPackName + selectedLevel.Name).ToLower().Replace("_", string.Empty).Replace(" ", string.Empty)] = boardSelector;

        }
	}

    /// <summary>
    /// With no toggle ever selected, the level and file name passed on are still unset.
    /// </summary>
    public void LoadLevelButtonPressed()
    {

        // Fills the save panel with the loaded board's name so saving targets the same file by
        // default.
        _levelEditor.SavePanel.FileNameInput.text = _levelEditor.SavePanel.FileName = _fileName;

        _levelEditor.LoadLevel(_selectedLevel);

        _levelEditor.LoadPanel.gameObject.SetActive(false);
    }
    public void Refresh()
    {
        loadBoards();
    }
	private void Awake () {
		_toggleGroup = GetComponent<ToggleGroup> ();
	}

	private void Start () {
		_levelEditor = FindObjectOfType<LevelEditorController> ();
        loadBoards();
	}

    public void FilterBoardList(string queryString)
    {
        // Underscores and spaces are stripped so the query matches the key format; an empty query
        // matches and shows every board.
        queryString = queryString.ToLower().Trim().Replace("_", string.Empty).Replace(" ",  string.Empty);

        foreach(KeyValuePair<string, Toggle> boards in fileNames)
        {
            boards.Value.gameObject.SetActive(boards.Key.Contains(queryString));
        }
    }
}
