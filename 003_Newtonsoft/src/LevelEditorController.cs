/*
 * Runs a Unity level editor in which the user builds a Boxes game board by clicking tiles with a
 * chosen tool, changes its size and environment, and undoes or redoes each step. Every edit makes
 * a new BoxesGameBoard and assigns it to CurrentBoard. That setter pushes the board onto a history
 * stack, redraws the scene board, records an operation and writes the whole history to a JSON
 * file. Undo and redo move boards between paired stacks and redraw. Start restores the last saved
 * session if there is one, then fills the tool panel over several frames.
 */
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes;
using Radiant.Boxes.Parser;
using Radiant.Core;
using UnityEngine;
using UnityEngine.UI;

public class LevelEditorController : MonoBehaviour
{
    #region SerializableClasses

    /// <summary>
    /// Pairs one environment toggle in the UI with the environment it selects; EnvironmentChange
    /// uses the first pair whose toggle is on.
    /// </summary>
    [System.Serializable]
    public struct EnvironmentButton
    {
        public Toggle Toggle;
        public EnvironmentType EnvironmentType;
    }

    #endregion

    #region Constants

    public const int DEFAULT_BOARD_WIDTH = 3;
    public const int DEFAULT_BOARD_HEIGHT = 3;

    #endregion

    #region Unity Editor Linked Variables

    public LayoutGroup manipulatorPanel;
    public LevelEditorSavePanel SavePanel;
    public LevelEditorBoardLoader LoadPanel;

    public LevelEditorLineOfSigthtEnemyPlacer LOSEnemyPlacerPrefab;
    public GameObject SeparatorPrefab;
    public TileManipulator TileManipulatorPrefab;

    /// <summary>
    /// At least one of these toggles must be on whenever EnvironmentChange runs, or its First()
    /// call throws.
    /// </summary>
    public EnvironmentButton[] EnvironmentButtons;

    public GameObject OasisEnvironment;
    public GameObject OasisEnvController;
    public GameObject ForestEnvironment;
    public GameObject ForestEnvController;
    public GameObject VolcanoEnvironment;
    public GameObject VolcanoEnvController;

    #endregion

    #region Private Fields

    private LevelEditorBoardSziePicker _sizePicker;
    /// <summary>
    /// The top of this stack is always the current board. It is seeded with an empty board that
    /// sits beneath every recorded change, so Peek still has a board after every change has been
    /// undone.
    /// </summary>
    private Stack<BoxesGameBoard> _boardHistory = new Stack<BoxesGameBoard>(new[] { new BoxesGameBoard() });
    /// <summary>
    /// Each stack of boards moves in step with its matching stack of operations: a BoardChanged
    /// operation moves one board between _boardHistory and this stack.
    /// </summary>
    private readonly Stack<BoxesGameBoard> _boardRedoHistory = new Stack<BoxesGameBoard>();
    private Stack<LevelEditorOperation> _operationHistory = new Stack<LevelEditorOperation>();
    private readonly Stack<LevelEditorOperation> _operationRedoHistory = new Stack<LevelEditorOperation>();
    private string _workingBoardSavePath;
    private GameObject _currentEnv;
    private GameObject _currentEnvController;
    private ToggleGroup _toggleGroup;

    /// <summary>
    /// Set to true in Start and never reset in this class.
    /// </summary>
    public static bool IsInLevelEditor = false;

    #endregion

    #region Public Fields

    /// <summary>
    /// Blocks keyboard and mouse editing in Update while the save or load panel is open.
    /// </summary>
    public bool AllowInteraction
    {
        get
        {
            return !SavePanel.gameObject.activeSelf &&
                   !LoadPanel.gameObject.activeSelf;
        }
    }

    public int Height { get { return CurrentBoard.BoardHeight; } }
    public int Width { get { return CurrentBoard.BoardWidth; } }

    public BoxesGameBoard CurrentBoard
    {
        get { return _boardHistory.Peek(); }
        // Order matters: the board is pushed before MapToUnityBoard, which reads the size from
        // CurrentBoard. A new edit clears both redo stacks, so anything undone earlier can no
        // longer be redone.
        set
        {
            GameController.GameBoard = value;
            _boardHistory.Push(value);
            MapToUnityBoard(value);
            _operationHistory.Push(LevelEditorOperation.BoardChanged);
            _operationRedoHistory.Clear();
            SaveSession();
            _boardRedoHistory.Clear();
        }
    }
    public IManipulator CurrentManipulator { get; set; }

    #endregion

    #region Unity Methods

    void Start()
    {
        IsInLevelEditor = true;
        // The editor is opened on its own, without the download that sets up the board assets.
        if (PrefabRegistry.BoardAssets == null)
        {
            PrefabRegistry.BoardAssets = new BoardAssetsResourceLoader();
        }
        // Every tool toggle joins this single group, so only one can be on at a time.
        _toggleGroup = gameObject.AddComponent<ToggleGroup>();
        // Must be found before any MapToUnityBoard call, which writes the size to this picker.
        _sizePicker = FindObjectOfType<LevelEditorBoardSziePicker>();
        _workingBoardSavePath = Application.persistentDataPath + "/LevelEditor/WorkingBoard.json";

        //load board from last session
        LevelEditorSessionInfo savedSessionBoard = LoadBoardFromLastSession();
        // A restored session is applied without the CurrentBoard setter, so no extra history entry
        // is recorded and the file is not rewritten. Stack.ToArray lists the top first, so
        // reversing it before building the stack puts the same board back on top.
        if (savedSessionBoard != null)
        {
            _boardHistory = new Stack<BoxesGameBoard>(savedSessionBoard.BoardHistory.Select(i => i.ToGameBoard()).Reverse());
            GameController.GameBoard = CurrentBoard;
            MapToUnityBoard(CurrentBoard);
            _operationHistory = new Stack<LevelEditorOperation>(savedSessionBoard.OperationHistory.Reverse());
            Camera.main.transform.position = savedSessionBoard.CameraPosition;
        }
        //If there was no last session create new board with default size
        else
        {
            CurrentBoard = new BoxesGameBoard(DEFAULT_BOARD_WIDTH, DEFAULT_BOARD_HEIGHT);
        }

        // Redraws the board a second time, now under the environment whose toggle is on.
        EnvironmentChange();

        StartCoroutine(LoadTools());
    }

    /// <summary>
    /// Centres the board inside the largest board an environment can hold. For example, if the
    /// maximum width were 9 and the board 3 wide, x would be (9 - 3) / 2 = 3. In ForestDark the
    /// depth offset stays 0.
    /// </summary>
    void MoveBoardToCenter(GameObject boardRoot, int boardHeight, int boardWidth)
    {
        float offsetHeight = 0f;
        if (EnvironmentController.CurrentEnvironment != EnvironmentType.ForestDark)
        {
            offsetHeight = (BoxIsland.Manager.LevelManager.MAX_ENVIRONMENT_BOARD_HEIGHT - boardHeight) / 2f;
        }
        boardRoot.transform.position = new Vector3((BoxIsland.Manager.LevelManager.MAX_ENVIRONMENT_BOARD_WIDTH - boardWidth) / 2f, boardRoot.transform.position.y, offsetHeight);
    }

    #endregion

    #region Tool Panels

    /// <summary>
    /// Runs as a coroutine and yields after each enum value, so buttons appear over several frames
    /// instead of all at once. EdgeTile is skipped before the yield, while tile types without a
    /// prefab still take a frame.
    /// </summary>
    System.Collections.IEnumerator LoadTools()
    {
        var seperator = Instantiate(SeparatorPrefab);
        seperator.transform.SetParent(manipulatorPanel.transform);
        seperator.transform.localScale = Vector3.one;
        seperator.GetComponentInChildren<Text>().text = "Tiles:";
        yield return null;
        foreach (TileType tileType in Radiant.Core.Utils.EnumValues<TileType>())
        {
            // EdgeTile, DeathTrap and None never get a tool button.
            if (tileType == TileType.EdgeTile) continue;
            if (PrefabRegistry.ExsitsPrefab(tileType))
            {
                TileManipulator manipulator = Instantiate(TileManipulatorPrefab);
                AddManipulator(manipulator);
                manipulator.Setup(tileType);
                if (tileType == TileType.WhiteTile)
                {
                    // WhiteTile becomes the tool active at start, without its toggle being
                    // switched on.
                    CurrentManipulator = manipulator;
                }
            }

            yield return null;
        }
        seperator = Instantiate(SeparatorPrefab);
        seperator.transform.SetParent(manipulatorPanel.transform);
        seperator.transform.localScale = Vector3.one;
        seperator.GetComponentInChildren<Text>().text = "Board Objects:";
        foreach (BoardObjectType boardObjType in Radiant.Core.Utils.EnumValues<BoardObjectType>())
        {
            if (boardObjType == BoardObjectType.DeathTrap) continue;
            if (boardObjType == BoardObjectType.None) continue;
            
            // Line-of-sight enemies get their own placer prefab; every other board object uses the
            // generic tile manipulator.
            if(boardObjType == BoardObjectType.LineOfSightEnemy)
            {
                LevelEditorLineOfSigthtEnemyPlacer LOSPlacer = Instantiate(LOSEnemyPlacerPrefab);
                AddManipulator(LOSPlacer);
                LOSPlacer.Setup(boardObjType);
            }
            else
            {
                TileManipulator manipulator = Instantiate(TileManipulatorPrefab);
                AddManipulator(manipulator);
                manipulator.Setup(boardObjType);
            }
            yield return null;
        }
    }

    #endregion

    #region Interactions Public Methods

    /// <summary>
    /// The level's board goes through the CurrentBoard setter, so loading a level can be undone
    /// like any edit.
    /// </summary>
    public void LoadLevel(LevelInfo selectedLevel)
    {
        CurrentBoard = selectedLevel.GetGameBoard();
        SavePanel.SetLevel(selectedLevel);
    }
    public void AddManipulator(TileManipulator manipulator)
    {
        manipulator.transform.SetParent(manipulatorPanel.transform);
        manipulator.transform.localScale = Vector3.one;
        var toggle = manipulator.GetComponentInChildren<Toggle>();
        toggle.group = _toggleGroup;
        toggle.isOn = false;
        // Only switching a toggle on selects its tool; switching it off leaves CurrentManipulator
        // unchanged.
        toggle.onValueChanged.AddListener(delegate(bool isChecked)
        {
            if (isChecked)
            {
                ManipulatorSelected(manipulator);
            }
        });
    }

    /// <summary>
    /// Removes whatever sits on the clicked location: the victory spot, a star and a board object.
    /// The tiles are left as they are. A new board, and so a history entry, is made only when
    /// something was actually removed.
    /// </summary>
    public void TileRightClick(Tile tile)
    {
        var boardItems = CurrentBoard.BoardObjects.ToDictionary();
        var tiles = CurrentBoard.Tiles.ToDictionary();
        var stars = CurrentBoard.StarsLocations.ToList();
        var victoryLocation = CurrentBoard.VictoryLocation;
        var clickedObject = false;
        if (victoryLocation == tile.Location)
        {
            victoryLocation = null;
            clickedObject = true;
        }
        if (stars.Contains(tile.Location))
        {
            stars.Remove(tile.Location);
            clickedObject = true;
        }
        if (boardItems.ContainsKey(tile.Location))
        {
            boardItems.Remove(tile.Location);
            clickedObject = true;
        }
        if (clickedObject)
        {
            // Collected stars restart at 0 on every board rebuilt from a click.
            CurrentBoard = new BoxesGameBoard(Width, Height, false, false, victoryLocation, stars, 0, boardItems, tiles);
        }
    }

    /// <summary>
    /// Asks the current tool what the click changes, then applies that change to copies of the
    /// board's collections. Most paths end by pushing a new board, even when nothing was added.
    /// </summary>
    public void TileClick(Tile tile)
    {
        if (CurrentManipulator == null)
        {
            return;
        }

        var changes = CurrentManipulator.Manipulate(tile);

        var boardItems = CurrentBoard.BoardObjects.ToDictionary();
        var tiles = CurrentBoard.Tiles.ToDictionary();
        var stars = CurrentBoard.StarsLocations.ToList();
        // Stays null unless a victory spot is placed; the ?? at the end then keeps the existing
        // victory location.
        Location victoryLocation = null;

        if (changes.PlacingBoardObject)
        {
            // Only one hero is kept: the old hero's entry is removed before the new one is
            // written.
            if (changes.PlacingHero)
            {
                if (CurrentBoard.ContainsHero)
                {
                    boardItems.Remove(CurrentBoard.HeroLocation);  // if there is already a hero. Remove it
                }
                boardItems[tile.Location] = changes.BoardObject;
            }
            else if (changes.PlacingVictoryObject)
            {
                if (CurrentBoard.WithinBoardBounds(tile.Location) && !BoxesGameBoard.IsDeathTile(tile.Type))
                {
                    victoryLocation = tile.Location;
                }
            }
            else if (changes.PlacingStarObject)
            {
                if (CurrentBoard.WithinBoardBounds(tile.Location) && !BoxesGameBoard.IsDeathTile(tile.Type))
                {
                    stars.Add(tile.Location);
                }
            }
            else if (changes.BoardObject == null)
            {
                boardItems.Remove(tile.Location);  // BoardObject is null so we are removing BoardObject
            }
            else
            {
                // Ordinary objects are never placed on death tiles; returning here records no
                // history entry.
                if (BoxesGameBoard.IsDeathTile(tile.Type))
                {
                    return;
                }
                boardItems[tile.Location] = changes.BoardObject;
            }
        }
        else
        {
            // A tile tool only sets the tile type at the clicked location; objects on it are kept.
            tiles[tile.Location] = changes.TileType;
        }

        CurrentBoard = new BoxesGameBoard(Width, Height, false, false, victoryLocation ?? CurrentBoard.VictoryLocation, stars, 0, boardItems, tiles);
    }

    public void EnvironmentChange()
    {
        // Oasis scenery is shown for every type except the forest and volcano ones.
        EnvironmentType type = EnvironmentButtons.Where(button => button.Toggle.isOn).Select(button => button.EnvironmentType).First();
        // Only the chosen environment's scenery is shown, grouped as the tiles' looks are.
        OasisEnvironment.SetActive(type != EnvironmentType.ForestDark && type != EnvironmentType.VolcanoBeginning && type != EnvironmentType.VolcanoEnd);
        
        ForestEnvironment.SetActive(type == EnvironmentType.ForestDark);

        VolcanoEnvironment.SetActive(type == EnvironmentType.VolcanoBeginning || type == EnvironmentType.VolcanoEnd);

        FindObjectOfType<EnvironmentController>().Type = type;

        // Redrawing also re-centres the board, since MoveBoardToCenter's depth offset depends on
        // the current environment.
        MapToUnityBoard(CurrentBoard);
    }

    #endregion

    #region Serializer Stuff
    private void MapToUnityBoard(BoxesGameBoard state)
    {
        _sizePicker.DisplaySize(Width, Height);   // changing the height and width display
        // Destroy HeroTrail. Doing so because we are destrying the hero. (To make way for a new one)
        foreach (HeroTrail heroTrail in FindObjectsOfType<HeroTrail>())
        {
            Destroy(heroTrail.gameObject);
        }
        // Create the visuals again, on a new board: UnityBoard keeps using a board it finds,
        // whatever its size.
        GameObject oldBoard = GameObject.FindGameObjectWithTag("Board");
        if (oldBoard != null)
        {
            DestroyImmediate(oldBoard);
        }
        // The new board's root object is centred for the current environment right after it is
        // built.
        GameObject rootGameObject = UnityBoard.MapOntoUnityBoard(state);
        MoveBoardToCenter(rootGameObject, state.BoardHeight, state.BoardWidth);
    }
    /// <summary>
    /// Called with a slider value; the cast drops the fraction, so 4.7 becomes 4. Unlike the click
    /// paths, this keeps the collected stars count. Each slider change pushes its own history
    /// entry.
    /// </summary>
    public void SetBoardHeight(float height)
    {
        CurrentBoard = new BoxesGameBoard(Width, (int)height, false, false, CurrentBoard.VictoryLocation, CurrentBoard.StarsLocations, CurrentBoard.CollectedStars,
            CurrentBoard.BoardObjects, CurrentBoard.Tiles);
    }
    // Function which is linked to slider to change width
    public void SetBoardWidgth(float width)
    {
        CurrentBoard = new BoxesGameBoard((int)width, Height, false, false, CurrentBoard.VictoryLocation, CurrentBoard.StarsLocations, CurrentBoard.CollectedStars,
            CurrentBoard.BoardObjects, CurrentBoard.Tiles);
    }
    #endregion

    #region Serialize Board Methods
    public void ManipulatorSelected(IManipulator manipulator)
    {
        CurrentManipulator = manipulator;
    }

    #endregion

    #region Session State Methods

    /// <summary>
    /// Writes the full board and operation history, plus the camera position, on every board
    /// change. Stack order is stored top first.
    /// </summary>
    public void SaveSession()
    {
        var session = new LevelEditorSessionInfo
        {
            BoardHistory = _boardHistory.Select(i => new SavedGameBoard(i)).ToArray(),
            OperationHistory = _operationHistory.ToArray(),
            CameraPosition = Camera.main.transform.position
        };
        // WriteAllText fails when the folder is missing, so the LevelEditor folder is created
        // first.
        System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_workingBoardSavePath));
        System.IO.File.WriteAllText(_workingBoardSavePath, Newtonsoft.Json.JsonConvert.SerializeObject(session));
    }

    /// <summary>
    /// Null when no session was saved.
    /// </summary>
    public LevelEditorSessionInfo LoadBoardFromLastSession()
    {
        if (!System.IO.File.Exists(_workingBoardSavePath))
        {
            return null;
        }
        // Read and parse errors are not caught here and reach the caller, which is Start.
        return Newtonsoft.Json.JsonConvert.DeserializeObject<LevelEditorSessionInfo>(System.IO.File.ReadAllText(_workingBoardSavePath));
    }

    #endregion

    #region Undo/Redo

    void Update()
    {
        if (!AllowInteraction)
        {
            return;
        }

        // Undo and redo fire when Z or Y is released while the left Control key is held; the right
        // Control key is not checked.
        if (Input.GetKey(KeyCode.LeftControl))
        {
            if (Input.GetKeyUp(KeyCode.Z))
            {
                UndoAction();
            }
            if (Input.GetKeyUp(KeyCode.Y))
            {
                RedoAction();
            }
        }

        bool leftClick = Input.GetMouseButtonDown(0);
        bool rightClick = Input.GetMouseButtonDown(1);

        if (leftClick || rightClick)
        {
            Vector3 mousePosition = Input.mousePosition;

            Ray ray = Camera.main.ScreenPointToRay(mousePosition);
            RaycastHit hit;

            Physics.Raycast(ray, out hit);

            // A click may hit a child collider of a tile, so the tile is also looked up on the
            // parents. When both buttons go down in the same frame, the left click wins.
            if (hit.collider)
            {
                var tile = hit.collider.GetComponent<Tile>();
                if (tile == null)
                {
                    tile = hit.collider.GetComponentInParent<Tile>();
                }
                if (tile != null)
                {
                    if (leftClick)
                    {
                        TileClick(tile);
                    }
                    else
                    {
                        TileRightClick(tile);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the top board onto the redo stack and redraws the board now on top. With a fresh
    /// session, one undo leaves the empty seed board showing.
    /// </summary>
    public void UndoAction()
    {
        if (_operationHistory.Count > 0)
        {
            LevelEditorOperation undoneOperation = _operationHistory.Pop();
            _operationRedoHistory.Push(undoneOperation);
            switch (undoneOperation)
            {
                case LevelEditorOperation.BoardChanged:
                    _boardRedoHistory.Push(_boardHistory.Pop());
                    MapToUnityBoard(CurrentBoard);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Relies on both redo stacks being filled together by UndoAction and emptied together by the
    /// CurrentBoard setter, so a board is there to pop.
    /// </summary>
    public void RedoAction()
    {
        if (_operationRedoHistory.Count > 0)
        {
            LevelEditorOperation redoneOperation = _operationRedoHistory.Pop();
            _operationHistory.Push(redoneOperation);

            switch (redoneOperation)
            {
                case LevelEditorOperation.BoardChanged:
                    _boardHistory.Push(_boardRedoHistory.Pop());
                    MapToUnityBoard(CurrentBoard);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Resets to the seed board, then sets a default 3 by 3 board through the setter, which records
    /// one change, redraws and saves.
    /// </summary>
    public void ClearSession()
    {
        _boardHistory.Clear();
        _boardRedoHistory.Clear();
        _operationHistory.Clear();
        _operationRedoHistory.Clear();
        _boardHistory.Push(new BoxesGameBoard());
        CurrentBoard = new BoxesGameBoard(DEFAULT_BOARD_WIDTH, DEFAULT_BOARD_HEIGHT);
        MapToUnityBoard(CurrentBoard);
        SaveSession();
    }

    #endregion
}
