/*
 * Sends stars flying into a star gate, then schedules the gate's wobble, opening and a completion
 * callback by summing animation times. Start collects the child FlyingStar objects that FlyTo
 * picks by index.
 */
using UnityEngine;
using System;

public class FlyingStarsController : MonoBehaviour 
{
	private const float FLYING_STARS_DELAY = 0.2f;
	
	private FlyingStar[] _flyingStars;
	
	public AudioEmitter StargateOpenSound;
	public AudioEmitter StarHitGateSound;
	
	// Use this for initialization
	private void Start () {
		_flyingStars  = GetComponentsInChildren<FlyingStar>();
	}
	
	public void FlyTo(StarGateWayPoint gate, int newStars, ILevelButton button, Action<int> onComplete = null)
	{
		bool shutter = false;
		
		// Example: required 5, current 3 and new 4 gives extraStars 2, so two stars fly and the
		// gate opens. A gate already full leaves zero stars to fly.
		int extraStars = gate.CurrentStars + newStars - gate.RequiredStars;
		if(extraStars >= 0)
		{
			newStars -= extraStars;
			shutter = true;
		}
		
		float delay = 0;
		for(int i = 0; i < newStars; ++i)
		{
			// The immediately called factory binds i per star, so each hit plays its own index.
			_flyingStars[i].FlyTo(gate, button, delay, new Func<int, Action>(starIndex => () => { 
				StarHitGateSound.Play(starIndex);
				gate.AddStar(); 
			})(i));
			
			delay += FLYING_STARS_DELAY;   
		}
		
		// Leaves delay at the last star's start offset.
		delay -= FLYING_STARS_DELAY;
		
		float timeToNextAnimation = FlyingStar.STAR_ANIMATION_TIME;
		if (shutter == false || newStars > 1)
		{
			StartCoroutine(Utils.Wait(FlyingStar.STAR_ANIMATION_TIME, () => { gate.Wooble(); }));
			timeToNextAnimation += Mathf.Max(delay, gate.WoobleAnimation.length);
		}
		
		if(shutter)
		{
			StartCoroutine(Utils.Wait(timeToNextAnimation, () => { StargateOpenSound.Play (); gate.Shutter(); }));
			timeToNextAnimation += gate.ShutterAnimation.length;
		}
		
		if(onComplete != null)
		{
			// Reports the trimmed star count.
			StartCoroutine(Utils.Wait(timeToNextAnimation, () => onComplete(newStars)));
		}
	} 
}
