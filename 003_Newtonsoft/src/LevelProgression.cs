/*
 * A progress record tagged with a GameEdition and a Difficulty, holding story and level flags,
 * counters, and three lists of per-level entries: stars, time spent and three-star time. One
 * constructor starts a fresh record at level 1; the other converts an OldV2UserProfile, turning
 * its dictionaries into lists. The Get/Set pairs treat each list as a map keyed by LevelNumber.
 * Lookups scan the list and return 0 when no entry exists, and setters overwrite the first match
 * or append a new entry.
 */
using System.Collections.Generic;
using System.Linq;

[System.Serializable]
public class LevelProgression
{
    /// <summary>
    /// Entries added only through the Set methods stay unique per LevelNumber. If a deserialized
    /// list holds duplicates, Get and Set both use the first one.
    /// </summary>
    public List<TimeInfo> TimeSpent;
    public List<TimeInfo> ThreeStarTime;
    public List<StarInfo> StarInfoForLevels;

    public GameEdition GameEdition;

    public int Difficulty;

    public bool JumpToNextLevel;
    public int SelectedLevel;
    public int UnlockedLevel;
    public int NewCollectedStars;
    public int TotalTokens;
    public bool HasFinishedAllLevelsBeforeFullVersionUnlock;
    public bool HasSeenForestStoryEnd;
    public bool HasSeenOasisStoryEnd;
    public bool HasSeenRepeatStory;
    public bool HasSeenConditionalStory;
    public bool HasSeenStoryBeginning;
    public bool HasSeenStoryEnd;
    public bool HasSeenWorldMap;
    public bool HasFinishedAllLevels;

    /// <summary>
    /// Leaves GameEdition and Difficulty at their default values, with all three lists empty but
    /// non-null.
    /// </summary>
    public LevelProgression()
    {
        StarInfoForLevels = new List<StarInfo>();
        ThreeStarTime = new List<TimeInfo>();
        TimeSpent = new List<TimeInfo>();
        SelectedLevel = 1;
        UnlockedLevel = 1;
    }

    /// <summary>
    /// The edition is fixed to BoxIsland and the difficulty to 0. NewCollectedStars is not copied
    /// over and stays 0.
    /// </summary>
    public LevelProgression(OldV2UserProfile oldProfile)
    {
        GameEdition = GameEdition.BoxIsland;
        Difficulty = 0;
        HasFinishedAllLevelsBeforeFullVersionUnlock = oldProfile.HasFinishedAllLevelsBeforeFullVersionUnlock;
        HasSeenForestStoryEnd = oldProfile.HasSeenForestStoryEnd;
        HasSeenOasisStoryEnd = oldProfile.HasSeenOasisStoryEnd;
        HasSeenRepeatStory = oldProfile.HasSeenRepeatStory;
        HasSeenConditionalStory = oldProfile.HasSeenConditionalStory;
        HasSeenStoryBeginning = oldProfile.HasSeenStoryBeginning;
        HasSeenStoryEnd = oldProfile.HasSeenStoryEnd;
        HasSeenWorldMap = oldProfile.HasSeenWorldMap;
        JumpToNextLevel = oldProfile.JumpToNextLevel;
        SelectedLevel = oldProfile.SelectedLevel;
        UnlockedLevel = oldProfile.UnlockedLevel;
        TotalTokens = oldProfile.TotalTokens;
        // A null dictionary becomes an empty list, and each key/value pair becomes one entry. For
        // example, {3: 42.5} becomes a single TimeInfo with LevelNumber 3 and Time 42.5.
        ThreeStarTime = (oldProfile.ThreeStarTime ?? new Dictionary<int, double>()).Select(i =>
        {
            var ti = new TimeInfo();
            ti.LevelNumber = i.Key;
            ti.Time = i.Value;
            return ti;
        }).ToList();
        TimeSpent = (oldProfile.TimeSpent ?? new Dictionary<int, double>()).Select(i =>
        {
            var ti = new TimeInfo();
            ti.LevelNumber = i.Key;
            ti.Time = i.Value;
            return ti;
        }).ToList();
        StarInfoForLevels = (oldProfile.StarInfoForLevels ?? new Dictionary<int, int>()).Select(i =>
        {
            var si = new StarInfo();
            si.LevelNumber = i.Key;
            si.NumberOfStars = i.Value;
            return si;
        }).ToList();
    }

    public int GetTotalStarCount()
    {
        // Entries {1: 3} and {2: 2} give 5. An empty list gives 0.
        return StarInfoForLevels.Sum(i => i.NumberOfStars);
    }

    public int GetStarsForLevel(int levelNumber)
    {
        var starsForCurrentLevel = StarInfoForLevels.FirstOrDefault(i => i.LevelNumber == levelNumber);
        if (starsForCurrentLevel != null)
        {
            return starsForCurrentLevel.NumberOfStars;
        }
        // A level with no entry reads as 0 stars, the same as a stored 0.
        return 0;
    }

    public void SetStarsForLevel(int levelNumber, int numberOfStars)
    {
        var starsForCurrentLevel = StarInfoForLevels.FirstOrDefault(i => i.LevelNumber == levelNumber);
        if (starsForCurrentLevel != null)
        {
            // Overwrites rather than keeping the higher count. A stored 3 followed by
            // SetStarsForLevel(n, 1) reads back as 1.
            starsForCurrentLevel.NumberOfStars = numberOfStars;
        }
        else
        {
            StarInfoForLevels.Add(new StarInfo { LevelNumber = levelNumber, NumberOfStars = numberOfStars });
        }
    }

    public double GetTimeSpent(int levelNumber)
    {
        var ti = TimeSpent.FirstOrDefault(i => i.LevelNumber == levelNumber);
        if (ti != null)
        {
            return ti.Time;
        }
        // A missing level reads as 0, which cannot be told apart from a stored time of 0.
        return 0;
    }

    public void SetTimeSpent(int levelNumber, double timeSpent)
    {
        var ti = TimeSpent.FirstOrDefault(i => i.LevelNumber == levelNumber);
        if (ti != null)
        {
            ti.Time = timeSpent;
        }
        else
        {
            TimeSpent.Add(new TimeInfo { LevelNumber = levelNumber, Time = timeSpent });
        }
    }

    public double GetThreeStarTime(int levelNumber)
    {
        var ti = ThreeStarTime.FirstOrDefault(i => i.LevelNumber == levelNumber);
        if (ti != null)
        {
            return ti.Time;
        }
        // As with GetTimeSpent, a level without an entry reads as 0.
        return 0;
    }

    public void SetThreeStarTime(int levelNumber, double timeSpent)
    {
        var ti = ThreeStarTime.FirstOrDefault(i => i.LevelNumber == levelNumber);
        if (ti != null)
        {
            // Replaces the existing time outright, with no comparison against the stored value.
            ti.Time = timeSpent;
        }
        else
        {
            ThreeStarTime.Add(new TimeInfo { LevelNumber = levelNumber, Time = timeSpent });
        }
    }

    /// <summary>
    /// Each StarInfo and TimeInfo is one list entry keyed by LevelNumber.
    /// </summary>
    [System.Serializable]
    public class StarInfo
    {
        public int LevelNumber;
        public int NumberOfStars;
    }

    [System.Serializable]
    public class TimeInfo
    {
        public int LevelNumber;
        public double Time;
    }
}
