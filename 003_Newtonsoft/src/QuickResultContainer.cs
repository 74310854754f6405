using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small result panel shown through its Animator's "Show" bool: Show sets the continue-sign star
/// from ResultContainer.NumberOfStars, Retry resets the level and hides the panel, and Continue
/// loads the full results scene.
/// </summary>
public class QuickResultContainer : MonoBehaviour {

	private Animator _containerAnimator;

	public Animator RepeatSingAnimator;

	public Image FullStarOnContinueSign;
	public Image EmptyStarOnContinueSign;
	
	void Awake () {

		_containerAnimator = GetComponent<Animator>();

	}

	public void Show () {

		// Two stars show the full star and one star shows the empty star; any other count shows
		// neither.
		FullStarOnContinueSign.enabled = ResultContainer.NumberOfStars == 2;
		EmptyStarOnContinueSign.enabled = ResultContainer.NumberOfStars == 1;

        RepeatSingAnimator.enabled = true;
	    _containerAnimator.SetBool("Show", true);

	}

	public void RetryPressed()
    {
		GameController.ResetLevel();
		UIController.DisplayCodeView();
        _containerAnimator.SetBool("Show", false);
	    // The repeat-sign animator is enabled again by the next Show.
	    RepeatSingAnimator.enabled = false;
	}

	public void ContinuePressed()
    {
		SceneController.LoadResults();
	}
}
