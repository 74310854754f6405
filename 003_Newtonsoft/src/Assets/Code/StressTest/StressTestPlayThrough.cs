/*
 * Drives an unattended profiling run through a fixed chain of scenes, logging BEGIN and END
 * markers around each timed section. Once the asset bundle loading screen reports completion, it
 * resets a profile and overwrites one level in each of three environments with the same parsed
 * board. It then chains callbacks: main menu, world map with scripted scrolling, then Oasis,
 * Forest Light and Volcano, each running the same solution program, and finally quits. Every step
 * is paced by fixed-length waits in LoadScene and ProfileSection rather than by scene-loaded
 * events, so the timing constants set the pace of the whole run.
 */
using UnityEngine;
using System.Collections;
using Radiant.Boxes;
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes.Action;
using Radiant.Boxes.Parser;
using static Managers;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SmartLocalization;

namespace Assets.Code.StressTest
{
    public class StressTestPlayThrough : MonoBehaviour
    {
        private const float SCENE_LOADING_WAIT = 7f;
        private const float PROFILE_SECTION_DURATION = 15f;
        private const float MAIN_MENU_SECTION_DURATION = 5f;
        /// <summary>
        /// Delay inside each environment's 15-second section before the simulation starts, so each
        /// section spends 10 seconds before the run and 5 seconds with it going.
        /// </summary>
        private const float WAIT_BEFORE_SIMULATE = 10f;

        private const string MAIN_MENU_SECTION = "Main Menu";
        private const string WORLD_MAP_SECTION = "World Map";
        private const string OASIS_SECTION = "Oasis";
        private const string FOREST_SECTION = "Forest Light";
        private const string VOLCANO_SECTION = "Volcano";

        /// <summary>
        /// The same program is assembled and run against Board in each of the three environments.
        /// </summary>
        private const string SolutionCode = "Forward Forward Right Forward";
        /// <summary>
        /// Parsed by BoardFactory.ParseBoard into the single layout used by all three replaced
        /// levels.
        /// </summary>
        private const string Board = " \r\n\t\t\t\t\t. . V E3S\r\n\t\t\t\t\tE . . . \r\n\t\t\t\t\t. . D .\r\n\t\t\t\t\t. P . . ";

        /// <summary>
        /// Set once in SetupPerformanceProfileRun and read later by the scene callbacks; they are
        /// one-based level numbers, since LevelInfos is indexed with ID - 1.
        /// </summary>
        private static int OasisLevelID;
        private static int ForestLevelID;
        private static int VolcanoLevelID;


        // Use this for initialization
        IEnumerator Start()
        {
            // Keeps this component and its coroutines alive across the scene loads that follow;
            // without it, the callback chain would stop at the first scene change.
            DontDestroyOnLoad(gameObject);
            yield return SceneManager.LoadSceneAsync("AssetBundleLoadScene");

            // Setup waits for the loading screen's OnComplete event rather than running right
            // after this scene finishes loading.
            FindObjectOfType<AssetBundleLoadingScreen>().OnComplete += SetupPerformanceProfileRun;
        }


        private void SetupPerformanceProfileRun()
        {
            // The levels below are those of the BoxIsland edition, which no menu choice has made
            // active here.
            GameEditionManager.ChangeActiveEdition(GameEdition.BoxIsland, 0);
            // Reset user profile.
            UserProfileManager.DeleteProfile(AvatarType.Green);
            // The profile is deleted first so every run starts from a freshly created Green
            // profile.
            UserProfileManager.CreateProfile(AvatarType.Green, "Stres Test");
            UserProfileManager.HasSeenStoryBeginning = true;
            UserProfileManager.UnlockedLevel = LevelManager.LevelCount;

            // Choose Levels to load.
            var oasisEnv = LevelManager.LevelEnvironments.First(i => i.Environment == EnvironmentType.OasisCave);
            // Takes the third level of each environment. For example, StartLevel 10 gives ID 12,
            // which replaces LevelInfos[11] below.
            OasisLevelID = oasisEnv.StartLevel + 2;

            var forestEnv = LevelManager.LevelEnvironments.First(i => i.Environment == EnvironmentType.ForestLight);
            ForestLevelID = forestEnv.StartLevel + 2;

            var volcanoEnv = LevelManager.LevelEnvironments.First(i => i.Environment == EnvironmentType.VolcanoBeginning);
            VolcanoLevelID = volcanoEnv.StartLevel + 2;


            BoxesGameBoard board = BoardFactory.ParseBoard(Board);

            Dictionary<ActionType, int> allowedActions = new Dictionary<ActionType, int>
            {
                { ActionType.Forward, -1 },
                { ActionType.Left, -1 },
                { ActionType.RepeatUntil, -1 },
                { ActionType.If, -1 },
                { ActionType.Right, -1 },
            };

            // One LevelInfo instance is stored at all three indices, so a change made to it
            // through one slot shows in the others.
            LevelInfo customLevelInfo = new LevelInfo(board, allowedActions, 2, 4, false, string.Empty, string.Empty);

            LevelManager.LevelInfos[OasisLevelID - 1] = customLevelInfo;
            LevelManager.LevelInfos[ForestLevelID - 1] = customLevelInfo;
            LevelManager.LevelInfos[VolcanoLevelID - 1] = customLevelInfo;

            //  Start a level from Oasis Cave

            UserProfileManager.SelectedLevel = OasisLevelID;

            // No scene is loaded here; the empty loader only makes MainMenuLoaded run after the
            // usual wait in whichever scene is already active.
            LoadScene(() => { }, MainMenuLoaded);
        }

        //*******************************
        //          MainMenu
        //*******************************

        private void MainMenuLoaded()
        {
            Debug.Log("============= Main Menu | BEGIN =============");
            StartCoroutine(Utils.Wait(MAIN_MENU_SECTION_DURATION, MainMenuSectionDone));
           
        }
        private void MainMenuSectionDone()
        {
            Debug.Log("============= Main Menu | END =============");
            // Requests the world map, and WorldMapLoaded runs once the loading wait ends.
            LoadScene(SceneController.LoadWorldMap, WorldMapLoaded);
        }


        private void WorldMapLoaded()
        {
            var islands = FindObjectOfType<BoxIslandWorldMap>();
            var scrollRect = islands.GetComponent<ScrollRect>();
            // The first button is used as the bottom of the map and the last as the top, matching
            // the scroll targets below.
            var bottom = islands.LevelButtons.First().RectTransform;
            var top = islands.LevelButtons.Last().RectTransform;

            // Both tweens set the scroll position through this callback each frame instead of
            // through user dragging.
            System.Action<float> updateCallback = (float newPos) => {
                scrollRect.verticalNormalizedPosition = newPos;
            };

            iTween.ValueTo(scrollRect.gameObject, iTween.Hash(
                "from", scrollRect.GetCenterVectorForItem(top).y,
                "to", scrollRect.GetCenterVectorForItem(bottom).y,
                "time", 6f,                
                "onupdate", updateCallback
                ));
            // The 8-second delay starts this tween 2 seconds after the first ends at 6, and it
            // ends at 14, inside the 15-second World Map section.
            iTween.ValueTo(scrollRect.gameObject, iTween.Hash(
                "from", scrollRect.GetCenterVectorForItem(bottom).y,
                "to", scrollRect.GetCenterVectorForItem(top).y,
                "time", 6f, "delay", 8f,
                "onupdate", updateCallback
                ));

            // The Oasis load is requested only after the World Map section's 15 seconds have
            // ended.
            ProfileSection(WORLD_MAP_SECTION, () => LoadScene(() => SceneController.LoadEnvironment(EnvironmentType.OasisCave), OasisLoaded));
        }


        //*******************************
        //          Oasis
        //*******************************

        private void OasisLoaded()
        {
            // Registered first, so its 15-second timer runs alongside the 10-second simulation
            // delay below; the Forest load begins 5 seconds after the simulation starts.
            ProfileSection(OASIS_SECTION, () =>
            {
                // The selected level is switched before the next environment's scene is requested.
                UserProfileManager.SelectedLevel = ForestLevelID;

                LoadScene(() => SceneController.LoadEnvironment(EnvironmentType.ForestLight), ForestLoaded);
            });

            var onStart = GameObject.FindObjectOfType<OnStartToken>();
            // Builds the token program in the loaded scene; GetActionTree is read only when the
            // wait ends, 10 seconds later.
            onStart.AssembleTokenTree(SolutionCode);
            StartCoroutine(Utils.Wait(WAIT_BEFORE_SIMULATE, () =>
            {
                GameController.StartSimulation(onStart.GetActionTree());
            }));
        }


        //*******************************
        //          Forest Light
        //*******************************

        private void ForestLoaded()
        {
            ProfileSection(FOREST_SECTION, () =>
            {
                UserProfileManager.SelectedLevel = VolcanoLevelID;

                LoadScene(() => SceneController.LoadEnvironment(EnvironmentType.VolcanoBeginning), VolcanoLoaded);
            });

            // Same solve sequence as in Oasis, run against the same board stored for the Forest
            // level.
            var onStart = GameObject.FindObjectOfType<OnStartToken>();
            onStart.AssembleTokenTree(SolutionCode);
            StartCoroutine(Utils.Wait(WAIT_BEFORE_SIMULATE, () => 
            {                
                GameController.StartSimulation(onStart.GetActionTree());
            }));
        }


        //*******************************
        //          Volcano
        //*******************************

        private void VolcanoLoaded()
        {
            ProfileSection(VOLCANO_SECTION, () =>
            {
                Debug.Log("============= END OF PROFILE =============");
                // Ends the run; Application.Quit has no effect inside the Unity editor.
                Application.Quit();
            });

            var onStart = GameObject.FindObjectOfType<OnStartToken>();
            onStart.AssembleTokenTree(SolutionCode);
            StartCoroutine(Utils.Wait(WAIT_BEFORE_SIMULATE, () =>
            {
                GameController.StartSimulation(onStart.GetActionTree());
            }));
        }



        private void ProfileSection(string sectionName, System.Action doneCallback)
        {
            // BEGIN is logged at once and END after PROFILE_SECTION_DURATION, so the two markers
            // bound the span to read in the log before control passes on.
            Debug.Log("============= " + sectionName + " | BEGIN =============");
            StartCoroutine(Utils.Wait(PROFILE_SECTION_DURATION, () => 
            { 
                Debug.Log("============= " + sectionName + " | END =============");
                doneCallback();
            }));
        }

        private void LoadScene(System.Action sceneLoad, System.Action doneCallback)
        {
            // sceneLoad runs synchronously; doneCallback then fires after SCENE_LOADING_WAIT
            // whether or not the scene has finished loading, so every callback depends on 7
            // seconds being enough.
            sceneLoad();
            StartCoroutine(Utils.Wait(SCENE_LOADING_WAIT, doneCallback));
        }
    }
}
