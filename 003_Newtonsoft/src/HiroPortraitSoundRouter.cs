/*
 * Lets a child object play the parent HiroPortraitController's burp and yawn sounds, looking the
 * controller up once at start.
 */
using UnityEngine;

public class HiroPortraitSoundRouter : MonoBehaviour {
	HiroPortraitController hiro;

	void Start()
	{
		hiro = GetComponentInParent<HiroPortraitController> ();
	}

	public void PlayBurpSound()
	{
		hiro.BurpSound.Play();
	}

	public void PlayYawnSound()
	{
		hiro.YawnSound.Play();
	}
}
