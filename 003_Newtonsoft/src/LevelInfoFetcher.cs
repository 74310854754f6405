/*
 * Loads the level setup JSON into GameEditionManager, trying each source in turn. Start first
 * tries the asset bundle asynchronously and reports its progress. Then it tries the JSON cached in
 * PlayerPrefs, then the text asset in Resources. Finally it reports progress 1 and calls
 * OnComplete after half a second. SuccessfulyLoaded is static and shared by the coroutine and the
 * static loaders, and it stops the chain at the first source that parses. LoadFromResourcesOrPrefs
 * runs the two local fallbacks synchronously, without the bundle or any events.
 */
using System;
using System.Collections;
using AssetBundles;
using static Managers;
using UnityEngine;

public class LevelInfoFetcher : MonoBehaviour
{
    public const string LEVEL_INFO_ASSETBUNDLE_NAME = "levelinfos";
    public const string COMPILED_LEVEL_INFO_FILE = "CompiledLevelInfo";
    private const string LEVEL_MANAGER_SETUP_CACHE_KEY = "LevelManagerSetup";

    public Action<float> OnProgressChanged;
    public Action OnComplete;

    /// <summary>
    /// Static, so the flag is shared by every instance and by LoadFromResourcesOrPrefs.
    /// </summary>
    private static bool SuccessfulyLoaded;

    /// <summary>
    /// Setter-only: assigning a value just raises OnProgressChanged if anyone is subscribed.
    /// </summary>
    private float LoadingProgress
    {
        set
        {
            var handler = OnProgressChanged;

            if (handler != null)
                handler(value);
        }
    }

    private IEnumerator Start()
    {
        // Reset on each run so a result from an earlier run cannot skip loading.
        SuccessfulyLoaded = false;

        // Waits for the bundle attempt to finish before the synchronous fallbacks are tried.
        yield return StartCoroutine(LoadFromAssetbundle());

        if (!SuccessfulyLoaded)
            SuccessfulyLoaded = LoadFromPlayerPrefs();

        if (!SuccessfulyLoaded)
            SuccessfulyLoaded = LoadFromResources();

        LoadingProgress = 1;

        // A short pause after reporting full progress, before OnComplete fires.
        yield return new WaitForSeconds(.5f);

        var handler = OnComplete;

        if (handler != null)
            handler();
    }

    private static bool LoadFromResources()
    {
        var textAsset = Resources.Load<TextAsset>(COMPILED_LEVEL_INFO_FILE);

        var levelSetupInfo = JsonUtility.FromJson<GameEditionManagerSetupInfo>(textAsset.text);

        if (levelSetupInfo != null)
        {
            GameEditionManager.SetupManager(levelSetupInfo);
            return true;
        }

        return false;
    }

    private IEnumerator LoadFromAssetbundle()
    {
        var operation = AssetBundleManager.LoadAssetAsync<TextAsset>(LEVEL_INFO_ASSETBUNDLE_NAME, COMPILED_LEVEL_INFO_FILE);

        // Reports the bundle operation's progress once per frame until it stops waiting.
        while (operation.keepWaiting)
        {
            LoadingProgress = operation.Progress;
            yield return null;
        }

        // A failed operation, a missing asset or unparsable JSON leaves SuccessfulyLoaded false,
        // so Start falls back.
        if (!operation.Success)
            yield break;

        var textAsset = operation.GetAsset();

        if (textAsset == null)
            yield break;

        var levelSetupInfo = JsonUtility.FromJson<GameEditionManagerSetupInfo>(textAsset.text);

        if (levelSetupInfo != null)
        {
            GameEditionManager.SetupManager(levelSetupInfo);
            SuccessfulyLoaded = true;
        }
    }

    // Static Methods
    //------------------
    private static bool LoadFromPlayerPrefs()
    {
        // Exceptions while reading or parsing the cached JSON are logged and turned into false, so
        // Resources is tried next.
        try
        {
            if (PlayerPrefs.HasKey(LEVEL_MANAGER_SETUP_CACHE_KEY))
            {
                var jsonData = PlayerPrefs.GetString(LEVEL_MANAGER_SETUP_CACHE_KEY);
                var levelSetupInfo = JsonUtility.FromJson<GameEditionManagerSetupInfo>(jsonData);
                if (levelSetupInfo != null)
                {
                    GameEditionManager.SetupManager(levelSetupInfo);
                    return true;
                }
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }

        return false;
    }

    /// <summary>
    /// Synchronous path for callers that cannot wait on the asset bundle. It raises no progress or
    /// completion events.
    /// </summary>
    public static void LoadFromResourcesOrPrefs()
    {
        SuccessfulyLoaded = LoadFromPlayerPrefs();

        if (!SuccessfulyLoaded)
            SuccessfulyLoaded = LoadFromResources();

        if (!SuccessfulyLoaded)
            Debug.LogError("Could not load levelInfos");
    }
}
