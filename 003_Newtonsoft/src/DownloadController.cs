/*
 * Fetches game content and reports the outcome through Result. LoadEnvironment picks an asset
 * bundle variant, "sd" or "hd", from stored settings and the last frame-rate reading.
 * FetchEnvironment then instantiates the environment from built-in resources or an asset bundle,
 * and LoadEnvironment retries once with the other variant if that fails. LoadStory downloads a
 * video once and keeps it under the persistent data path. Both coroutines set Result and may leave
 * the lazily created download screen open, which ShowError and HideError then use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.IO;
using AssetBundles;

[RequireComponent(typeof(SceneController))]
public class DownloadController : MonoBehaviour
{
	/// <summary>
	/// FailedToWriteToDisk covers both too little free space and an exception while writing;
	/// FailedToDownload covers network errors and any failure to load or instantiate an
	/// environment.
	/// </summary>
	public enum Results
	{
		Success,
		FailedToWriteToDisk,
		FailedToDownload
	}
	
	private const int MAX_VIDEO_SIZE = 30; // 30mb
	/// <summary>
	/// Frame rates below this force "sd" in SetupVariantsFor, and rates above FPS_THRESHHOLD_FOR_HD
	/// choose "hd" unless resolution was downscaled. Readings from 22 to 29 keep the stored choice.
	/// </summary>
	private const int FPS_THRESHHOLD_FOR_SD = 22;
	private const int FPS_THRESHHOLD_FOR_HD = 29;
	
	private DownloadScreenUI _downloadScreen;
	public EnvironmentFPS EnvironmentFpsPrefab;
	/// <summary>
	/// Zero means no reading yet, which makes SetupVariantsFor apply the stored variant without
	/// adapting it.
	/// </summary>
	public float _lastFpsMesurement = 0;
	
	public Results Result
	{
		get; 
		private set;
	}
	
	public Exception LoadStoryExcetion
	{
		get;
		private set;
	}
	
	public bool IsSuccess
	{
		get { return Result == Results.Success; }
	}
	
	/// <summary>
	/// Static, so a LoadEnvironment started while another is running returns at once, whichever
	/// instance started the first.
	/// </summary>
	private static bool _environmentLoadingInProgress = false;
	/// <summary>
	/// Starts as the enum's first value, OasisCave, and is set only after a successful
	/// instantiation in FetchEnvironment.
	/// </summary>
	private static EnvironmentType _loadedEnvironment;
	public DownloadScreenUI DownLoadScreenPrefab;

	
	#region LoadEnvironment
	public IEnumerator LoadEnvironment(EnvironmentType environment)
	{
		if(PrefabRegistry.BoardAssets == null)
		{
			yield return SetupBoardAssetsLoading();
		}
		
		if(_environmentLoadingInProgress)
		{
			yield break;
		}
		
		_environmentLoadingInProgress = true;
		
		// The method returns null, so this yield only defers the rest by one frame.
		yield return InitializeAssetBundleManagerForEditor();
		
		// Sets the active variant as a side effect and returns the other variant for the retry
		// below.
		String secondaryVariant = SetupVariantsFor(environment);
		
		yield return FetchEnvironment(environment);

		// Only one retry is made; when the secondary variant is "sd", FetchEnvironment first tries
		// the built-in resource copy.
		if(Result != Results.Success)
		{
			// Fall back on other variant
			AssetBundleManager.ActiveVariants[0] = secondaryVariant;
			yield return FetchEnvironment(environment);
			
		}
		
		// Return to the menu if nothing went right
		if(Result != Results.Success)
		{
			// The screen may already exist from FetchEnvironment; hiding its progress bar leaves
			// it open for ShowError.
			ShowDownloadScreen();
			_downloadScreen.HideProgressBar();
		}
		
		_environmentLoadingInProgress = false;
	}
	#endregion
	#region LoadStory
	public IEnumerator LoadStory(string storyName)
	{

		string videoUrl = "http://assets.example/bundles/videos/storyparts/" + storyName + ".mp4";
		string localPath = Application.persistentDataPath + "/" + storyName + ".mp4";

		ShowDownloadScreen();
	
		// Already on disk
		if(File.Exists(localPath))
		{
			// Any existing file with this name counts as a finished download.
			Result = Results.Success;
			_downloadScreen.HideScreen();
			yield break;
		}
		
		// Not enough space
		if(DiskInfo.AvilableSpace < MAX_VIDEO_SIZE)
		{
			// Returns with the screen shown and no progress bar, so the caller can put the disk
			// error text on it.
			Result = Results.FailedToWriteToDisk;
			yield break;
		}

		_downloadScreen.ShowProgressBar();
		WWW download = new WWW(videoUrl);
		
		// Track progress
		while (!download.isDone)
		{
			_downloadScreen.DownloadProgress = download.progress;
			yield return null;
		}
		
		_downloadScreen.HideProgressBar();
		
		if(!string.IsNullOrEmpty(download.error))
		{
			// With an error set, nothing is written.
			Result = Results.FailedToDownload;
		}
		else
		{
			Result = WriteToDisk(localPath, download.bytes);
		}
		
		download.Dispose();
		// On failure the screen stays open for ShowError.
		if(Result == Results.Success)
		{
			_downloadScreen.HideScreen();	
		}
	}
		
	private void ShowDownloadScreen()
	{	
		if(_downloadScreen == null)
		{
			_downloadScreen = Instantiate(DownLoadScreenPrefab);
			_downloadScreen.transform.SetParent(transform, false);
			_downloadScreen.transform.SetAsFirstSibling();
		}
	}
	
	/// <summary>
	/// The exception is kept in LoadStoryExcetion and the partial file is deleted, so a later
	/// LoadStory does not take it for a cached video.
	/// </summary>
	private Results WriteToDisk(string localPath, byte[] videoData)
	{
		Results returnValue;
		try
		{
			File.WriteAllBytes(localPath, videoData);
			returnValue =  Results.Success;
		}
		catch(Exception e)
		{
			LoadStoryExcetion = e;
			File.Delete(localPath);
			returnValue = Results.FailedToWriteToDisk;
		}
		
		return returnValue;
	}
	#endregion
	
	#region Fetch Environment
	private static IEnumerator SetupBoardAssetsLoading()
	{
		PrefabRegistry.BoardAssets = new BoardAssetsResourceLoader();
		yield break;
	}

	/// <summary>
	/// Reads the variant from AssetBundleManager.ActiveVariants[0], so SetupVariantsFor or the
	/// fallback in LoadEnvironment must set it first.
	/// </summary>
	public IEnumerator FetchEnvironment(EnvironmentType environment)
	{
		// Try to load assetbundle
		GameObject environmentObject = null;

		// For "sd", ForestLight is first looked up as "Environments/ForestLightEnvironment"; other
		// variants, or a missing resource, take the asset bundle path.
		if(AssetBundleManager.ActiveVariants[0] == "sd")
		{
			try
			{
				string path = String.Format("Environments/{0}Environment", environment);
				environmentObject = Resources.Load<GameObject>(path);
			}
			catch(UnityException e)
			{
				Debug.LogException(e);
			}
		}
		
		if(environmentObject == null)
		{
			while(!Caching.ready)
				yield return null;
		
		
			if(!AssetBundleManager.IsInitialized)
			{
				yield return AssetBundleManager.Initialize();
			
				// Checked again after Initialize, so an initialization failure becomes
				// FailedToDownload.
				if(!AssetBundleManager.IsInitialized)
				{
					Result = Results.FailedToDownload;
					yield break;
				}
			}
			
			var environmentLoadOpperation = AssetBundleManager.LoadAssetAsync<GameObject> (AssetBundleNameFor(environment), environment + "Environment");
			
			// The screen appears only for bundles that still need downloading.
			if(!AssetBundleManager.IsAssetBundleDownloaded(environmentLoadOpperation.AssetBundleName))
			{
				ShowDownloadScreen();
				_downloadScreen.ShowProgressBar();
			}
			
			while(!environmentLoadOpperation.IsDone ())
			{
				// No screen exists when the bundle was already downloaded and none was shown before.
				if(_downloadScreen)
					_downloadScreen.DownloadProgress = environmentLoadOpperation.Progress;
				yield return null;
			}
			
			environmentObject = environmentLoadOpperation.GetAsset();
		}

		if(environmentObject != null)
		{
			try
			{
			Instantiate(environmentObject);
			Instantiate(EnvironmentFpsPrefab);

			// Recorded only after both instantiations succeed, so a failed load keeps the previous
			// environment for SetupVariantsFor.
			_loadedEnvironment = environment;
			Result = Results.Success;
			} catch (Exception e) {
				Debug.LogError (e);
				Result = Results.FailedToDownload;
			}
		} else {
			Result = Results.FailedToDownload;
		}

		if (_downloadScreen)
		{
			if(Result == Results.Success)
			{
				_downloadScreen.HideScreen();
			}
			else
			{
				_downloadScreen.HideProgressBar();
			}
		}
	}
		#endregion
	
	public void ShowError ()
	{
		// Needs _downloadScreen, which exists after LoadStory or LoadEnvironment has failed, since
		// both show the screen.
		switch(Result)
		{
			case Results.FailedToWriteToDisk:
				_downloadScreen.ShowWirteToDiskErrorText();	
				break;
			case Results.FailedToDownload:
				_downloadScreen.ShowDownloadErrorText();
				break;
			default:
			break;
		}
	}

	public void HideError ()
	{
		_downloadScreen.HideScreen();
	}
	
	private static string AssetBundleNameFor(EnvironmentType env)
	{
		switch(env)
		{
			case EnvironmentType.OasisCave:
			return "oasis_cave_environment";

			case EnvironmentType.OasisWaterfall:
			return "oasis_waterfall_environment";

			case EnvironmentType.ForestLight:
			return "forest_light_environment";

			case EnvironmentType.ForestDark:
			return "forest_dark_environment";

			case EnvironmentType.VolcanoBeginning:
			return "volcano_beginning_environment";

			case EnvironmentType.VolcanoEnd:
			return "volcano_end_environment";

			case EnvironmentType.HourOfCode:
			return "hour_of_code_environment";

			default:
			Debug.LogError("Could not find the assetbundle name for EnvironmentType: " + env);
			return string.Empty;
		}
	}

	private string SetupVariantsFor(EnvironmentType environment)
	{
		string selectedVariant = Managers.SettingsManager.GetSelectedVariantFor (environment);
		string secondaryVariant = selectedVariant == "sd" ? "hd" : "sd";
		bool useDownscale = Managers.SettingsManager.GetIsDownScaleResoultionFor(environment);

		// A new environment, or no frame-rate reading yet, applies the stored variant and
		// downscale flag unchanged.
		if(_loadedEnvironment != environment || _lastFpsMesurement == 0)
		{
			AssetBundleManager.ActiveVariants[0] = selectedVariant;

			if(useDownscale)
			{
				Managers.ResolutionManager.DownScaleResolution();
			}

			return secondaryVariant;
		}

		// We are running the last environment and fps was measured
		bool hasDownScaled = Managers.SettingsManager.HasDownScaledForAnyEvnironment();
		// Example: at 18 fps with "sd" already selected, hasDownScaled is forced true and
		// resolution is lowered. With "hd" selected, it only switches to "sd".
		if(_lastFpsMesurement < FPS_THRESHHOLD_FOR_SD)
		{
			// Load sd version of the last loaded world
			if(selectedVariant == "sd")
				hasDownScaled = true;

			selectedVariant = "sd";
			secondaryVariant = "hd";
		}

		// Once downscaled, the "hd" upgrade is skipped even above 29 fps, and the downscale is
		// saved for this environment.
		if(hasDownScaled)
		{
			Managers.SettingsManager.SetIsDownScaleResoultionFor(environment, true);
			Managers.ResolutionManager.DownScaleResolution();
		}
		else if(_lastFpsMesurement > FPS_THRESHHOLD_FOR_HD)
		{
			// Example: 35 fps with no downscale anywhere moves to "hd", with "sd" as the fallback.
			selectedVariant = "hd";
			secondaryVariant = "sd";
		}

		string oldVariant = Managers.SettingsManager.GetSelectedVariantFor(environment);
		Managers.SettingsManager.SetSelectedVariantFor (environment, selectedVariant);

		// Unload the assetbundle to be able to load different variant
		if(selectedVariant != oldVariant || _loadedEnvironment != environment)
		{
			// Here the loaded environment equals environment, so a variant change triggers the
			// unload; switching ForestLight away from "hd" unloads "forest_light_environment.hd".
			string assetbundleName = string.Format ("{0}.{1}", AssetBundleNameFor(_loadedEnvironment), oldVariant);
			AssetBundleManager.UnloadAssetBundle(assetbundleName);
		}

		AssetBundleManager.ActiveVariants[0] = selectedVariant;
		return secondaryVariant;
	}

	private static AssetBundleLoadOperation InitializeAssetBundleManagerForEditor()
	{
		return null;
	}

	public void PrefetchEnvironments()
	{
		// Does nothing until the manager has been initialized, for example by FetchEnvironment.
		if(AssetBundleManager.IsInitialized)
		{
			StartCoroutine(PrefetchHDEnvironments());	
		}
	}
	
	private IEnumerator PrefetchHDEnvironments()
	{
		yield return StartCoroutine(PrefetchEnv("hd", new EnvironmentType[]{EnvironmentType.OasisCave,EnvironmentType.OasisWaterfall, EnvironmentType.HourOfCode}));
		yield return StartCoroutine(PrefetchEnv("sd", new EnvironmentType[]{EnvironmentType.ForestLight, EnvironmentType.VolcanoBeginning, EnvironmentType.VolcanoEnd}));
	}
	
	private IEnumerator PrefetchEnv(string variant, IEnumerable<EnvironmentType> environemnts)
	{
		foreach(var env in environemnts)
		{
			string baseBundleName = AssetBundleNameFor(env);
			string bundleName = AssetBundleManager.GetAssetbundleVaraintName(baseBundleName, new string[]{variant});
			// Each bundle is loaded and then unloaded straight away, one at a time; ForestDark is
			// in neither list.
			yield return AssetBundleManager.LoadAssetBundle(bundleName);
			AssetBundleManager.UnloadAssetBundle(bundleName);
		}
	}
}
