/*
 * On entry, sets SimulationIdleRandom to a random 0, 1 or 2, kept in a static field shared by all
 * instances, and clears PickUpStar.
 */
using UnityEngine;

public class HiroPortraitSimulationIdle : StateMachineBehaviour 
{
	private const string RAND_IDLE = "SimulationIdleRandom";

	private static int _nextAnim = 1;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		_nextAnim = Random.Range(0, 3);
		animator.SetInteger(RAND_IDLE, _nextAnim);

		animator.SetBool("PickUpStar", false);
	}
}
