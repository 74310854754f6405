/*
 * Notifies HiroPortraitController whenever the animator enters the trash state.
 */
using UnityEngine;

public class HiroPortraitTrash : StateMachineBehaviour 
{
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		HiroPortraitController.OnEnterTrashState();
	}
}
