/*
 * Notifies HiroPortraitController each time the animator enters the dragging state.
 */
using UnityEngine;

public class HiroPortraitDragging : StateMachineBehaviour 
{
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		HiroPortraitController.OnEnterDragState();
	}
}
