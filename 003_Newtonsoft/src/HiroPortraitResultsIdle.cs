/*
 * On entering the state, fires the blink trigger with about a 10% chance, so blinks happen only
 * occasionally.
 */
using UnityEngine;

public class HiroPortraitResultsIdle : StateMachineBehaviour 
{
	private const string BLINK_TRIGGER_NAME = "DoBlink[Random]";
	private const float BlinkChance = 0.1f;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		if (UnityEngine.Random.Range(0f, 1f) <= BlinkChance)
		{
			animator.SetTrigger(BLINK_TRIGGER_NAME);
		}
	}
}
