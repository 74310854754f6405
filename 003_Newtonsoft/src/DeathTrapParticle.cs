/*
 * Plays a splash particle effect, optionally moved to a given point first, plus an optional sound,
 * then deactivates its own GameObject after the effect's duration.
 */
using UnityEngine;

public class DeathTrapParticle : MonoBehaviour 
{
	public AudioEmitter ParticleSound;
	public ParticleSystem WaterSplushParticles;
	public float Duration { get { return WaterSplushParticles.duration; } }
	public bool AutoPlay = false;

	public void Start()
	{
		if(AutoPlay)
			PlayParticles();
	}

	public void PlayParticles(Vector3 playPosition)
	{
		// The height is fixed at -0.1 whatever point is passed in.
		playPosition.y = -0.1f;
		WaterSplushParticles.transform.position = playPosition;
		PlayParticles();
	}

	public void PlayParticles()
	{
		WaterSplushParticles.Clear();
		WaterSplushParticles.Play();
		StartCoroutine(Utils.Wait(WaterSplushParticles.duration, () => {
			gameObject.SetActive(false);
		}));

		if(ParticleSound != null)
			ParticleSound.Play();
	}	
}
