using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The boot scene's loading screen, beside the level data fetcher: shows its progress and, when it
/// completes, goes on to the main menu and raises OnComplete.
/// </summary>
public class AssetBundleLoadingScreen : MonoBehaviour
{
    public Text ProgressText;

    public Action OnComplete;

    private void Awake()
    {
        var fetcher = GetComponent<LevelInfoFetcher>();
        fetcher.OnProgressChanged += progress => ProgressText.text = (int)(progress * 100) + "%";
        fetcher.OnComplete += Complete;
    }

    /// <summary>
    /// The main menu's load starts first: it loads the stored profiles, which the handlers may then
    /// change.
    /// </summary>
    private void Complete()
    {
        SceneController.LoadMainMenu();

        var handler = OnComplete;

        if (handler != null)
            handler();
    }
}
