/*
 * Holds one level manager per edition and difficulty pair and tracks which one is active.
 * SetupManager builds the table from serialized setup data, BoxIsland entries first and HourOfCode
 * entries after them. ChangeActiveEdition then picks the entry matching both edition and
 * difficulty. ActiveLevelManager is set only after both steps, and reading it before any setup
 * asks the fetcher to load the data.
 */
using UnityEngine;
using System.Linq;
/// <summary>
/// Serialized setup data holding one array of level sets per edition.
/// </summary>
[System.Serializable]
public class GameEditionManagerSetupInfo
{
	public LevelManagerInfo[] BoxIsland;
	public LevelManagerInfo[] HourOfCode;

}
[System.Serializable]
public class LevelManagerInfo
{
	public int Difficulty;
	public LevelEnvironment[] LevelsEnvironments;
	public Radiant.Boxes.LevelInfo[] LevelInfos;
}

namespace BoxIsland.Manager
{
	public class GameEditionManager : IGameEditionManager 
	{
		private GameEditionManager ()
		{
		}

		private static readonly GameEditionManager instance = new GameEditionManager ();
		public static GameEditionManager Instance
		{
			get
			{
				return instance;
			}
		}

		public GameEdition ActiveEdition {
			get;
			private set;
		}
		
		public int ActiveDifficulty {
			get;
			private set;
		}

		ILevelManager _activeLevelManager;

		GameEditionInfo[] LoadedLevelManagers;

		private class GameEditionInfo
		{
			public GameEdition Edition;
			public int Dificaulity;
			public LevelManager LevelManager;
		}

		public ILevelManager ActiveLevelManager
		{
			get 
			{
				// With no table yet, the getter asks the fetcher to load one, but still returns
				// the current field, which stays null until ChangeActiveEdition finds a match.
				if (LoadedLevelManagers == null) 
				{
					LevelInfoFetcher.LoadFromResourcesOrPrefs ();
					Debug.Log ("LoadedLevelMangers not loaded!");
				}
				return _activeLevelManager; 
			}
		}

		public void ChangeActiveEdition (GameEdition edition, int difficulty)
		{
			ActiveEdition = edition;
			ActiveDifficulty = difficulty;
			// The first match wins, so a duplicate edition and difficulty pair is never reached.
			// If nothing matches, the edition and difficulty still change while the previous level
			// manager stays active.
			var info = LoadedLevelManagers.FirstOrDefault (i => i.Dificaulity == difficulty && i.Edition == edition);
			if (info == null) 
			{
				Debug.LogError ("LevelManager not found for edition " + edition + " and difficulty " + difficulty);
				return;
			}
			_activeLevelManager = LoadedLevelManagers.FirstOrDefault (i => i.Dificaulity == difficulty && i.Edition == edition).LevelManager;
			if (_activeLevelManager == null) 
			{
				Debug.LogError ("LevelManager not found for edition " + edition + " and difficulty " + difficulty);
			}
		}

		public void SetupManager (GameEditionManagerSetupInfo info)
		{
			// The table size is the sum of both arrays, and HourOfCode entries are offset by the
			// BoxIsland count, so 2 and 3 entries fill slots 0-1 and 2-4. A new call replaces the
			// table but not the active level manager.
			LoadedLevelManagers = new GameEditionInfo[info.BoxIsland.Length + info.HourOfCode.Length];
			for (int i = 0; i < info.BoxIsland.Length; i++) 
			{
				LevelManagerInfo levelManagerInfo = info.BoxIsland [i];
				LoadedLevelManagers [i] = new GameEditionInfo (){ Edition = GameEdition.BoxIsland, Dificaulity = levelManagerInfo.Difficulty, LevelManager = new LevelManager (levelManagerInfo.LevelInfos, levelManagerInfo.LevelsEnvironments) };
			}
			for (int i = 0; i < info.HourOfCode.Length; i++) 
			{
				LevelManagerInfo levelManagerInfo = info.HourOfCode [i];
				LoadedLevelManagers [i + info.BoxIsland.Length] = new GameEditionInfo (){ Edition = GameEdition.HourOfCode, Dificaulity = levelManagerInfo.Difficulty, LevelManager = new LevelManager (levelManagerInfo.LevelInfos, levelManagerInfo.LevelsEnvironments) };
			}
		}
	}
}
