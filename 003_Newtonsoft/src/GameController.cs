/*
 * Runs one puzzle level, mostly through static members. Awake registers the instance and its
 * SimulationController, and Start loads the current level's board, sets up the tool box and
 * camera, and raises OnGameBoardChanged. StartSimulation hands an action tree to
 * SimulationController with a completion callback that scores the run. That callback either resets
 * the level or records the win and shows results. NotifyBoardUpdate keeps CollectedStars in step
 * during a run, and OnDestroy clears the static board, event subscribers and the leaf-opening
 * hook.
 */
using System;
using UnityEngine;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Boxes.Parser;
using Radiant.Core.ActionTree;
using UnityEngine.UI;
using Radiant.Core;

public class GameController : MonoBehaviour 
{
	public static event Action<BoxesGameBoard> OnGameBoardChanged;
	public static event Action OnSimulationStart;
	public static event Action OnSimulationEnds;
	
	private static GameController Instance
	{
		get
		{
			// Logs when no instance is registered, and returns null anyway.
			if(s_instance == null)
			{
				Debug.LogError("GameController called but not instantiated yet!");	
			}
			return s_instance;
		}
	}
	
	public static SimulationController SimulationController { get; private set; }
	public static BoxesGameBoard GameBoard { get; set; }
	
	private static GameController s_instance;
	public static bool HasInstance { get; private set; }
	
	public static bool SimulatedAndWonLevel = false;
	public AudioEmitter VictorySound;
	
	/// <summary>
	/// Reset in Awake and at each simulation start, updated by NotifyBoardUpdate and read by
	/// GetNumberOfStars.
	/// </summary>
	public static int CollectedStars {get; private set; }
	
	#region Level Utilities
	public static ILevelManager LevelManager
	{
		get { return Managers.LevelManager; }
	}
	
	private int CurrentLevel
	{
		get { return LevelManager.CurrentLevel; }
	}
	
	public static bool IsCorrectSolution { get; set; }
	#endregion
	
	#region Unity Callbacks
	private void Awake()
	{
		if(s_instance != null)
		{
			Debug.LogError("Two GameControllers active at the same time?!");
		}
		// A second controller replaces the first after logging.
		s_instance = this;
		HasInstance = true;
		SimulatedAndWonLevel = false;
		
		CollectedStars = 0;
		SoundController.SetDefaultVolume();
		SimulationController = GetComponent<SimulationController>();
	}

	public static void SetupCodeCanvas ()
	{
		UIController.AgnosticTutorialController.ShowOverlayTutorials();
	}

	public static void AssembleTokenTree ()
	{
		// Null or empty means there is no preassembled code, so tutorials start instead.
		var assembled = LevelManager.CurrentLevelInfo.PreAssembled;
		if(assembled != null && assembled != String.Empty)
		{
			UIController.OnStartToken.AssembleTokenTree(assembled);
		}
		else
		{
			StartTutorials();
		}
	}

	public static void StartTutorials()
	{
		var tutorialController = UIController.AgnosticTutorialController;
		if(tutorialController != null)
		{
			// A forced tutorial gets the parsed solution only when one exists; otherwise it is set
			// up with null.
			if(LevelManager.CurrentLevelInfo.IsForcedTutorial 
			   && LevelManager.CurrentLevelInfo.Solution != string.Empty)
			{
				tutorialController.Setup(BoxesParser.ParseTree(LevelManager.CurrentLevelInfo.Solution));
			}
			else
			{
				tutorialController.Setup(null);
			}
		}
	}

	private void Start()
	{
		UIController.PlaceOnStartOnCodeCanvas();

		GameBoard = LevelManager.LoadBoardInfo(CurrentLevel);
		Managers.EventManager.LevelStarts(CurrentLevel);
		SceneController.OnLoadingLeafsOpen += SetupCodeCanvas;

		var levelInfo = LevelManager.CurrentLevelInfo;
		// Preassembled code or a forced tutorial turns off token spawning from the tool box.
		if( !(levelInfo.PreAssembled == null || levelInfo.PreAssembled == string.Empty) || levelInfo.IsForcedTutorial)
		{
			UIController.ToolBox.AllowTokenSpawning = false;
		}
		else
		{
			UIController.ToolBox.AllowTokenSpawning = true;
		}
	
		var camController = GameObject.FindWithTag("CameraController").GetComponent<CameraController>();
		// The hero's tile must hold a UnityHero child; the camera is framed from the board size
		// and the hero's position.
		var hero = UnityBoard.AllTiles[GameBoard.HeroLocation].GetComponentInChildren<UnityHero>();
		camController.SetupCamera(GameBoard.BoardHeight, GameBoard.BoardWidth, hero.transform.position);
		
		if(OnGameBoardChanged != null)
		{
			OnGameBoardChanged(GameBoard);
		}
	}
	
	public static void NotifyBoardUpdate(BoxesGameBoard gameBoard)
	{
		CollectedStars = gameBoard.CollectedStars;
		if(OnGameBoardChanged != null)
		{
			OnGameBoardChanged(gameBoard);
		}
	}
	#endregion
	
	#region Application callbacks
	public void OnApplicationPause(bool pause)
	{
		if(pause)
		{
			Managers.EventManager.LevelEnds();
		}
		else
		{
			Managers.EventManager.LevelStarts(CurrentLevel);
		}
	}
	#endregion

	#region Simulation
	public static void StartSimulationWithCode(InputField textfield)
	{
		BoxesActionTree<AToken> tree;
		IActionTreeNode<BoxesGameBoard, ABoxesAction> root;

		if(BoxesParser.TryParseTree(textfield.text, out root))
		{
			textfield.GetComponent<Image> ().color = Color.green;
			tree = new BoxesActionTree<AToken>(root);
			StartSimulation(tree);
		}
		else
		{
			textfield.GetComponent<Image> ().color = Color.red;
		}
	}
	
	public static void StartSimulation(BoxesActionTree<AToken> tree)
	{
		SoundController.SetSimulationVolume();
		UIController.DebugPanel.Enable ();
		
		Instance.StartSimulationImplementation(tree);
	}
	
	private void StartSimulationImplementation (BoxesActionTree<AToken> tree)
	{
		// A second start during a run only logs a warning.
		if(SimulationController.IsSimulating)
		{
			Debug.LogWarning("Simulation Already started");
			return;
		}
		
		CollectedStars = 0;
		UIController.StartDebug(SimulationController);
		
		// Runs when the simulation ends. Zero stars resets the level to the code view; any other
		// count records completion and adds tree.Size to the profile's total tokens.
		SimulationController.StartSimulation(tree, GameBoard, () => {

			var currentLevelInfo = LevelManager.CurrentLevelInfo;
			bool interrupted = SimulationController.UserInterrupted;
			int tokenCount = tree.Size;
			
			int numberOfStars = GetNumberOfStars(currentLevelInfo, interrupted, tokenCount);
			Managers.EventManager.LogSimulation(numberOfStars, tokenCount, interrupted);

			if (numberOfStars == 0)
			{
				ResetLevel();
				UIController.DisplayCodeView ();
				UIController.PlaceOnStartOnCodeCanvas();
			}
			else
			{
				VictorySound.Play ();
				SimulatedAndWonLevel = true;
				
				LevelManager.LevelComplete(numberOfStars);
				Managers.UserProfileManager.TotalTokens += tokenCount;
				Managers.EventManager.SendStats();
				UIController.ShowResults(numberOfStars);
			}
			
			HiroPortraitController.OnSimulationStop(numberOfStars);
			
			if(OnSimulationEnds != null)
			{
				OnSimulationEnds();
			}
		});
		
		if(OnSimulationStart != null)
		{
			OnSimulationStart();
		}
		
		UIController.HideCodeView ();
		HiroPortraitController.OnSimulationStart();
	}

	private int GetNumberOfStars (LevelInfo levelInfo, bool interrupted, int tokenCount)
	{
		if(IsCorrectSolution && !interrupted)
		{
			// Levels with star pickups score by collected stars, where 0 counts as a loss; other
			// levels score by token count.
			bool getOldLevelStarWay = CollectedStars > 0 || GameBoard.StarsLocations.Count > 0;
			
			if(getOldLevelStarWay)
			{
				return CollectedStars;
			}
			else
			{
				// Example: with optimal 5 and suboptimal 8, 5 tokens give 3 stars, 7 give 2 and 9
				// give 1.
				if (tokenCount <= levelInfo.OptimalTokenCount) 
					return 3;
				if (tokenCount <= levelInfo.SubOptimalTokenCount)
					return 2;
				return 1;
			}
		}
		
		return 0;
	}
	
	public static void StopSimulation()
	{
		// Does nothing when no simulation is running.
		if(SimulationController.IsSimulating)
		{
			UIController.DebugPanel.Disable ();
			SimulationController.EndSimulation(true);
			UIController.DisplayCodeView ();
		}
	}
	
	public static void ResetLevel()
	{
		Managers.EventManager.LevelStarts(Instance.CurrentLevel);
		SoundController.SetDefaultVolume();
		
		if(OnGameBoardChanged != null)
		{
			OnGameBoardChanged(GameBoard);
		}
		
		// Rebuilds the Unity board from the current GameBoard and centres it.
		var unityBoard = UnityBoard.MapOntoUnityBoard(GameBoard);
		LevelManager.MoveBoardToCenter(unityBoard, GameBoard.BoardHeight, GameBoard.BoardWidth);
		
		UIController.DisplayCodeView (); 
		UIController.PlaceOnStartOnCodeCanvas();
		StartTutorials();
	}
	#endregion
	
	#region Scene navigation
	public static void BackToWorldMap()
	{
		Managers.EventManager.LevelEnds();
		SceneController.LoadWorldMap();
	}

	public static void BackToMainMenu()
	{
		SceneController.LoadMainMenu();
	}
	#endregion
	void OnDestroy()
	{
		Managers.EventManager.LevelEnds();
		SceneController.OnLoadingLeafsOpen -= SetupCodeCanvas;
		GameBoard = null;
		// Removes every subscriber, including other objects', so they must subscribe again for the
		// next level.
		OnGameBoardChanged = null;
		HasInstance = false;
	}
}
