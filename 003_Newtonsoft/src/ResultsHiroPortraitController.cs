/*
 * Points the results-screen portrait's animator at a given star and starts its look-at-stars
 * animation.
 */
using UnityEngine;

public class ResultsHiroPortraitController : MonoBehaviour
{
	public Animator PortraitAnimator;

	public void LookAtStar(int star)
	{
		PortraitAnimator.SetTrigger("StartLookingAtStars");
		PortraitAnimator.SetInteger("LookAtStar", star);
	}
}
