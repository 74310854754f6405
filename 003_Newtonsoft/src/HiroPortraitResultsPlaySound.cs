/*
 * Plays the assigned AudioEmitter each time the animator enters this state.
 */
using UnityEngine;

public class HiroPortraitResultsPlaySound : StateMachineBehaviour 
{
	public AudioEmitter AudioEmitter;
	
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		AudioEmitter.Play();
	}
}
