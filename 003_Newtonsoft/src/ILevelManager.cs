/*
 * Describes the level catalogue and the player's progress through it: the current level and its
 * info, the environments and the level each starts at, board loading, star totals and game
 * completion. LevelComplete takes the number of stars earned. GetHighestReachableLevel works from
 * the map's level buttons, and MoveBoardToCenter positions a board object using its height and
 * width.
 */
using System.Collections.Generic;
using Radiant.Boxes;
using UnityEngine;

public interface ILevelManager
{
    int CurrentLevel { get; }
    LevelInfo CurrentLevelInfo { get; }
    int LevelCount { get; }
    IEnumerable<LevelEnvironment> LevelEnvironments { get; }
    LevelInfo[] LevelInfos { get; }
    int TotalNumberOfStarsReceived { get; }

    EnvironmentType GetEnvironmentForLevel(int level);
    BoxesGameBoard LoadBoardInfo(int level);
    void LevelComplete(int numberOfStars);
    int GetHighestReachableLevel(ILevelButton[] levelButtons);
    bool HasFinishedGame { get; }
    void MoveBoardToCenter(GameObject gameBoard, int boardHeight, int boardWidth);
}
