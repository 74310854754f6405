/*
 * Lays out the results road so that filled stars lead up to the center slot at index 4. Stars that
 * go past the earlier total are hidden. Roatate moves each star into its predecessor's place and
 * sends the first one off screen.
 */
using UnityEngine;

public class ResultStarRoad : MonoBehaviour {

	private const int _indexOfCenter = 4;
	private ResultRoadStar[] _stars;

	private int rotateOffSet = 0;

	public Transform LeftOffScreen;

	// Use this for initialization
	void Start () {
		_stars = GetComponentsInChildren<ResultRoadStar>();

		// Stars received before this level. For example, a total of 5 with 3 from this level gives
		// 2, so startPoint is 2: stars 0 and 1 are hidden, and stars 2 and 3 are full.
		var numberOfShownStarsOnCurrentContainer = (Managers.LevelManager.TotalNumberOfStarsReceived - ResultContainer.NumberOfStars);

		// Clamped at 0, so 7 or more earlier stars fill all four slots before the center.
		var startPoint = Mathf.Max( 0, _indexOfCenter - numberOfShownStarsOnCurrentContainer );

		for (int i = 0; i < startPoint; i++) {
			_stars[ i ].State = ResultRoadStar.StarState.Hidden;
		}

		for (int i = startPoint; i < _indexOfCenter; i++) {
			_stars[ i ].State = ResultRoadStar.StarState.Full;
		}
	}

	public ResultRoadStar CurrentStar {
		// Moves one slot to the right after each Roatate.
		get { return _stars[_indexOfCenter+rotateOffSet]; }
	}

	public void Roatate() {
		var animateTo = LeftOffScreen;
		// Each star heads for where the previous star stands now. The tweens have not moved
		// anything yet, so these are still the old positions; the first star goes to
		// LeftOffScreen.
		for (int i = rotateOffSet; i < _stars.Length; i++) {
			
			var star = _stars[i];
			star.AnimateTo(animateTo);
			
			animateTo = star.transform;
		}
		// Stars already moved off are skipped on the next rotation.
		rotateOffSet++;
	}
}
