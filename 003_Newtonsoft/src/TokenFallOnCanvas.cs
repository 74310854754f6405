/*
 * Plays a preassembled token's one-shot fall-in: the animator is enabled, and FallInAnimationDone
 * removes this component and the animator, then runs the stored callback. On other tokens, Start
 * removes both.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(AToken))]
public class TokenFallOnCanvas : MonoBehaviour
{
    private Action _fallOnCanvasDone;
    private Animator _fallInAnimator;

    public AudioEmitter FallSound;

    public void Start()
    {
        _fallInAnimator = GetComponent<Animator>();

        AToken parentToken = GetComponent<AToken>();
        if (parentToken.InteractionType != TokenInteractionType.Preassembled)
        {
            Destroy(this);
            Destroy(_fallInAnimator);
        }
    }

    public void PlayFallInAnimation(Action fallInDone)
    {
		_fallOnCanvasDone = fallInDone;
        _fallInAnimator.enabled = true;
		FallSound.Play();
    }
	
	public void FallInAnimationDone()
	{
        Destroy(this);
		Destroy(_fallInAnimator);
		
        if (_fallOnCanvasDone != null) _fallOnCanvasDone();
	}
}
