/*
 * When the animator enters this state with a snap requested and a hero assigned, the hero moves to
 * its tile's local origin at its current height and the request clears.
 */
using UnityEngine;

public class BoardHiroIdleBehaviour : StateMachineBehaviour
{
    public bool ShouldSnapHiroToTile { get; set; }

    public UnityHero Hiro;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if (ShouldSnapHiroToTile)
        {
            if (Hiro != null)
            {
                Hiro.transform.localPosition = new Vector3(0, Hiro.transform.localPosition.y, 0);
                ShouldSnapHiroToTile = false;
            }
        }
    }
}
