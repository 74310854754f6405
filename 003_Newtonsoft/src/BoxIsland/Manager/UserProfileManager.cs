/*
 * Keeps the player profiles, one per avatar, and the active profile together with its active level
 * progression, which is picked by game edition and difficulty. All of them are stored as one JSON
 * string in SettingsManager. LoadProfiles has to run first. It reads either the version-3 JSON
 * through Unity's JsonUtility or the older version-2 array through Json.NET, converts old data to
 * the current shape, reactivates the last active avatar and rewrites the store in version 3. Every
 * property setter and Set method writes to the active progression or profile and then saves every
 * profile again. CreateProfile also brings in level data from older single-player PlayerPrefs keys
 * before it saves and activates the new profile.
 */
namespace BoxIsland.Manager
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using SmartLocalization;

    using Newtonsoft.Json;

    using UnityEngine;

    public class UserProfileManager : IProfileInfoStorage, IUserProfileManager
    {
        /// <summary>
        /// Keyed by avatar, so there is at most one profile per avatar, and SaveProfile overwrites
        /// any entry with the same avatar.
        /// </summary>
        private Dictionary<AvatarType, UserProfile> _userProfiles = new Dictionary<AvatarType, UserProfile>();

        /// <summary>
        /// Null until a profile is activated and after the active profile is deleted; the
        /// progression members below need it to be set.
        /// </summary>
        private UserProfile _activeUserProfile;

        /// <summary>
        /// The same object as one entry in _activeUserProfile.LevelProgressions, so changes made
        /// through the properties show up in the stored profile when SaveProfiles serializes it.
        /// </summary>
        private LevelProgression _activeLevelProgression;

        /// <summary>
        /// Makes LoadProfiles run only once; later calls do nothing.
        /// </summary>
        private bool _hasLoadedProfiles;

        /// <summary>
        /// The constructor is private and the static readonly field below is the only instance.
        /// </summary>
        private UserProfileManager()
        {
        }

        private static readonly UserProfileManager instance = new UserProfileManager();

        public static UserProfileManager Instance
        {
            get
            {
                return instance;
            }
        }

        #region public get / set

        public AvatarType ActiveProfile
        {
            get
            {
                if (_activeUserProfile != null)
                {
                    return _activeUserProfile.Avatar;
                }

                // Returned when no profile is active, so this getter cannot tell Green apart from
                // no profile; check HasActiveProfile for that.
                return AvatarType.Green;
            }
        }

        public bool HasActiveProfile
        {
            get
            {
                return _activeUserProfile != null;
            }
        }

        public Dictionary<AvatarType, string> ProfileNames
        {
            // Builds a new dictionary on each call, so editing the result does not rename any
            // profile.
            get { return this._userProfiles.ToDictionary(i => i.Key, i => i.Value.Name); }
        }

        /// <summary>
        /// Like the other progression properties below, the getter reads the active progression and
        /// the setter writes to it and then saves every profile; both need an active profile,
        /// because _activeLevelProgression is null otherwise.
        /// </summary>
        public bool HasFinishedAllLevelsBeforeFullVersionUnlock
        {
            get
            {
                return this._activeLevelProgression.HasFinishedAllLevelsBeforeFullVersionUnlock;
            }
            set
            {
                _activeLevelProgression.HasFinishedAllLevelsBeforeFullVersionUnlock = value;
                SaveProfiles();
            }
        }

        public bool HasFinishedAllLevels
        {
            get
            {
                return this._activeLevelProgression.HasFinishedAllLevels;
            }
            set
            {
                _activeLevelProgression.HasFinishedAllLevels = value;
                SaveProfiles();
            }
        }

        public bool HasSeenForestStoryEnd
        {
            get
            {
                return this._activeLevelProgression.HasSeenForestStoryEnd;
            }

            set
            {
                _activeLevelProgression.HasSeenForestStoryEnd = value;
                SaveProfiles();
            }
        }

        public bool HasSeenOasisStoryEnd
        {
            get { return _activeLevelProgression.HasSeenOasisStoryEnd; }
            set
            {
                _activeLevelProgression.HasSeenOasisStoryEnd = value;
                SaveProfiles();
            }
        }

        public bool HasSeenRepeatStory
        {
            get
            {
                return this._activeLevelProgression.HasSeenRepeatStory;
            }
            set
            {
                _activeLevelProgression.HasSeenRepeatStory = value;
                SaveProfiles();
            }
        }

        public bool HasSeenConditionalStory
        {
            get
            {
                return this._activeLevelProgression.HasSeenConditionalStory;
            }
            set
            {
                _activeLevelProgression.HasSeenConditionalStory = value;
                SaveProfiles();
            }
        }

        public bool HasSeenStoryBeginning
        {
            get { return _activeLevelProgression.HasSeenStoryBeginning; }
            set
            {
                _activeLevelProgression.HasSeenStoryBeginning = value;
                SaveProfiles();
            }
        }

        public bool HasSeenStoryEnd
        {
            get
            {
                return this._activeLevelProgression.HasSeenStoryEnd;
            }
            set
            {
                _activeLevelProgression.HasSeenStoryEnd = value;
                SaveProfiles();
            }
        }

        public bool HasSeenWorldMap
        {
            get
            {
                return this._activeLevelProgression.HasSeenWorldMap;
            }
            set
            {
                _activeLevelProgression.HasSeenWorldMap = value;
                SaveProfiles();
            }
        }

        public bool JumpToNextLevel
        {
            get { return _activeLevelProgression.JumpToNextLevel; }
            set
            {
                _activeLevelProgression.JumpToNextLevel = value;
                SaveProfiles();
            }
        }

        public int SelectedLevel
        {
            get
            {
                return this._activeLevelProgression.SelectedLevel;
            }
            set
            {
                _activeLevelProgression.SelectedLevel = value;
                SaveProfiles();
            }
        }

        public int UnlockedLevel
        {
            get
            {
                return this._activeLevelProgression.UnlockedLevel;
            }
            set
            {
                _activeLevelProgression.UnlockedLevel = value;
                SaveProfiles();
            }
        }

        public int NewCollectedStars
        {
            get
            {
                return this._activeLevelProgression.NewCollectedStars;
            }
            set
            {
                _activeLevelProgression.NewCollectedStars = value;
                SaveProfiles();
            }
        }

        /// <summary>
        /// Reads from the active profile without saving; it throws if no profile is active.
        /// </summary>
        public string ProfileID
        {
            get
            {
                return this._activeUserProfile.ProfileID;
            }
        }

        public string ProfileName
        {
            get
            {
                return this._activeUserProfile.Name;
            }
        }

        /// <summary>
        /// Tokens are counted per progression, so switching edition or difficulty through
        /// ActivateProfile switches which total this returns.
        /// </summary>
        public int TotalTokens
        {
            get
            {
                return this._activeLevelProgression.TotalTokens;
            }
            set
            {
                this._activeLevelProgression.TotalTokens = value;
                this.SaveProfiles();
            }
        }

        #endregion

        #region public methods
        /// <summary>
        /// A profile for an avatar that already has one replaces it, because SaveProfile stores by
        /// avatar.
        /// </summary>
        public void CreateProfile(AvatarType avatar, string name)
        {
            // The "N" format gives 32 hex digits without hyphens. The new profile starts on level
            // 1 selected and unlocked, with empty star and time tables, and the migration may then
            // fill them.
            var newProfile = new OldV2UserProfile()
            {
                ProfileID = Guid.NewGuid().ToString("N"),
                Name = name,
                Avatar = avatar,
                StarInfoForLevels = new Dictionary<int, int>(),
                SelectedLevel = 1,
                UnlockedLevel = 1,
                TimeSpent = new Dictionary<int, double>(),
                ThreeStarTime = new Dictionary<int, double>()
            }; 

            // restore old progression if it exists
            OldPlayerStoredData.SetupOldProgression(newProfile);

            // The level data ends up in a single LevelProgression built from the V2 profile.
            var toSave = MapV2UserProfleToCurrent(newProfile);

            this.SaveProfile(toSave);
            // This goes through the private overload, which picks the profile's own last edition
            // and difficulty.
            this.ActivateProfile(avatar);
        }

        /// <summary>
        /// Copies avatar, name and ID, and turns the V2 level data into the profile's only level
        /// progression.
        /// </summary>
        private UserProfile MapV2UserProfleToCurrent(OldV2UserProfile v2Profile)
        {
            return new UserProfile()
            {
                Avatar = v2Profile.Avatar,
                LevelProgressions = new List<LevelProgression>() { new LevelProgression(v2Profile) },
                Name = v2Profile.Name,
                ProfileID = v2Profile.ProfileID
            };
        }

        /// <summary>
        /// Saves the profile that is active now before switching away. An avatar with no profile
        /// changes nothing beyond that save, and the previous profile stays active.
        /// </summary>
        public void ActivateProfile(AvatarType avatar, GameEdition edition, int difficulty)
        {
            if (this._activeUserProfile != null)
            {
                SaveProfile(this._activeUserProfile);
            }
            if (this._userProfiles.ContainsKey(avatar))
            {
                // Recorded so that LoadProfiles can reactivate this avatar on the next start.
                Managers.SettingsManager.LastActiveProfile = avatar;
                this._activeUserProfile = this._userProfiles[avatar];
                this.SelectLevelProgression(edition, difficulty);
            }
        }

        /// <summary>
        /// Same as the public overload, but the edition and difficulty come from what the profile
        /// selected last.
        /// </summary>
        private void ActivateProfile(AvatarType avatar)
        {
            if (this._activeUserProfile != null)
            {
                this.SaveProfile(this._activeUserProfile);
            }
            if (this._userProfiles.ContainsKey(avatar))
            {
                Managers.SettingsManager.LastActiveProfile = avatar;
                this._activeUserProfile = this._userProfiles[avatar];
                var edition = this._activeUserProfile.LastSelectedEdition;
                var difficulty = this._activeUserProfile.GetSelectedDifficulty(edition);
                this.SelectLevelProgression(edition, difficulty);
            }
        }

        public void EditProfileName(AvatarType avatar, string newName)
        {
            // The dictionary indexer throws KeyNotFoundException for an avatar that has no
            // profile.
            this._userProfiles[avatar].Name = newName;
            this.SaveProfile(this._userProfiles[avatar]);
        }

        public void LoadProfiles()
        {
            if (!_hasLoadedProfiles)
            {

                string jsonString = Managers.SettingsManager.UserProfileJsonString;
                UserProfile[] loaded = null;

                if (!string.IsNullOrEmpty(jsonString))
                {
                    // Version 3 is an object that wraps a Profiles array and is read with
                    // JsonUtility; anything else is read as a bare array of version-2 profiles
                    // with Json.NET and converted.
                    if (Managers.SettingsManager.IsUserProfileJsonStringVersion3)      
                    {
                        loaded = JsonUtility.FromJson<StoredUserProfiles>(jsonString).Profiles;
                    }
                    else
                    {
                        // restore for json version 2
                        var loadV2 = JsonConvert.DeserializeObject<OldV2UserProfile[]>(jsonString);
                        if (loadV2 != null)
                        {
                            // Each old profile becomes a current profile with a single
                            // progression.
                            loaded = loadV2.Select(oldProfile => this.MapV2UserProfleToCurrent(oldProfile)).ToArray();
                        }
                    }
                }

                // An empty or missing string gives no profiles. ToDictionary throws if two stored
                // profiles share an avatar.
                this._userProfiles = (loaded ?? new UserProfile[0]).ToDictionary(i => i.Avatar);

                var lastActiveProfile = Managers.SettingsManager.LastActiveProfile;
                if (lastActiveProfile != null)
                {
                    // On this first load no profile is active yet, so nothing is saved before
                    // switching; a stored avatar that no longer has a profile leaves none active.
                    ActivateProfile(lastActiveProfile.Value);
                }

                foreach (var userProfile in this._userProfiles)
                {
                    // A profile without an ID gets a new one and an error log, and the
                    // SaveProfiles call below persists it.
                    if (userProfile.Value.ProfileID == null)
                    {
                        userProfile.Value.ProfileID = Guid.NewGuid().ToString("N");
                        Debug.LogError("Profile ID Lost! for " + userProfile.Value.Name);
                    }
                }

                // Writes every profile in JsonUtility's version-3 shape; the flag is set only
                // after that, so the stored string and the flag agree.
                this.SaveProfiles();

                // later saves are stored in the new format
                Managers.SettingsManager.IsUserProfileJsonStringVersion3 = true;
                this._hasLoadedProfiles = true;
            }
        }

        /// <summary>
        /// A missing progression is created for the edition and difficulty asked for, so a later
        /// call for the same arguments finds it.
        /// </summary>
        private void SelectLevelProgression(GameEdition edition, int difficulty)
        {
            // Takes the first progression that matches both edition and difficulty.
            var levelProgression = this._activeUserProfile.LevelProgressions.FirstOrDefault(prog => prog.GameEdition == edition && prog.Difficulty == difficulty);
            if (levelProgression == null)
            {
                levelProgression = new LevelProgression(){ Difficulty = difficulty, GameEdition = edition };
                this._activeUserProfile.LevelProgressions.Add(levelProgression);
                this.SaveProfile(this._activeUserProfile);
            }

            // These changes are persisted only when something saves next; here a save happens only
            // when a progression was just created.
            this._activeUserProfile.LastSelectedEdition = edition;
            this._activeUserProfile.SetSelectedDifficulty(edition, difficulty);
            this._activeLevelProgression = levelProgression;
        }

        /// <summary>
        /// Removing an avatar that has no profile does not throw, and the profiles are still saved.
        /// </summary>
        public void DeleteProfile(AvatarType avatar)
        {
            this._userProfiles.Remove(avatar);
            this.SaveProfiles();
            // When the deleted profile was the active one, the active references and
            // LastActiveProfile are cleared so the next LoadProfiles does not try to reactivate
            // it.
            if (this._activeUserProfile != null && this._activeUserProfile.Avatar == avatar)
            {
                this._activeUserProfile = null;
                this._activeLevelProgression = null;
                Managers.SettingsManager.LastActiveProfile = null;
            }
        }

        /// <summary>
        /// Stores the profile under its avatar, adding or replacing the entry, then persists
        /// everything.
        /// </summary>
        private void SaveProfile(UserProfile profile)
        {
            this._userProfiles[profile.Avatar] = profile;
            this.SaveProfiles();
        }

        /// <summary>
        /// Each save serializes the whole dictionary again, not just the profile that changed.
        /// </summary>
        private void SaveProfiles()
        {
            var saveData = new StoredUserProfiles() { Profiles = this._userProfiles.Values.ToArray() };
            var jsonString = JsonUtility.ToJson(saveData);
            Managers.SettingsManager.UserProfileJsonString = jsonString;
        }

        /// <summary>
        /// Needs an active profile. The recreated profile keeps the avatar and name but gets a new
        /// ID and a new level-1 progression, and it replaces the old entry under the same avatar.
        /// </summary>
        public void ResetPlayerProgression()
        {
            var profile = this._activeUserProfile;
            // Dropped first, so that activating the new profile does not save the old one over it.
            this._activeUserProfile = null;
            this.CreateProfile(profile.Avatar, profile.Name);
        }

        /// <summary>
        /// The per-level getters and setters below all act on the active progression; the setters
        /// save every profile afterwards.
        /// </summary>
        public int GetStarsForLevel(int levelNumber)
        {
            return this._activeLevelProgression.GetStarsForLevel(levelNumber);
        }

        public double GetTimeSpent(int levelNumber)
        {
            return this._activeLevelProgression.GetTimeSpent(levelNumber);
        }

        public void SetTimeSpent(int levelNumber, double timeSpent)
        {
            this._activeLevelProgression.SetTimeSpent(levelNumber, timeSpent);
            this.SaveProfiles();
        }

        public double GetThreeStarsTimeSpent(int levelNumber)
        {
            return this._activeLevelProgression.GetThreeStarTime(levelNumber);
        }

        public void SetThreeStarsTimeSpent(int levelNumber, double timeSpent)
        {
            this._activeLevelProgression.SetThreeStarTime(levelNumber, timeSpent);
            this.SaveProfiles();
        }

        public void SetStars(int levelNumber, int numberOfStars)
        {
            this._activeLevelProgression.SetStarsForLevel(levelNumber, numberOfStars);
            this.SaveProfiles();
        }

        /// <summary>
        /// Looks up a progression without creating one, unlike SelectLevelProgression, so an
        /// edition and difficulty never played gives 0.
        /// </summary>
        public int GetTotalStars(GameEdition edition, int difficulty)
        {
            var levelProgression = this._activeUserProfile.LevelProgressions.FirstOrDefault(prog => prog.GameEdition == edition && prog.Difficulty == difficulty);
            if (levelProgression == null)
            {
                return 0;
            }
            return levelProgression.GetTotalStarCount();
        }

        /// <summary>
        /// Same lookup as GetTotalStars; a missing progression gives 0 tokens.
        /// </summary>
        public int GetTotalTokens(GameEdition edition, int difficulty)
        {
            var levelProgression = this._activeUserProfile.LevelProgressions.FirstOrDefault(prog => prog.GameEdition == edition && prog.Difficulty == difficulty);
            if (levelProgression == null)
            {
                return 0;
            }
            return levelProgression.TotalTokens;
        }

        /// <summary>
        /// Reads the selection kept on the active profile, not on a progression.
        /// </summary>
        public int GetSelectedDifficulty(GameEdition edition)
        {
            return this._activeUserProfile.GetSelectedDifficulty(edition);
        }

        /// <summary>
        /// Changes only the stored selection; the active progression stays the same until a profile
        /// is activated again.
        /// </summary>
        public void SetSelectedDifficulty(GameEdition edition, int difficultySelected)
        {
            this._activeUserProfile.SetSelectedDifficulty(edition, difficultySelected);
            this.SaveProfiles();
        }

        /// <summary>
        /// A wrapper object with a public field, which is the shape JsonUtility serializes and
        /// LoadProfiles expects for version 3.
        /// </summary>
        [Serializable]
        private class StoredUserProfiles
        {
            public UserProfile[] Profiles;
        }

        // migration for previous users
        private static class OldPlayerStoredData
        {
            /// <summary>
            /// A stored unlock level at or below this value brings no progress over: 14 restores
            /// nothing, 15 restores.
            /// </summary>
            private const int LevelsBeforeUnlockIn_v1_0_9 = 14;

            /// <summary>
            /// A missing "UnlockedLevel" key reads as -1 and skips everything. The key is deleted
            /// before the threshold check, so any later profile creation finds nothing to migrate.
            /// </summary>
            public static void SetupOldProgression(OldV2UserProfile newProfile)
            {
                int unlockedLevel = PlayerPrefs.GetInt("UnlockedLevel", -1);
                if (unlockedLevel > 0)
                {
                    PlayerPrefs.DeleteKey("UnlockedLevel");

                    if (unlockedLevel <= LevelsBeforeUnlockIn_v1_0_9)
                    {
                        return;
                    }

                    newProfile.UnlockedLevel = unlockedLevel;

                    // Copies level data from level 0 upward and stops at the first level with 0
                    // stars. That level is still written into the tables, but its keys are kept.
                    // For example, stars 3, 2, 0 on levels 0, 1, 2 give three table entries, and
                    // the keys of levels 0 and 1 are deleted.
                    int levelNum = 0;
                    while (true)
                    {
                        int stars = GetStarsForLevel(levelNum);
                        newProfile.StarInfoForLevels[levelNum] = stars;
                        newProfile.TimeSpent[levelNum] = GetTimeSpent(levelNum);
                        newProfile.ThreeStarTime[levelNum] = GetThreeStarsTimeSpent(levelNum);

                        if (stars == 0)
                        {
                            break;
                        }

                        PlayerPrefs.DeleteKey("LevelStars" + levelNum);
                        PlayerPrefs.DeleteKey("TimeSpent" + levelNum);
                        PlayerPrefs.DeleteKey("TimeSpent3Stars" + levelNum);
                        levelNum += 1;
                    }

                    newProfile.HasSeenStoryBeginning = true;
                    newProfile.HasSeenWorldMap = true;
                    newProfile.HasSeenRepeatStory = true;

                    // Derived from the unlock level alone: 40 marks the oasis end as seen but not
                    // the forest end, and 71 marks both.
                    newProfile.HasSeenOasisStoryEnd = unlockedLevel > 27;
                    newProfile.HasSeenForestStoryEnd = unlockedLevel > 70;
                    newProfile.HasSeenStoryEnd = GetStoryPageSeen(StoryPart.End);

                    // restore environment unlocks.
                    Managers.SettingsManager.HasUnlockedFullUnlockOfEpicCodingAdventure = true;
                    Managers.SettingsManager.HasSeenTier1GateOpen = true;
                    Managers.SettingsManager.HasSeenTier2GateOpen = true;
                    Managers.SettingsManager.HasSeenTier3GateOpen = true;
                    // Records in EventManager that the old progression was restored.
                    Managers.EventManager.LogRestoreProgressionFromVersion_1_0();

                    // Concatenating an enum inserts its name, so these keys match the ones
                    // GetStoryPageSeen reads.
                    PlayerPrefs.DeleteKey("JumpToNextLevel");
                    PlayerPrefs.DeleteKey("HasFinishedAllOasisLevels");
                    PlayerPrefs.DeleteKey("HasSeenForestStoryEnd");
                    PlayerPrefs.DeleteKey("HasSeenOasisStoryEnd");
                    PlayerPrefs.DeleteKey("SeenStoryPage" + StoryPart.Beginning);
                    PlayerPrefs.DeleteKey("SeenStoryPage" + StoryPart.End);
                }
            }

            private static int GetStarsForLevel(int levelNum)
            {
                return PlayerPrefs.GetInt("LevelStars" + levelNum, 0);
            }

            private static double GetTimeSpent(int levelNum)
            {
                // Parsed with double.Parse, so the stored text must be a number in the current
                // culture's format; a missing key reads as "0".
                return double.Parse(PlayerPrefs.GetString("TimeSpent" + levelNum, "0"));
            }

            private static double GetThreeStarsTimeSpent(int levelNum)
            {
                return double.Parse(PlayerPrefs.GetString("TimeSpent3Stars" + levelNum, "0"));
            }

            private static bool GetStoryPageSeen(StoryPart page)
            {
                // A page counts as seen only when the stored value is exactly 1.
                return PlayerPrefs.GetInt("SeenStoryPage" + page, 0) == 1;
            }
        }

        #endregion
    }
}
