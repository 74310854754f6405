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
    private Dictionary<string, Toggle> _togglesBySearchKey = new Dictionary<string, Toggle>();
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

            // Key is pack name plus board name with no separator, in the query's form, so
            // "pack1 board" matches pack "Pack1", board "Board".
            _togglesBySearchKey[SearchForm(selectedLevel.LevelPackName + selectedLevel.Name)] = boardSelector;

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

    /// <summary>
    /// Lowercased, with underscores and spaces stripped, so keys and queries compare alike.
    /// </summary>
    private static string SearchForm(string text)
    {
        return text.ToLower().Trim().Replace("_", string.Empty).Replace(" ",  string.Empty);
    }

    public void FilterBoardList(string queryString)
    {
        // The query takes the key's form; an empty query matches and shows every board.
        queryString = SearchForm(queryString);

        foreach(KeyValuePair<string, Toggle> entry in _togglesBySearchKey)
        {
            entry.Value.gameObject.SetActive(entry.Key.Contains(queryString));
        }
    }
}
