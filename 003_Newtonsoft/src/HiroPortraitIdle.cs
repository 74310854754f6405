/*
 * On entering idle, picks a random idle variant and writes it to the IdleRandom animator integer.
 */
using UnityEngine;

public class HiroPortraitIdle : StateMachineBehaviour 
{
	private const string RAND_IDLE = "IdleRandom";
	private const float SPECIAL_ANIMATION_CHANGE = 0.01f;

	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		bool specialIdle = Random.Range(0f, 1f) <= SPECIAL_ANIMATION_CHANGE;

        int nextAnimation = 0;
        // About a 1% chance gives 3 or 4, since the integer upper bound is exclusive; otherwise it
        // gives 0, 1 or 2.
        if (specialIdle)
        {
            nextAnimation = Random.Range(3, 5);
        }
        else
        {
            nextAnimation = Random.Range(0, 3);
        }

        animator.SetInteger(RAND_IDLE, nextAnimation);
	}
}
