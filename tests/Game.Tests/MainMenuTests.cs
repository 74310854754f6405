/*
 * These xUnit tests drive the game through `World.Start`, which sets up a fresh game, or keeps
 * stored data when `keepData` is true so it acts as a restart. They then call `World.Do`, which
 * runs scripted input commands (click, type, hold, key, wait) and returns a text dump of the scene
 * from "show" for the asserts to search. The "Jobs" tests go end to end through the menu UI. The
 * "Rules" tests call the profile, settings, edition, input and level managers directly and check
 * the rules those keep. Each test begins with `World.Start` or `Boot` before any `World.Do` or
 * manager call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using Newtonsoft.Json;
using Radiant.Boxes;
using Radiant.Boxes.Parser;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start and the main menu: boot, edition and age, profiles, settings, parents area, back key.</summary>
    public class MainMenuTests
    {
        /// <summary>
        /// Expression-bodied, so each use re-reads `Managers`; after a `World.Start` these reach
        /// whatever instances `Managers` returns at that moment, not ones held from before.
        /// </summary>
        static IUserProfileManager Profiles => Managers.UserProfileManager;
        static ISettingsManager Settings => Managers.SettingsManager;

        /// <summary>The game started (or restarted on the same data) and up on the main menu.</summary>
        static string Boot(bool keepData = false)
        {
            World.Start(keepData: keepData);
            // The 1.5 second wait lets the menu come up before "show" captures the text that
            // callers assert on.
            return World.Do("wait 1.5", "show");
        }

        #region Jobs
        [Fact]
        public void BootsToTheMainMenuWithTheLevelsTheSystemLanguageAndTheMenuMusic()
        {
            // Starts on the "Empty" scene so the system language can be set before the first scene
            // loads and the settings detect it.
            World.Start("Empty");
            StandIn.SetLanguage(SystemLanguage.German);
            StandIn.LoadScene(Program.FirstScene);
            var completed = 0;
            UnityEngine.Object.FindObjectOfType<AssetBundleLoadingScreen>().OnComplete += () => completed++;
            Assert.Contains("LoadingCanvas/Progress \"100%\"", World.Do("wait 0.2", "show"));
            var shown = World.Do("wait 1.5", "click BoxIslandButton", "show");
            Assert.Equal(1, completed);
            Assert.Contains("scene: MainMenu", shown);
            Assert.Contains("SoundController music Menu", shown);
            Assert.Contains("ChooseButton/Text \"Wählen\"", shown);
            Assert.Equal(Language.German, Settings.Language);
            // The level count depends on the active edition, so BoxIsland with difficulty 0 is
            // selected before checking its 15 levels.
            Managers.GameEditionManager.ChangeActiveEdition(GameEdition.BoxIsland, 0);
            Assert.Equal(15, Managers.LevelManager.LevelCount);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void HourOfCodeAsksTheAgeOfANewProfileAndTheMenuTogglesChangeIt()
        {
            Boot();
            // A new profile under HourOfCode goes on to an age screen after the name, and
            // confirming stays disabled until an age is picked.
            var shown = World.Do("click HourOfCodeButton", "click ChooseButton", "type NameField Bo", "click ConfirmNameButton", "show");
            Assert.Contains("Age12Plus/Label \"12+ years\"", shown);
            Assert.Contains("ConfirmAgeButton [button, off]", shown);
            shown = World.Do("click Age12Plus", "click ConfirmAgeButton", "show");
            Assert.Contains("MenuAge12Plus [on]", shown);
            // The age choices map to difficulties: 12+ gives 2, and the menu toggle 6 to 8 gives
            // 0.
            Assert.Equal(2, Profiles.GetSelectedDifficulty(GameEdition.HourOfCode));
            World.Do("click MenuAge6To8");
            Assert.Equal(0, Profiles.GetSelectedDifficulty(GameEdition.HourOfCode));

            // The one second wait lets the scene change away from the main menu after choosing.
            World.Do("click ChooseButton", "wait 1");
            Assert.Equal(GameEdition.HourOfCode, Managers.GameEditionManager.ActiveEdition);
            Assert.Equal(20, Managers.LevelManager.LevelCount);
            Assert.NotEqual("MainMenu", Application.loadedLevelName);
        }

        [Fact]
        public void ProfilesAreCreatedRenamedDeletedChosenAndKeptOverARestart()
        {
            Boot();
            // With the name field still empty, the confirm button is disabled.
            Assert.Contains("ConfirmNameButton [button, off]", World.Do("click BoxIslandButton", "click ChooseButton", "show"));
            var shown = World.Do("type NameField Ann", "click ConfirmNameButton", "show");
            Assert.Contains("GreenAvatar/Name \"Ann\"", shown);
            Assert.Contains("ChooseButton/Text \"Go!\"", shown);
            World.Do("click RedAvatar", "click ChooseButton", "type NameField Bob", "click ConfirmNameButton");
            // Edit renames the profile in its current slot (Red), so "Bobby" replaces "Bob".
            Assert.Contains("RedAvatar/Name \"Bobby\"", World.Do("click EditButton", "type NameField Bobby", "click ConfirmNameButton", "show"));
            Assert.Contains("DeleteAvatarScreen/Name \"Bobby\"", World.Do("click DeleteButton", "show"));
            shown = World.Do("click ConfirmDeleteButton", "show");
            // Deleting empties the slot's name; Bobby was the active profile, so no profile is
            // active afterwards.
            Assert.Contains("RedAvatar/Name \"\"", shown);
            Assert.False(Profiles.HasActiveProfile);

            World.Do("click GreenAvatar", "click ChooseButton", "wait 1");
            Assert.Equal(AvatarType.Green, Profiles.ActiveProfile);
            Assert.NotEqual("MainMenu", Application.loadedLevelName);

            // A restart on the same data keeps only Ann and keeps her active.
            Boot(keepData: true);
            Assert.Equal(new Dictionary<AvatarType, string> { { AvatarType.Green, "Ann" } }, Profiles.ProfileNames);
            Assert.Equal(AvatarType.Green, Profiles.ActiveProfile);
            Assert.Contains("GreenAvatar/Name \"Ann\"", World.Do("click BoxIslandButton", "show"));
        }

        [Fact]
        public void MuteAndLanguageAreKeptOverARestart()
        {
            Boot();
            // Each button toggles off once, and French is picked before the settings close.
            var shown = World.Do("click Settings", "click MusicButton", "click SoundButton", "click LanguageButton", "click French", "click CloseButton", "show");
            Assert.Contains("MusicButton image MusicOff", shown);
            Assert.Contains("SoundButton image SoundOff", shown);
            // The menu music keeps its listing but is marked muted rather than stopped.
            Assert.Contains("music Menu (muted)", shown);

            shown = Boot(keepData: true);
            Assert.Contains("music Menu (muted)", shown);
            // Reopening the language list shows whether French is still the chosen one after the
            // restart.
            shown = World.Do("click Settings", "click LanguageButton", "click BoxIslandButton", "show");
            Assert.Contains("SoundButton image SoundOff", shown);
            Assert.Contains("French/Glow image Glow", shown);
            Assert.DoesNotContain("English/Glow", shown);
            Assert.Contains("ChooseButton/Text \"Choisir\"", shown);
            Assert.True(Settings.IsSFXMuted);
        }

        [Fact]
        public void TheParentsAreaOpensOnlyAfterAFullHoldAndRollsTheCredits()
        {
            Boot();
            // A 2 second hold leaves the lock in place; the 2.6 second hold that follows opens the
            // parents window.
            Assert.Contains("LockButton", World.Do("click Settings", "click ParentsButton", "hold LockButton 2", "show"));
            var shown = World.Do("hold LockButton 2.6", "show");
            Assert.DoesNotContain("LockButton", shown);
            Assert.Contains("ParentsWindow/Panel/PrivacyButton", shown);

            var console = Console.Out;
            var printed = new StringWriter();
            // The privacy link's open call is written to the console, so output is captured here.
            // The finally restores the old writer even if the click throws, so later tests still
            // print normally.
            Console.SetOut(printed);
            try { World.Do("click PrivacyButton"); }
            finally { Console.SetOut(console); }
            Assert.Contains("OpenURL: http://studio.example/privacy", printed.ToString());

            // While the credits roll, the menu buttons are gone.
            shown = World.Do("click CreditsButton", "wait 1", "show");
            Assert.Contains("Credits/CreditsScroll/Content/Line6 \"Thank you for playing!\"", shown);
            Assert.DoesNotContain("BoxIslandButton", shown);
            // After 15 seconds the credits have ended and the menu is back.
            shown = World.Do("wait 15", "show");
            Assert.DoesNotContain("Line6", shown);
            Assert.Contains("BoxIslandButton", shown);
            // Exactly one undo entry is on the undo stack at this point.
            Assert.Equal(1, BoxIsland.Manager.UndoManager.Instance.UndoCount);
            Assert.Empty(StandIn.Exceptions);
        }

        [Fact]
        public void ResetProgressKeepsTheProfileAndDropsItsProgress()
        {
            Boot();
            // The profile and its progress are set through the manager, so only the reset itself
            // goes through the UI.
            Profiles.CreateProfile(AvatarType.Blue, "Cy");
            Profiles.UnlockedLevel = 9;
            Profiles.SetStars(3, 2);
            // Cancelling the reset leaves the unlocked level at 9.
            World.Do("click Settings", "click ParentsButton", "hold LockButton 2.6", "click ResetProgressButton", "click CancelResetButton");
            Assert.Equal(9, Profiles.UnlockedLevel);
            // Confirming keeps the name and the active profile, but sets the unlocked level back
            // to 1 and level 3's stars to 0.
            World.Do("click ResetProgressButton", "click ConfirmResetButton");
            Assert.Equal(new Dictionary<AvatarType, string> { { AvatarType.Blue, "Cy" } }, Profiles.ProfileNames);
            Assert.Equal(AvatarType.Blue, Profiles.ActiveProfile);
            Assert.Equal(1, Profiles.UnlockedLevel);
            Assert.Equal(0, Profiles.GetStarsForLevel(3));
        }

        [Fact]
        public void TheBackKeyClosesWindowsAndScreensLeavesTheCreditsAndQuitsAtTheBottom()
        {
            Boot();
            World.Do("click Settings", "click ParentsButton");
            // Each Escape closes the topmost thing: first the lock (parents window), then the
            // settings with their parents button, and then the edition screen.
            Assert.DoesNotContain("LockButton", World.Do("key Escape", "show"));
            Assert.DoesNotContain("ParentsButton", World.Do("key Escape", "show"));
            Assert.Contains("ChooseButton", World.Do("click BoxIslandButton", "show"));
            Assert.DoesNotContain("ChooseButton", World.Do("key Escape", "show"));

            SceneController.LoadCredits();
            Assert.Contains("scene: Credits", World.Do("wait 2", "show"));
            // Escape leaves the credits scene for the main menu; the 4 second wait covers the
            // scene change.
            Assert.Contains("scene: MainMenu", World.Do("key Escape", "wait 4", "show"));
            Assert.False(StandIn.QuitCalled);
            // Escape on the bare main menu, with nothing left to close, quits the application.
            World.Do("key Escape");
            Assert.True(StandIn.QuitCalled);
            Assert.Empty(StandIn.Exceptions);
        }
        #endregion

        #region Rules
        [Fact]
        public void ProfilesAreActivatedPerEditionAndDeletingTheActiveOneForgetsIt()
        {
            Boot();
            Profiles.CreateProfile(AvatarType.Red, "Ann");
            Profiles.CreateProfile(AvatarType.Yellow, "Bo");
            // Creating a profile records it as the last active one, so the later one, Yellow,
            // wins.
            Assert.Equal(AvatarType.Yellow, Settings.LastActiveProfile);
            Managers.GameEditionManager.ChangeActiveEdition(GameEdition.HourOfCode, 1);
            Profiles.ActivateProfile(AvatarType.Red, GameEdition.HourOfCode, 1);
            Profiles.UnlockedLevel = 3;
            // Blue was never created, so activating it leaves Red active.
            Profiles.ActivateProfile(AvatarType.Blue, GameEdition.BoxIsland, 0);
            Assert.Equal(AvatarType.Red, Profiles.ActiveProfile);
            Managers.GameEditionManager.ChangeActiveEdition(GameEdition.BoxIsland, 0);
            Profiles.ActivateProfile(AvatarType.Red, GameEdition.BoxIsland, 0);
            Assert.Equal(1, Profiles.UnlockedLevel);
            Profiles.ActivateProfile(AvatarType.Red, GameEdition.HourOfCode, 1);
            Assert.Equal(3, Profiles.UnlockedLevel);
            // A progression first made while another edition is active is found again under its own.
            Profiles.ActivateProfile(AvatarType.Red, GameEdition.HourOfCode, 2);
            Profiles.UnlockedLevel = 4;
            Profiles.ActivateProfile(AvatarType.Red, GameEdition.HourOfCode, 2);
            Assert.Equal(4, Profiles.UnlockedLevel);
            Profiles.EditProfileName(AvatarType.Red, "Annie");
            // Renaming a profile that does not exist throws rather than creating it.
            Assert.Throws<KeyNotFoundException>(() => Profiles.EditProfileName(AvatarType.Blue, "Cy"));

            Profiles.DeleteProfile(AvatarType.Yellow);
            // Activation has moved the last active profile to Red, so deleting Yellow leaves it
            // there.
            Assert.Equal(AvatarType.Red, Settings.LastActiveProfile);
            Profiles.DeleteProfile(AvatarType.Red);
            // Deleting the active profile clears both the active profile and the stored last
            // active one.
            Assert.False(Profiles.HasActiveProfile);
            Assert.Null(Settings.LastActiveProfile);
            Assert.Empty(Profiles.ProfileNames);
        }

        [Fact]
        public void VersionTwoProfilesAreReadConvertedAndGivenMissingIds()
        {
            World.Start("Empty");
            // Profiles in the old version 2 layout; Bo has no `ProfileID`.
            var v2 = new[]
            {
                new OldV2UserProfile { ProfileID = "a1", Name = "Ann", Avatar = AvatarType.Red, UnlockedLevel = 8, HasSeenStoryBeginning = true,
                    StarInfoForLevels = new Dictionary<int, int> { { 2, 3 } } },
                new OldV2UserProfile { Name = "Bo", Avatar = AvatarType.Blue, UnlockedLevel = 2 },
            };
            // Stored under the key `LoadProfiles` reads, with Red named as last active, so Red is
            // active once loading finishes.
            PlayerPrefs.SetString("UserProfileJsonString", JsonConvert.SerializeObject(v2));
            Settings.LastActiveProfile = AvatarType.Red;
            Profiles.LoadProfiles();

            Assert.Equal(AvatarType.Red, Profiles.ActiveProfile);
            Assert.Equal(8, Profiles.UnlockedLevel);
            Assert.Equal(3, Profiles.GetStarsForLevel(2));
            Assert.True(Profiles.HasSeenStoryBeginning);
            // After loading, the data is flagged as converted to version 3, and Ann keeps her
            // stored ID.
            Assert.True(Settings.IsUserProfileJsonStringVersion3);
            Assert.Equal("a1", Profiles.ProfileID);
            Profiles.ActivateProfile(AvatarType.Blue, GameEdition.BoxIsland, 0);
            Assert.Equal(2, Profiles.UnlockedLevel);
            // Bo had no ID, so one is generated when his profile is converted or activated.
            Assert.False(string.IsNullOrEmpty(Profiles.ProfileID));
        }

        [Theory]
        [InlineData(20, 20)]
        [InlineData(14, 1)]
        public void AFirstProfileTakesOverTheProgressOfAnOldVersionPastItsFreeLevels(int oldUnlocked, int unlocked)
        {
            World.Start("Empty");
            // Old single-player progress keys exist before the first profile is made. With 20
            // unlocked, which is past 14, the profile takes over the level, stars and story flag,
            // and the full unlock is granted. With 14 it starts at 1 and the old star keys stay.
            PlayerPrefs.SetInt("UnlockedLevel", oldUnlocked);
            PlayerPrefs.SetInt("LevelStars0", 3);
            PlayerPrefs.SetInt("LevelStars1", 2);
            PlayerPrefs.SetString("TimeSpent1", "12");
            Profiles.CreateProfile(AvatarType.Green, "Ann");

            Assert.Equal(unlocked, Profiles.UnlockedLevel);
            Assert.Equal(oldUnlocked > 14 ? 2 : 0, Profiles.GetStarsForLevel(1));
            Assert.Equal(oldUnlocked > 14, Profiles.HasSeenStoryBeginning);
            Assert.Equal(oldUnlocked > 14, Settings.HasUnlockedFullUnlockOfEpicCodingAdventure);
            Assert.False(PlayerPrefs.HasKey("UnlockedLevel"));
            Assert.Equal(oldUnlocked <= 14, PlayerPrefs.HasKey("LevelStars0"));
            Profiles.DeleteProfile(AvatarType.Green);
            Profiles.CreateProfile(AvatarType.Green, "Ann");
            Assert.Equal(1, Profiles.UnlockedLevel);
        }

        [Theory]
        [InlineData(SystemLanguage.Icelandic, null, Language.Icelandic)]
        [InlineData(SystemLanguage.Arabic, null, Language.English)]
        [InlineData(SystemLanguage.German, "es-ES", Language.Spanish)]
        [InlineData(SystemLanguage.German, "xx", Language.English)]
        public void TheLanguageIsTheStoredOneOrDetectedOnceFromTheSystem(SystemLanguage system, string stored, Language expected)
        {
            World.Start("Empty");
            // The cases: Icelandic is supported and is kept. Arabic falls back to English. A
            // stored "es-ES" overrides the system language and gives Spanish. A stored "xx" is
            // unknown and gives English, while the stored string itself stays.
            StandIn.SetLanguage(system);
            if (stored != null) PlayerPrefs.SetString("Language", stored);
            Assert.Equal(expected, Settings.Language);
            // The language is detected once and stored, so a later change of system language does
            // not change it.
            StandIn.SetLanguage(SystemLanguage.French);
            Assert.Equal(expected, Settings.Language);
            // With nothing stored beforehand, the detected language's code has now been written.
            Assert.Equal(stored ?? expected.GetLanguageCode(), PlayerPrefs.GetString("Language"));
        }

        [Fact]
        public void SettingsHaveTheirDefaultsUntilStored()
        {
            World.Start("Empty");
            // Defaults before anything is stored: music on, no last profile, Tier0.
            Assert.False(Settings.IsMusicMuted);
            Assert.Null(Settings.LastActiveProfile);
            Assert.Equal(IAPLevelTier.Tier0, Settings.UnlockedTier);
            Settings.IsMusicMuted = true;
            Settings.LastActiveProfile = AvatarType.Green;
            Settings.UnlockedTier = IAPLevelTier.Tier1;
            // Restarting with data kept shows that each setting was saved.
            World.Start("Empty", keepData: true);
            Assert.True(Settings.IsMusicMuted);
            Assert.Equal(AvatarType.Green, Settings.LastActiveProfile);
            Assert.Equal(IAPLevelTier.Tier1, Settings.UnlockedTier);
            Settings.WasGivenAFullUnlockOfEpicCodingAdventure = true;
            // The full-unlock flag raises the unlocked tier to Tier3 even though Tier1 was stored.
            Assert.Equal(IAPLevelTier.Tier3, Settings.UnlockedTier);
        }

        [Fact]
        public void TheBackKeyUndoesTheNewestActionUnlessUndoIsOff()
        {
            World.Start("Empty");
            var undo = Managers.InputManager;
            var done = new List<string>();
            Action a = () => done.Add("a"), b = () => done.Add("b");
            undo.PushUndo(a);
            undo.PushUndo(b);
            undo.PushUndo(a);
            undo.RemoveUndo(a);
            undo.RemoveUndo(() => { });
            Assert.Equal(2, BoxIsland.Manager.UndoManager.Instance.UndoCount);
            // With undo off, Escape runs no entry; once it is back on, each Escape runs the newest
            // entry.
            undo.AllowUndo = false;
            World.Do("key Escape");
            Assert.Empty(done);
            undo.AllowUndo = true;
            World.Do("key Escape", "key Escape");
            Assert.Equal(new[] { "b", "a" }, done);
        }

        [Fact]
        public void EditionsAndDifficultiesPickTheirLevelManager()
        {
            Boot();
            var editions = Managers.GameEditionManager;
            foreach (var difficulty in new[] { 0, 1, 2 })
            {
                editions.ChangeActiveEdition(GameEdition.HourOfCode, difficulty);
                // Every HourOfCode difficulty has 20 levels, and level 3 uses the HourOfCode
                // environment.
                Assert.Equal(20, Managers.LevelManager.LevelCount);
                Assert.Equal(EnvironmentType.HourOfCode, Managers.LevelManager.GetEnvironmentForLevel(3));
            }
            var hourOfCode = Managers.LevelManager;
            editions.ChangeActiveEdition(GameEdition.BoxIsland, 1);
            Assert.Equal(GameEdition.BoxIsland, editions.ActiveEdition);
            Assert.Same(hourOfCode, Managers.LevelManager);
            editions.ChangeActiveEdition(GameEdition.BoxIsland, 0);
            var levels = Managers.LevelManager;
            // `Distinct` keeps first appearances in order, so the environments must first appear
            // as 0, 1, 2, 3, 4, 5 across levels 1 to `LevelCount`, with none missing or coming out
            // of order.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, Enumerable.Range(1, levels.LevelCount).Select(l => (int)levels.GetEnvironmentForLevel(l)).Distinct());
            Assert.Equal(EnvironmentType.OasisWaterfall, levels.GetEnvironmentForLevel(6));
        }

        [Fact]
        public void EveryShippedLevelIsWonByItsSolutionWithItsToolbox()
        {
            Boot();
            foreach (var edition in new[] { GameEdition.BoxIsland, GameEdition.HourOfCode })
                foreach (var difficulty in edition == GameEdition.BoxIsland ? new[] { 0 } : new[] { 0, 1, 2 })
                {
                    Managers.GameEditionManager.ChangeActiveEdition(edition, difficulty);
                    foreach (var level in Managers.LevelManager.LevelInfos)
                    {
                        // Each level's stored solution text is parsed into an action tree and
                        // checked against the level.
                        var tree = new BoxesActionTree(BoxesParser.ParseTree(level.Solution));
                        Assert.True(tree.IsCorrectSolution(level.GetGameBoard()), level.Name);
                        // The solution's size must equal the level's optimal token count.
                        Assert.Equal(tree.Size, level.OptimalTokenCount);
                        // Every action the solution performs must have its type in the level's
                        // toolbox, so a player could build it.
                        Assert.True(tree.Perform(level.GetGameBoard()).All(step => level.ToolBoxSetup.Any(t => t.Key == step.Action.Type)), level.Name);
                        // The final step must have collected every star on the board.
                        Assert.Equal(level.GetGameBoard().StarsLocations.Count, tree.Perform(level.GetGameBoard()).Last().GameBoard.CollectedStars);
                        // No shipped toolbox offers the repeat-times action.
                        Assert.DoesNotContain(level.ToolBoxSetup, t => t.Key == Radiant.Boxes.Action.ActionType.RepeatTimes);
                    }
                }
        }
        #endregion
    }
}
