/*
 * A lock overlay for preassembled tokens; on any other token, Start removes it. FlyIn stores two
 * callbacks, plays a sound, enables the animator and lights the parent's glow. FlyInAnimationDone
 * swaps the flying parts for the static lock image and runs the done callback. DesaturateToken
 * plays the click, drops the glow, desaturates the parent and runs the other callback.
 * LockedTokenChainManager advances through the second callback and ends on the first.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class TokenLock : MonoBehaviour
{
    public AudioEmitter LockFlySound;
    public AudioEmitter LockClickSound;

    public Image StaticLockImage;
    public GameObject[] TokenLockComponents;
    private Animator _flyInAnimator;

    private AToken _tokenParent;

    private Action _onFlyInDone;
    private Action _onDesaturateToken;

    public void Start()
    {
        _tokenParent = GetComponentInParent<AToken>();
        _flyInAnimator = GetComponent<Animator>();
        if(_tokenParent.InteractionType != TokenInteractionType.Preassembled)
        {
            RemoveLock();
        }
    }

    public void RemoveLock()
    {
        Destroy(StaticLockImage.gameObject);
        Destroy(_flyInAnimator);

        foreach (var lockComponent in TokenLockComponents)
        {
            Destroy(lockComponent.gameObject);
        }
    }

    public void FlyIn(Action OnFlyInDoneCallback, Action OnDesaturateToken)
    {
        LockFlySound.Play();
        _onFlyInDone = OnFlyInDoneCallback;
        _onDesaturateToken = OnDesaturateToken;
        _flyInAnimator.enabled = true;
        _tokenParent.ShowSelectedGlow();
    }
	
	public void FlyInAnimationDone()
	{
		Destroy(_flyInAnimator);
		
		foreach (var lockComponent in TokenLockComponents)
		{
			Destroy(lockComponent.gameObject);
		}
		
		StaticLockImage.enabled = true;
		
		if (_onFlyInDone != null) _onFlyInDone();
	}

	public void DesaturateToken()
	{
        LockClickSound.Play();
		_tokenParent.HideSelectedGlow();
		_tokenParent.DesaturateToken();
        if (_onDesaturateToken != null) _onDesaturateToken();
	}
}
