/*
 * On entry, sets SimulationSmileRandom to 0 or 1, because the integer upper bound is exclusive.
 */
using UnityEngine;

public class HiroPortraitSimulationSmile : StateMachineBehaviour 
{
	private const string RAND_IDLE = "SimulationSmileRandom";

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		animator.SetInteger(RAND_IDLE, UnityEngine.Random.Range(0, 2));
	}
}
