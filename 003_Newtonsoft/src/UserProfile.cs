/*
 * Defines two profile shapes. OldV2UserProfile is a property bag whose level data is held in
 * dictionaries that LevelProgression's converting constructor reads. The serializable UserProfile
 * holds a list of LevelProgression records and a difficulty choice per GameEdition. UserProfile's
 * difficulty accessors treat SelectedDifficulty as a map keyed by edition and create an entry the
 * first time an edition is asked for.
 */
using System.Collections.Generic;
using System.Linq;

public class OldV2UserProfile
{
    public string ProfileID { get; set; }

    public string Name { get; set; }

    public AvatarType Avatar { get; set; }

    /// <summary>
    /// Keys are level numbers and values are star counts; LevelProgression turns each pair into a
    /// StarInfo.
    /// </summary>
    public Dictionary<int, int> StarInfoForLevels { get; set; }

    public bool CollectPatchInWorldMap { get; set; }

    public bool HasFinishedAllLevelsBeforeFullVersionUnlock { get; set; }

    public bool HasSeenForestStoryEnd { get; set; }

    public bool HasSeenOasisStoryEnd { get; set; }

    public bool HasSeenRepeatStory { get; set; }

    public bool HasSeenConditionalStory { get; set; }

    public bool HasSeenStoryBeginning { get; set; }

    public bool HasSeenStoryEnd { get; set; }

    public bool HasSeenWorldMap { get; set; }

    public bool JumpToNextLevel { get; set; }
    public int SelectedLevel { get; set; }
    public int UnlockedLevel { get; set; }

    /// <summary>
    /// Keys are level numbers and values are times. This and TimeSpent may be null, and the
    /// converter then produces empty lists.
    /// </summary>
    public Dictionary<int, double> ThreeStarTime { get; set; }

    public Dictionary<int, double> TimeSpent { get; set; }

    public int NewCollectedStars { get; set; }

    public int TotalTokens { get; set; }
}

[System.Serializable]
public class UserProfile
{
    public List<LevelProgression> LevelProgressions;

    public string ProfileID;

    public string Name;

    public AvatarType Avatar;

    public GameEdition LastSelectedEdition;

    public List<DifficultySelection> SelectedDifficulty;

    /// <summary>
    /// Both lists start empty but non-null, so the difficulty accessors can scan them at once.
    /// </summary>
    public UserProfile()
    {
        LevelProgressions = new List<LevelProgression>();
        SelectedDifficulty = new List<DifficultySelection>();
    }

    public int GetSelectedDifficulty(GameEdition edition)
    {
        // The getter also writes. On an empty list, GetSelectedDifficulty(GameEdition.HourOfCode)
        // appends an entry with -1 and returns -1, and later calls return whatever is stored.
        var selection = SelectedDifficulty.FirstOrDefault(i => i.GameEdition == edition);
        if (selection == null)
        {
            // HourOfCode starts at -1, the same value SettingsManager's
            // LastSelectedHourOfCodeDifficulty reads when unset; every other edition starts at 0.
            if (edition == GameEdition.HourOfCode)
            {
                SelectedDifficulty.Add(selection = new DifficultySelection { GameEdition = edition, Difficulty = -1});
            }
            else
            {
                SelectedDifficulty.Add(selection = new DifficultySelection { GameEdition = edition, Difficulty = 0 });
            }
        }
        return selection.Difficulty;
    }

    public void SetSelectedDifficulty(GameEdition edition, int difficulty)
    {
        // Updates the first entry for the edition, or appends one if none exists, so each edition
        // keeps a single entry.
        var selection = SelectedDifficulty.FirstOrDefault(i => i.GameEdition == edition);
        if (selection == null)
        {
            if (edition == GameEdition.HourOfCode)
            {
                SelectedDifficulty.Add(selection = new DifficultySelection { GameEdition = edition, Difficulty = difficulty });
            }
            else
            {
                SelectedDifficulty.Add(selection = new DifficultySelection { GameEdition = edition, Difficulty = difficulty });
            }
        }
        // Runs in both cases. For a newly added entry it writes the same value again.
        selection.Difficulty = difficulty;
    }

    [System.Serializable]
    public class DifficultySelection
    {
        /// <summary>
        /// Holds whatever int the setter was given, with -1 and 0 as the getter's defaults.
        /// </summary>
        public int Difficulty;
        public GameEdition GameEdition;
    }
}
