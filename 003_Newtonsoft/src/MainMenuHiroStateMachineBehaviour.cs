/*
 * Keeps the animator bool IsPlayingClickAnimation true while the attached sub-state machine runs;
 * MainMenuControl.HiroClicked checks this bool before it starts another click animation.
 */
using UnityEngine;

public class MainMenuHiroStateMachineBehaviour: StateMachineBehaviour {

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash){
        animator.SetBool("IsPlayingClickAnimation", true);
    }

    public override void OnStateMachineExit(Animator animator, int stateMachinePathHash){
        animator.SetBool("IsPlayingClickAnimation",false);
    }
}
