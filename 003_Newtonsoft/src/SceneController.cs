/*
 * Runs the game's scene changes from one persistent object that survives scene loads. Static entry
 * points adjust the undo stack in InputManager and hand off to instance methods, which start
 * coroutines. A load coroutine refuses to start while another one runs, turns undo off, shows the
 * leaf loading panel and loads an Empty scene. It then loads the target, hides the panel and turns
 * undo back on. Story clips are played from streaming assets or fetched through
 * DownloadController. Afterwards they record seen flags and achievements and run a callback that
 * picks the next scene.
 */
using System.Collections;
using BoxIsland.IAP;
using static Managers;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// Singleton MonoBehaviour that is created from a Resources prefab when first used, or picked up
/// from a scene copy.
/// </summary>
public class SceneController : MonoBehaviour
{
    #region constants
    /// <summary>
    /// LoadWorldMap sends players to the Oasis cave while UnlockedLevel is below this value. With 5
    /// unlocked they get the cave; with 6 they get the world map.
    /// </summary>
    public const int WORLDMAP_ENABLE_ON_LEVEL = 6;
    /// <summary>
    /// Seconds to wait after starting the show or hide animation on the leaf panel, so the next
    /// step starts once the panel is fully closed or open.
    /// </summary>
    public const float LOADING_PANEL_ANIM_TIME = 0.6f;
    public const float FIXED_TIMESTEP_DEFAULT = 0.02f;
    public const float FIXED_TIMESTEP_FOR_NO_PHYSICS = 10f;
    #endregion
    #region fields & properties   
    private enum SceneType
    {
        MainMenu,
        WorldMap,
        LevelScene,
        Story,
    }
    /// <summary>
    /// Set by the first Awake, or by the Instance getter after instantiating the prefab.
    /// </summary>
    private static SceneController s_instance = null;
    /// <summary>
    /// Stops a second FlushEvents call from starting another flush while one is running; the
    /// flush's completion callback clears it.
    /// </summary>
    private static bool IsFlushingEvents = false;
    private Animator _leafAnimator;
    private Image _raycastBlocker;
    /// <summary>
    /// Holds the most recent async scene operation started by LoadEmptyScene or LoadScene.
    /// </summary>
    private AsyncOperation _levelLoadOperation;
    private DownloadController _downloadController;
    /// <summary>
    /// Raised after the panel has been hidden at the end of environment and level loads; story
    /// playback does not raise it.
    /// </summary>
    public static event System.Action OnLoadingLeafsOpen;
    /// <summary>
    /// Instantiate runs the new object's Awake at once, which already assigns s_instance; the
    /// assignment below sets the same component again.
    /// </summary>
    public static SceneController Instance
    {
        get
        {
            if (s_instance == null)
            {
                var go = Instantiate(Resources.Load<GameObject>("SceneController"));
                go.name = "SceneController";
                s_instance = go.GetComponent<SceneController>();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// True while a load coroutine runs. Any load requested during that time yields break and is
    /// dropped, but undo-stack changes made by the static callers still take effect.
    /// </summary>
    public bool IsLoadingScene
    {
        get;
        private set;
    }

    public static IAPController IAPController
    {
        get;
        private set;
    }

    #endregion
    #region methods
    /// <summary>
    /// The first instance does one-time setup: it keeps itself across loads, loads profiles, sets
    /// language, sleep timeout and frame rate, and starts an event flush. Any later copy is
    /// destroyed and skips the component lookups below.
    /// </summary>
    private void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this;
            DontDestroyOnLoad(this);
            EventManager.AnalyticsSender.CustomAnalyticsEnabled = false;
            InputManager.Initialize();
            UserProfileManager.LoadProfiles();
            Managers.LanguageManager.ChangeLanguage(LanguageConversion.GetLanguageCode(SettingsManager.Language));
            Screen.sleepTimeout = 300;
            Application.targetFrameRate = 30;
            // Instance already returns this object here, so FlushEvents does not create a second
            // prefab.
            FlushEvents();
            _downloadController = GetComponent<DownloadController>();
        }
        else if (this != s_instance)
        {
            Destroy(gameObject);
            return;
        }

        // Disabled at start so the blocker Image captures no input until ShowLoadingPanel turns it
        // on.
        IAPController = GetComponentInChildren<IAPController>();
        _leafAnimator = GetComponentInChildren<Animator>();
        _raycastBlocker = GetComponent<Image>();
        _raycastBlocker.enabled = false;
    }

    /// <summary>
    /// Removes the action only if InputManager holds it, so calling this for an absent action does
    /// nothing.
    /// </summary>
    private static void RemoveUndoAction(System.Action undoAction)
    {
        if (InputManager.Contains(undoAction))
        {
            InputManager.RemoveUndo(undoAction);
        }
    }

    #region public load calls   

    public static void LoadMainMenu()
    {
        // Drops any stored undo entry that points to the main menu, so undo from the menu does not
        // reload the menu.
        RemoveUndoAction(LoadMainMenu);
        Instance.LoadMainMenuImplementation();
    }

    /// <summary>
    /// The End clip leads to the credits; every other clip leads to the world map.
    /// </summary>
    public static void LoadStoryPart(StoryPart part)
    {
        if (part == StoryPart.End)
        {
            Instance.LoadStoryClipImplementation(part, LoadCredits);
            return;
        }
        Instance.LoadStoryClipImplementation(part, LoadWorldMap);
    }


    /// <summary>
    /// Picks a destination instead of always opening the world map. The checks run in order: unseen
    /// intro story, then final level played with end story unseen, then too few levels unlocked,
    /// then the world map itself.
    /// </summary>
    public static void LoadWorldMap()
    {
        RemoveUndoAction(LoadWorldMap);
        // Pushed only once, so repeated visits do not stack several main-menu undo entries.
        if (!InputManager.Contains(LoadMainMenu))
        {
            InputManager.PushUndo(LoadMainMenu);
        }
        ILevelManager levelManager = Managers.LevelManager;
        if (Managers.GameEditionManager.ActiveEdition == GameEdition.HourOfCode)
        {
            // Raises the certificate flag when the current level is the last one and
            // GameController reports it was simulated and won.
            if (levelManager.CurrentLevel == levelManager.LevelCount && GameController.SimulatedAndWonLevel)
            {
                HourOfCodeWorldMap.OpenHourOfCodeCertificateWindow = true;
            }
            Instance.LoadWorldMapImplementation();
            return;
        }

        // The final level counts as played once it has any stars. With LevelCount 30, a stars
        // value above 0 for level 30 sets this true.
        bool hasPlayedFinalLevel = UserProfileManager.GetStarsForLevel(levelManager.LevelCount) > 0;
        if (!UserProfileManager.HasSeenStoryBeginning)
        {
            // After the intro clip, goes straight to the Oasis cave with the Oasis song instead of
            // the world map.
            Instance.LoadStoryClipImplementation(StoryPart.Beginning, delegate
            {
                Instance.LoadEnvironmentImplementation(EnvironmentType.OasisCave);
                SoundController.PlaySong(SoundController.SongType.Oasis);
            });
        }
        else if (hasPlayedFinalLevel && !UserProfileManager.HasSeenStoryEnd)
        {
            Instance.LoadStoryClipImplementation(StoryPart.End, LoadCredits);
        }
        else if (UserProfileManager.UnlockedLevel < WORLDMAP_ENABLE_ON_LEVEL)
        {
            Instance.LoadEnvironmentImplementation(EnvironmentType.OasisCave);
        }
        else
        {
            Instance.LoadWorldMapImplementation();
        }
    }

    public static void LoadEnvironment(EnvironmentType environment)
    {
        // Undo from an environment returns to the world map; LoadWorldMap removes this entry again
        // when it runs.
        InputManager.PushUndo(LoadWorldMap);
        Instance.LoadEnvironmentImplementation(environment);
    }

    public static void LoadCredits()
    {
        Instance.LoadCreditsImplementation();
    }
    #endregion

    #region load implementations

    private void LoadStoryClipImplementation(StoryPart part, System.Action playbackDone)
    {
        StartCoroutine(PlayStoryVideo(part, playbackDone));
    }

    private void LoadMainMenuImplementation()
    {
        StartCoroutine(LoadLevelAsync("MainMenu"));
    }

    private void LoadWorldMapImplementation()
    {
        if (Managers.GameEditionManager.ActiveEdition == GameEdition.HourOfCode)
        {
            StartCoroutine(LoadLevelAsync("HourOfCodeWorldMap"));
        }
        else
        {
            StartCoroutine(LoadLevelAsync("WorldMap"));
        }       
    }

    private void LoadEnvironmentImplementation(EnvironmentType environment)
    {
        StartCoroutine(LoadEnvironmentAsync(environment));
    }

    private void LoadCreditsImplementation()
    {
        StartCoroutine(LoadCreditsToMainMenu());
    }
    #endregion   

    #region async load calls
    /// <summary>
    /// Waits for the Credits scene to finish loading before looking up the CreditsRoll in it. When
    /// scrolling ends, the roll calls LoadMainMenu.
    /// </summary>
    private IEnumerator LoadCreditsToMainMenu()
    {
        yield return StartCoroutine(LoadLevelAsync("Credits"));
        SoundController.PlaySong(SoundController.SongType.Menu);
        var credits = FindObjectOfType<CreditsRoll>();
        credits.gameObject.SetActive(true);
        credits.ResetCredits();
        credits.StartScroll(LoadMainMenu);
    }

    /// <summary>
    /// Maps the story part to a video name and probes streaming assets for it. If it is not there,
    /// asks DownloadController for it. It then plays the video full screen, or shows the download
    /// error for 5 seconds. Unknown parts log an error and keep an empty name.
    /// </summary>
    private IEnumerator PlayStoryVideo(StoryPart storyPart, System.Action loadSceneCallback)
    {
        if (IsLoadingScene) yield break;
        IsLoadingScene = true;
        InputManager.AllowUndo = false;
        string storyName = string.Empty;
        switch (storyPart)
        {
            case StoryPart.Beginning:
                storyName = "StoryBeginning";
                break;
            case StoryPart.OasisEnd:
                storyName = "StoryOasisEnd";
                break;
            case StoryPart.ForestEnd:
                storyName = "StoryForestEnd";
                break;
            case StoryPart.End:
                storyName = "StoryEnd";
                break;
            case StoryPart.Repeat:
                storyName = "StoryRepeat";
                break;
            case StoryPart.Conditional:
                storyName = "StoryConditional";
                break;
            default:
                Debug.LogError("Story video not found.");
                break;
        }

        // The panel covers the screen and the Empty scene replaces the current one before any
        // fetching starts.
        yield return WaitForShowLoadingPanel();
        yield return LoadEmptyScene();

        string videoPath = storyName + ".mp4";
        bool existsLocaly = false;
        // A request with an empty error string counts as the file existing in streaming assets.
        using (WWW data = new WWW(Application.streamingAssetsPath + "/" + videoPath))
        {
            yield return data;
            existsLocaly = string.IsNullOrEmpty(data.error);
            if (!existsLocaly)
            {
                Debug.Log("Story fetch Error:" + data.error);
            }
        }

        if (!existsLocaly)
        {
            // Switches the path to persistentDataPath and asks DownloadController for the story by
            // name.
            videoPath = Application.persistentDataPath + "/" + videoPath;
            yield return _downloadController.LoadStory(storyName);
        }

        yield return WaitForAudioSync();
        yield return WaitForHideLoadingPanel();

        // Plays when the file is local or the download reported success; CancelOnInput lets a tap
        // end the clip.
        if (existsLocaly || _downloadController.IsSuccess)
        {
            Handheld.PlayFullScreenMovie(videoPath, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
            yield return new WaitForSeconds(1f);
        }
        else
        {
            _downloadController.ShowError();
            yield return new WaitForSeconds(5f);
            _downloadController.HideError();
        }

        // Each flag is checked before it is set, so its achievement fires only the first time that
        // part finishes.
        switch (storyPart)
        {
            case StoryPart.Beginning:
                if (!UserProfileManager.HasSeenStoryBeginning)
                {
                    EventManager.AchievementUnlocked(BoxIsland.MailEventAPI.AchivementType.STORY_BEGINNING);
                }
                UserProfileManager.HasSeenStoryBeginning = true;
                break;
            case StoryPart.OasisEnd:
                if (!UserProfileManager.HasSeenOasisStoryEnd)
                {
                    EventManager.AchievementUnlocked(BoxIsland.MailEventAPI.AchivementType.STORY_OASIS_END);
                }
                UserProfileManager.HasSeenOasisStoryEnd = true;
                break;
            case StoryPart.ForestEnd:
                if (!UserProfileManager.HasSeenForestStoryEnd)
                {
                    EventManager.AchievementUnlocked(BoxIsland.MailEventAPI.AchivementType.STORY_FOREST_END);
                }
                UserProfileManager.HasSeenForestStoryEnd = true;
                break;
            case StoryPart.End:
                if (!UserProfileManager.HasSeenStoryEnd)
                {
                    EventManager.AchievementUnlocked(BoxIsland.MailEventAPI.AchivementType.STORY_END);
                }
                UserProfileManager.HasSeenStoryEnd = true;
                break;
            case StoryPart.Repeat:
                if (!UserProfileManager.HasSeenRepeatStory)
                {
                    // Repeat and Conditional each unlock a story achievement and a tool
                    // achievement.
                    EventManager.AchievementUnlocked(BoxIsland.MailEventAPI.AchivementType.STORY_REPEAT);
                    EventManager.AchievementUnlocked(BoxIsland.MailEventAPI.AchivementType.TOOL_REPEAT);
                }
                UserProfileManager.HasSeenRepeatStory = true;
                break;
            case StoryPart.Conditional:
                if (!UserProfileManager.HasSeenConditionalStory)
                {
                    EventManager.AchievementUnlocked(BoxIsland.MailEventAPI.AchivementType.STORY_CONDITIONAL);
                    EventManager.AchievementUnlocked(BoxIsland.MailEventAPI.AchivementType.TOOL_CONDITIONAL);
                }
                UserProfileManager.HasSeenConditionalStory = true;
                break;
        }


        // Cleared before the callback runs, so the load the callback starts is not rejected by the
        // IsLoadingScene guard.
        IsLoadingScene = false;
        InputManager.AllowUndo = true;
        loadSceneCallback();
    }

    /// <summary>
    /// Loads the scene named after the environment, for example OasisCave becomes
    /// OasisCaveLevelScene, then asks DownloadController for its content. On success the level
    /// canvas is added; on failure the error is shown for 5 seconds and the world map is loaded
    /// instead.
    /// </summary>
    private IEnumerator LoadEnvironmentAsync(EnvironmentType environment)
    {
        if (IsLoadingScene) yield break;
        IsLoadingScene = true;
        InputManager.AllowUndo = false;
        SoundController.StopSong();
        SoundController.PlayBrigdeToLevelScene();

        yield return WaitForShowLoadingPanel();
        yield return LoadEmptyScene();

        // Single mode replaces the Empty scene with the environment scene.
        yield return LoadScene(environment.ToString() + "LevelScene");
        yield return _downloadController.LoadEnvironment(environment);

        if (_downloadController.IsSuccess)
        {
            // Additive keeps the environment scene loaded and adds the UI canvas scene on top.
            yield return LoadScene("LevelSceneCanvas", LoadSceneMode.Additive);
        }
        else
        {
            yield return WaitForAudioSync();
            yield return WaitForHideLoadingPanel();
            _downloadController.ShowError();
            yield return new WaitForSeconds(5f);
            _downloadController.HideError();
            yield return WaitForShowLoadingPanel();
            yield return LoadEmptyScene();
            yield return LoadScene(Managers.GameEditionManager.ActiveEdition == GameEdition.HourOfCode ? "HourOfCodeWorldMap" : "WorldMap");
        }


        yield return WaitForAudioSync();

        yield return WaitForHideLoadingPanel();

        if (OnLoadingLeafsOpen != null) OnLoadingLeafsOpen();

        IsLoadingScene = false;
        InputManager.AllowUndo = true;
    }

    /// <summary>
    /// Generic load for named scenes: panel, Empty scene, target scene, panel hidden, event raised.
    /// </summary>
    private IEnumerator LoadLevelAsync(string sceneName)
    {
        if (IsLoadingScene) yield break;
        IsLoadingScene = true;
        InputManager.AllowUndo = false;
       
        yield return WaitForShowLoadingPanel();
        // Loading Empty first unloads the old scene before the target loads.
        yield return LoadEmptyScene();
        yield return LoadScene(sceneName);

        yield return WaitForAudioSync();

        yield return WaitForHideLoadingPanel();

        if (OnLoadingLeafsOpen != null) OnLoadingLeafsOpen();

        IsLoadingScene = false;
        InputManager.AllowUndo = true;
    }
    #endregion

    /// <summary>
    /// Loads synchronously with no loading panel, no IsLoadingScene guard and no undo changes.
    /// </summary>
    internal static void LoadResults()
    {
        SceneManager.LoadScene("Results");
    }

    #region private helpers
    /// <summary>
    /// Starts the closing animation and returns a wait the caller yields on, so the panel is shut
    /// before scenes change.
    /// </summary>
    private WaitForSeconds WaitForShowLoadingPanel()
    {
        ShowLoadingPanel();
        return new WaitForSeconds(LOADING_PANEL_ANIM_TIME);
    }

    private WaitForSeconds WaitForHideLoadingPanel()
    {
        HideLoadingPanel();
        return new WaitForSeconds(LOADING_PANEL_ANIM_TIME);
    }

    /// <summary>
    /// allowSceneActivation is true, so yielding this operation resumes once the scene has
    /// activated.
    /// </summary>
    private AsyncOperation LoadEmptyScene()
    {
        _levelLoadOperation = SceneManager.LoadSceneAsync("Empty");
        _levelLoadOperation.allowSceneActivation = true;
        return _levelLoadOperation;
    }

    private AsyncOperation LoadScene(string sceneName, LoadSceneMode loadMode = LoadSceneMode.Single)
    {
        _levelLoadOperation = SceneManager.LoadSceneAsync(sceneName, loadMode);
        _levelLoadOperation.allowSceneActivation = true;
        return _levelLoadOperation;
    }

    /// <summary>
    /// Returns null, which makes a yielding coroutine resume on the next frame.
    /// </summary>
    private YieldInstruction WaitForAudioSync()
    {
        return null;
    }


    /// <summary>
    /// Enabling the Image blocks UI raycasts while the Animator's ShowPanel bool plays the leaf
    /// animation.
    /// </summary>
    public void ShowLoadingPanel()
    {
        _raycastBlocker.enabled = true;
        _leafAnimator.SetBool("ShowPanel", true);
    }

    public void HideLoadingPanel()
    {
        _raycastBlocker.enabled = false;
        _leafAnimator.SetBool("ShowPanel", false);
    }

    /// <summary>
    /// Starts MailEventManager's queue flush on the singleton's coroutine runner. The flag is set
    /// before starting and cleared in the completion delegate, so calls in between return at once.
    /// </summary>
    public static void FlushEvents()
    {
        if (IsFlushingEvents)
        {
            return;
        }
        IsFlushingEvents = true;
        Instance.StartCoroutine(Managers.MailEventManager.FlushEventQueue(delegate 
        {
            IsFlushingEvents = false;
        }));
    }
    #endregion
    #endregion 
}
