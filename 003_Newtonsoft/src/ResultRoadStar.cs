/*
 * One star on the results road. Setting State switches its image or sprite between hidden, empty
 * and full, PlayFillAnimation fires the "Fill" trigger, and AnimateTo tweens position and scale
 * with iTween.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResultRoadStar : MonoBehaviour {

	private const float ANIMATE_MOVE_TIME = 0.8f;

	private Animator _resultRoadStarAnimator;

	private Image _starImage;
	private Image _starShadowImage;

	public Sprite FullStarSprite;
	public Sprite EmptyStarSprite;

	private StarState _starState;
	/// <summary>
	/// Hidden turns both images off, and Empty and Full only swap the sprite without turning them
	/// back on. IsFilling changes nothing visible but is stored.
	/// </summary>
	public StarState State { get { return _starState; }
		set {
			switch(value){
				case StarState.Hidden:
					_starImage.enabled = false;
					_starShadowImage.enabled = false;
					break;
				case StarState.Empty: _starImage.sprite = EmptyStarSprite; break;
				case StarState.Full: _starImage.sprite = FullStarSprite; break;
			}
			_starState = value;
		}
	}

	void Awake ()
	{
		_resultRoadStarAnimator = GetComponentInChildren<Animator>();
		_starImage = _resultRoadStarAnimator.GetComponent<Image>();
		// GetComponentInChildren searches this object first and then its children, so this is the
		// first Image found in that order.
		_starShadowImage = GetComponentInChildren<Image>();

		// ResultStarRoad.Start runs after Awake and can replace this default.
		State = StarState.Empty;
	}

	public void PlayFillAnimation(){
		_resultRoadStarAnimator.enabled = true;
		_resultRoadStarAnimator.SetTrigger("Fill");
		// Sets the field directly and skips the setter, so this call does not swap the sprite; the
		// animator is left to show the fill.
		_starState = StarState.Full;
	}

	public enum StarState {
		Hidden,
		Empty,
		Full,
		IsFilling
	}

	internal void AnimateTo (Transform target)
	{
		// Both tweens last 0.8 s and target the transform's values read at call time.
		iTween.MoveTo(gameObject, target.position, ANIMATE_MOVE_TIME);
		iTween.ScaleTo(gameObject, target.localScale, ANIMATE_MOVE_TIME);
	}
}
