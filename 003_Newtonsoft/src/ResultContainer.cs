/*
 * Drives the results screen. It reads the static star count and environment that other code sets
 * before this screen is used. Start sets the results volume and turns on the ground image for the
 * environment. FillStars runs a coroutine that first turns the portrait toward the star count and
 * then fills the stars one by one. The buttons restore the default volume and either go back to
 * the world map or reload the environment.
 */
using UnityEngine;
using System.Collections;

using UnityEngine.SceneManagement;

using UnityEngine.UI;

public class ResultContainer : MonoBehaviour
{

	private Animator _resultsAnimator;

	private ResultStarRoad _starRoad;

	private ResultsHiroPortraitController _hiroPortrait;

	/// <summary>
	/// Read here, by ResultStarRoad and by QuickResultContainer; the internal setter limits writes
	/// to this assembly.
	/// </summary>
	public static int NumberOfStars { get; internal set; }

	public static EnvironmentType CurrentEnvironmentType { get; internal set; }

	public AnimationClip WinStarAnimation;

	public Animator[] Stars;

	[Header("Grounds")]
	public Image OasisGround;
	public Image ForestGround;
	public Image VolcanoGround;
	public Image HourOfCodeGround;

	void Awake ()
	{
		_resultsAnimator = GetComponent<Animator>();
		_starRoad = GetComponentInChildren<ResultStarRoad>();
		_hiroPortrait = FindObjectOfType<ResultsHiroPortraitController>();
	}

	void Start ()
	{
		SoundController.SetResultsVolume();

		// Each environment pair shares one ground. Any other value logs an error and leaves every
		// ground image off.
		switch (CurrentEnvironmentType){

			case EnvironmentType.OasisCave:
			case EnvironmentType.OasisWaterfall:
				OasisGround.enabled = true;
				break;
			
			case EnvironmentType.ForestLight:
			case EnvironmentType.ForestDark:
				ForestGround.enabled = true;
				break;

			case EnvironmentType.VolcanoBeginning:
			case EnvironmentType.VolcanoEnd:
				VolcanoGround.enabled = true;
				break;

			case EnvironmentType.HourOfCode:
				HourOfCodeGround.enabled = true;
				break;
			default:
				Debug.LogError("Could not find the correct envrionment ground for the restult screen.");
				break;
		}
	}

	public void FillStars()
	{
		StartCoroutine(FillAllStars());
	}

	System.Collections.IEnumerator FillAllStars()
	{
		// One wait object, reused, sets every pause to the win-star clip's length. With 3 stars
		// and a 0.5 s clip, the stars fill at 0.5, 1.0 and 1.5 s and the coroutine ends at 2.0 s.
		var waitBetweenStars = new WaitForSeconds( WinStarAnimation.length );
		
		_hiroPortrait.LookAtStar(NumberOfStars);
		yield return waitBetweenStars;

		// Stars must hold at least NumberOfStars animators, because the index runs from 0 to
		// NumberOfStars - 1.
		for ( int starIndex = 0 ; starIndex < NumberOfStars ; starIndex++ )
		{
			FillStar(starIndex);
			yield return waitBetweenStars;
		}
	}

	private void FillStar( int index )
	{
		Stars[index].SetBool("ShowStar", true);
		// The star's index is passed on, so the sound can differ for each star.
		SoundController.PlayResutlScreenStarSound(index);
	}

	public void NextPressed(){
		SoundController.SetDefaultVolume();
		// In the BoxIsland edition, before level 6 is unlocked, the selection jumps to the newest
		// unlocked level before going back to the map.
		if(Managers.UserProfileManager.UnlockedLevel < SceneController.WORLDMAP_ENABLE_ON_LEVEL && Managers.GameEditionManager.ActiveEdition == GameEdition.BoxIsland)
        {
			Managers.UserProfileManager.SelectedLevel = Managers.UserProfileManager.UnlockedLevel;
		}

		GameController.BackToWorldMap();
	}

	public void RetryLevelPressed(){
		SoundController.SetDefaultVolume();
		// Reloads the environment the results belong to.
		SceneController.LoadEnvironment (CurrentEnvironmentType);
	}
}
