/*
 * Loads levels, finishes levels and answers questions about level progress. Star counts, the
 * selected level and the unlocked level live in the user profile manager, so this class reads and
 * writes them there instead of holding them itself. LoadBoardInfo records the chosen level and
 * passes its LevelInfo to SetupLevel, which builds the board, positions it for the current
 * environment and fills the token pool and toolbox. LevelComplete then updates stars and unlocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes;
using UnityEngine;

namespace BoxIsland.Manager
{
	public class LevelManager : ILevelManager
	{
		#region Construct
		public LevelManager (LevelInfo[] levelInfos, IEnumerable<LevelEnvironment> levelEnvironments)
		{
			LevelInfos = levelInfos;
			// Sorted by descending StartLevel so GetEnvironmentForLevel can take the first
			// environment whose start is not above the level.
			LevelEnvironments = levelEnvironments.OrderByDescending (env => env.StartLevel).ToArray();
		}
		#endregion

		#region Level information
		public int ConditionalTutorialLevel { get; private set; }
		public int RepeatTutorialLevel { get; private set; }
		public int CurrentLevel {
			get { return Managers.UserProfileManager.SelectedLevel; }
			set { Managers.UserProfileManager.SelectedLevel = value; }
		}
		public LevelInfo CurrentLevelInfo { get; private set; }
		public int LevelCount{ get { return LevelInfos.Length; } }
		public IEnumerable<LevelEnvironment> LevelEnvironments { get; private set; }
		public LevelInfo[] LevelInfos { get; private set; }

		public int TotalNumberOfStarsReceived 
		{
			get {
				var totalStars = 0;
				// Level numbers are 1-based, so the loop runs from 1 through LevelCount inclusive.
				for (var i = 1; i <= LevelCount; ++i) 
				{
					totalStars += Managers.UserProfileManager.GetStarsForLevel(i);
				}
				return totalStars;
			}
		}

		public EnvironmentType GetEnvironmentForLevel (int levelID)
		{
			// With starts 40, 20 and 1, level 25 skips 40 and returns the environment starting at
			// 20; First throws if no environment starts at or below levelID.
			return LevelEnvironments
						.Where(env => env.StartLevel <= levelID)
						.Select(env => env.Environment)
						.First();
		}

		public bool HasFinishedGame 
		{
			get {
				return Managers.UserProfileManager.GetStarsForLevel(LevelCount) > 0;
			}
		}
		#endregion


		#region Level Setup
		public BoxesGameBoard LoadBoardInfo(int levelID)
		{
			// levelID is 1-based, so level 1 reads LevelInfos[0].
			var levelInfo = LevelInfos[levelID-1];
			CurrentLevel = levelID;
			return SetupLevel(levelInfo);
		}

		public void LevelComplete(int numberOfStars)
		{
			var um = Managers.UserProfileManager;
			var previousStars = um.GetStarsForLevel(CurrentLevel);
			// Only an improvement counts: going from 1 to 3 stars stores 3 and adds 2 to
			// NewCollectedStars, which is then capped at 3; replaying without improving resets it
			// to 0.
			if(previousStars < numberOfStars)
			{
				um.SetStars(CurrentLevel, numberOfStars);
				um.NewCollectedStars += numberOfStars - previousStars;
				um.NewCollectedStars = Mathf.Min(3, um.NewCollectedStars);
			}
			else
			{
				um.NewCollectedStars = 0;
			}

			// Unlocks the next level only when the finished level is at or past the furthest
			// unlocked one, so replaying older levels unlocks nothing.
			if(um.UnlockedLevel <= CurrentLevel)
			{
				um.UnlockedLevel = um.UnlockedLevel + 1;
			}

			um.JumpToNextLevel = true;
		}
		
		public const int MAX_ENVIRONMENT_BOARD_HEIGHT = 10;
		public const int MAX_ENVIRONMENT_BOARD_WIDTH = 7;

		public void MoveBoardToCenter(GameObject boardRoot, int boardHeight, int boardWidth)
		{
			float offsetHeight = 0;
			switch(EnvironmentController.CurrentEnvironment)
			{
				case EnvironmentType.ForestLight:
				case EnvironmentType.VolcanoBeginning:
				case EnvironmentType.VolcanoEnd:
					// Centres on the depth axis, so a 6-high board gets (10-6)/2 = 2; environments
					// not listed here keep 0.
					offsetHeight = (LevelManager.MAX_ENVIRONMENT_BOARD_HEIGHT-boardHeight)/2f;
					break;

				case EnvironmentType.OasisWaterfall:
				case EnvironmentType.HourOfCode:
					offsetHeight = 1.5f;
					break;
				case EnvironmentType.OasisCave:
				case EnvironmentType.ForestDark:
					offsetHeight = 0;
					break;
			}

			// The int difference is divided by 2f, so a 5-wide board sits at x = 1 and a 6-wide
			// one at x = 0.5; the current y is kept.
			boardRoot.transform.position = new Vector3((LevelManager.MAX_ENVIRONMENT_BOARD_WIDTH-boardWidth)/2f, boardRoot.transform.position.y, offsetHeight);
		}

		BoxesGameBoard SetupLevel(LevelInfo levelInfo)
		{
			CurrentLevelInfo = levelInfo;

			var gameBoard = levelInfo.GetGameBoard();
			GameController.GameBoard = gameBoard;
			var boardNode = UnityBoard.MapOntoUnityBoard(gameBoard);
			MoveBoardToCenter (boardNode, gameBoard.BoardHeight, gameBoard.BoardWidth);

			// Setup tokens
			var toolboxSetup = levelInfo.ToolBoxSetup.ToDictionary(i => i.Key, i => i.Value);
			// The same dictionary feeds both the token pool and the toolbox UI, so both start from
			// identical counts.
			TokenPoolController.SetupPool(toolboxSetup);

			// Setup the toolbox 
			UIController.SetupToolbox (toolboxSetup);

			return gameBoard;
		}
		#endregion


		public int GetHighestReachableLevel(ILevelButton[] levelButtons)
		{
			foreach(var levelButton in levelButtons)
			{
				// The scan stops at the first button past the unlocked level, and a blocked
				// waypoint on a button's path caps the result at the level before that button.
				if(levelButton.LevelNumber > Managers.UserProfileManager.UnlockedLevel)
					break;
				
				foreach(var point in levelButton.Waypoints)
				{
					if(!point.CanMoveOver())
					{
						return levelButton.LevelNumber - 1;
					}
				}
			}
			return Managers.UserProfileManager.UnlockedLevel;
		}
	}
}
