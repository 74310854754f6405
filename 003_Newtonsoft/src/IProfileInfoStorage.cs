/// <summary>
/// Describes one profile's stored progress. It holds flags for story scenes seen, the world map,
/// game completion and jumping to the next level, plus the selected and unlocked levels and newly
/// collected stars. For each level number it stores stars, time spent and three-star time spent.
/// ResetPlayerProgression resets progression, while ProfileID and ProfileName are read-only and
/// TotalTokens can be set.
/// </summary>
public interface IProfileInfoStorage
{
    void ResetPlayerProgression();

    bool HasFinishedAllLevelsBeforeFullVersionUnlock { get; set; } 
    bool HasFinishedAllLevels { get; set; }
    bool HasSeenForestStoryEnd { get; set; }
    bool HasSeenOasisStoryEnd { get; set; }
    bool HasSeenRepeatStory { get; set; }
    bool HasSeenConditionalStory { get; set; }
    bool HasSeenStoryBeginning { get; set; }
    bool HasSeenStoryEnd { get; set; }
    bool HasSeenWorldMap { get; set; }
    bool JumpToNextLevel { get; set; }

    int SelectedLevel { get; set; }
    int UnlockedLevel { get; set; }
    int NewCollectedStars { get; set; }

    int GetStarsForLevel(int levelNumber);

    double GetTimeSpent(int levelNumber);
    void SetTimeSpent(int levelNumber, double timeSpent);

    double GetThreeStarsTimeSpent(int levelNumber);
    void SetThreeStarsTimeSpent(int levelNumber, double timeSpent);

    void SetStars(int levelNumber, int numberOfStars);

    string ProfileID { get; }
    string ProfileName { get; }
    int TotalTokens { get; set; }
}
