/*
 * Defines the environment types and a per-scene component that runs environment audio, death-trap
 * particles and touch splashes. Awake registers the first instance in a static field, builds two
 * small particle pools and starts ambient sounds and music. OnDestroy clears that static state
 * again. Static methods let other code play trap particles and sounds, spawn splashes and forward
 * screen taps to objects under the pointer without holding a reference. The sound methods read
 * emitters from the registered instance, so they need one in the scene.
 */
using UnityEngine;
using Radiant.Boxes;


public enum EnvironmentType
{
	OasisCave,
	OasisWaterfall,
	ForestLight,
	ForestDark,
	VolcanoBeginning,
	VolcanoEnd,
	HourOfCode
};

public class EnvironmentController : MonoBehaviour {

	/// <summary>
	/// Touch pressure is clamped to 0..3 and mapped linearly onto a particle size factor of 1..3.
	/// </summary>
	private const float TOUCH_PRESSURE_MIN = 0f;
	private const float TOUCH_PRESSURE_MAX = 3f;
	private const float TOUCH_PRESSURE_DEFAULT = 0f;
	private const float PARTICLE_SCALE_EFFECT_MIN = 1f;
	private const float PARTICLE_SCALE_EFFECT_MAX = 3f;
	/// <summary>
	/// Each pool holds this many particles, so a third request of one kind reuses the oldest.
	/// </summary>
	private const int PARTICLES_ARRAY_SIZE = 2;
	
	public EnvironmentType Type;

	
	[Header ("Audio Emitters")]
	public AudioEmitter 
		HeroFall,
		HeroCollide,
		EnemyFall,
		EnemyCollide,
		MovableBoxFall,
		MovableBoxCollide,
		HeroFallException,
		MovableBoxFallException,
		EnemyFallException;

	[Header ("Ambient Sounds")]
	public AudioEmitter[] Ambiences;

	public DeathTrapParticle FallThroughParticles;
	public DeathTrapParticle CollisionParticles;

	/// <summary>
	/// Cleared by Awake and OnDestroy of the registered instance, and compared by reference in
	/// IsDyingObject.
	/// </summary>
	public static IMovableObject DyingObject = null;
	
	private static EnvironmentController s_instance;
	public static EnvironmentType CurrentEnvironment
	{
		// Falls back to OasisCave when no environment is registered.
		get { return s_instance != null ? s_instance.Type : EnvironmentType.OasisCave; }
	}

	#region particle pool
	/// <summary>
	/// Particles are created inactive under the given parent once, then handed out in turn.
	/// </summary>
	private class ParticlesPool
	{
		private int _index = 0;
		private DeathTrapParticle[] _particles = new DeathTrapParticle[PARTICLES_ARRAY_SIZE];

		public ParticlesPool(DeathTrapParticle particlesPrefab, Transform parent)
		{
			for(int i = 0; i < PARTICLES_ARRAY_SIZE; ++i)
			{
				_particles[i] = Instantiate(particlesPrefab);
				_particles[i].gameObject.SetActive(false);
				_particles[i].transform.SetParent(parent);
			}

			_index = 0;
		}

		public DeathTrapParticle current
		{
			get
			{
				// Wraps lazily: with two particles the calls return 0, 1, 0, 1, even while an
				// earlier one is still playing.
				if(_index >= _particles.Length) _index = 0;
				return _particles[_index++];
			}
		}
	}
	private static ParticlesPool _fallThroughParticles, _collisionParticles;
	#endregion

	#region Unity Callbacks

	private void Awake()
	{
		// Fixes the physics step at 0.02 s, which is 50 fixed updates per second, on every Awake,
		// including a duplicate's.
		Time.fixedDeltaTime = 0.02f;
		
		if(s_instance == null)
		{
			s_instance = this;
			// Pools from a previous instance are dropped before new ones are built.
			_fallThroughParticles = _collisionParticles = null;
			DyingObject = null;

			if (FallThroughParticles != null)
				_fallThroughParticles = new ParticlesPool (FallThroughParticles, transform);
			if (CollisionParticles != null)
				_collisionParticles = new ParticlesPool (CollisionParticles, transform);

			StartAudioForEnvironment (Type);
		}
		else if(s_instance != this)
		{
			Debug.LogError("Two environments in the same scene? Bug!");
			// A second environment removes itself and starts no audio.
			Destroy(gameObject);
			return;
		}
	}

	private void OnDestroy()
	{
		// Only the registered instance clears the statics, so destroying a rejected duplicate
		// leaves them intact.
		if(s_instance == this) 
		{
			s_instance = null;
			_fallThroughParticles = _collisionParticles = null;
			DyingObject = null;
		}
	}
	#endregion Unity Callbacks

	private void StartAudioForEnvironment (EnvironmentType environment)
	{
		foreach (var audioEmitter in Ambiences)
		{
			audioEmitter.Play ();
		}
		
		// Music is chosen per region; unknown values log an error and fall back to the oasis song.
		switch(environment)
		{
			case EnvironmentType.OasisCave:
			case EnvironmentType.OasisWaterfall:
			case EnvironmentType.HourOfCode: 
				SoundController.PlaySong(SoundController.SongType.Oasis);
				break;
			
			case EnvironmentType.ForestLight:
			case EnvironmentType.ForestDark:
				SoundController.PlaySong(SoundController.SongType.Forest);
				break;
			
			case EnvironmentType.VolcanoBeginning:
			case EnvironmentType.VolcanoEnd:
				SoundController.PlaySong(SoundController.SongType.Volcano);
				break;
			
			default:
				Debug.LogError("Incorrect song playing!! missing the EnvironmentType");
				SoundController.PlaySong(SoundController.SongType.Oasis);
				break;
		}
	}

	public static void PlayFallThroughTrapParticles(Vector3 position)
	{
		if(_fallThroughParticles != null)
		{
			var particle = _fallThroughParticles.current;
			// Activated before playing, since pool items start inactive.
			particle.gameObject.SetActive(true);

			particle.PlayParticles(position);
		}
	}

	public static void PlayCollisionTrapParticles(Vector3 position)
	{
		if(_collisionParticles != null)
		{
			var particle = _collisionParticles.current;
			particle.gameObject.SetActive(true);

			particle.PlayParticles(position);
		}
	}

	public static void PlayFallThroughTrapSound(BoardObjectType type, bool exception = false)
	{
		AudioEmitter sound = null;

		switch(type)
		{
		case BoardObjectType.PlayerCharacter:
			// The exception flag selects the alternative fall sounds; unlisted object types leave
			// sound null, so nothing plays.
			sound = exception ? s_instance.HeroFallException : s_instance.HeroFall;
			break;

		case BoardObjectType.StaticEnemy:
		case BoardObjectType.LineOfSightEnemy:
			sound = exception ? s_instance.EnemyFallException : s_instance.EnemyFall;
			break;

		case BoardObjectType.MovableBox:
			sound = exception ? s_instance.MovableBoxFallException : s_instance.MovableBoxFall;
			break;
		}

		if(sound != null)
		{
			sound.Play ();
		}
	}

	public static void PlayCollisionTrapSound(BoardObjectType type)
	{
		AudioEmitter sound = null;
		
		switch(type)
		{
		case BoardObjectType.PlayerCharacter:
			sound = s_instance.HeroCollide;
			break;
			
		case BoardObjectType.StaticEnemy:
			sound = s_instance.EnemyCollide;
			break;
			
		case BoardObjectType.LineOfSightEnemy:
			sound = s_instance.EnemyCollide;
			break;
			
		case BoardObjectType.MovableBox:
			sound = s_instance.MovableBoxCollide;
			break;
		}

		if(sound != null)
		{
			sound.Play ();
		}
	}

	public static bool IsDyingObject(IMovableObject movableObject)
	{
		// A null argument never counts as dying, even when DyingObject is also null.
		return movableObject != null && DyingObject == movableObject;
	}

	#region Particles	
	/// <summary>
	/// Returns a new instance from PrefabRegistry. ForestDark has no case, so it logs and returns
	/// null, and SpawnFluidParticles then does nothing.
	/// </summary>
	private static GameObject GetInteractionSplashPrefab()
	{
		switch(CurrentEnvironment)
		{
		case EnvironmentType.OasisCave:
		case EnvironmentType.OasisWaterfall:
		case EnvironmentType.ForestLight:
		case EnvironmentType.HourOfCode:
			return PrefabRegistry.Instantiate(InteractableWorldObjectType.InteractableWaterParticle);
			
		case EnvironmentType.VolcanoBeginning:
		case EnvironmentType.VolcanoEnd:
			return PrefabRegistry.Instantiate(InteractableWorldObjectType.InteractableLavaParticle);
		}
		
		Debug.LogError("GetInteractionSplashPrefab did not find the correct parrticles!");
		return null;
	}
	
	public static void SpawnFluidParticles(RaycastHit hit, float touchPressure)
	{
		GameObject splashPrefab = GetInteractionSplashPrefab();
		
		if(splashPrefab != null)
		{
			if(!Input.touchPressureSupported) touchPressure = TOUCH_PRESSURE_DEFAULT;
			// Vibrates for raw pressure above 2, checked before clamping.
			if(touchPressure > 2f) Handheld.Vibrate();
			
			touchPressure = Mathf.Clamp(touchPressure, TOUCH_PRESSURE_MIN, TOUCH_PRESSURE_MAX);
			// Example: pressure 1.5 gives (3 - 1) * 1.5 / 3 + 1 = 2, doubling every start size;
			// unsupported pressure gives 1.
			touchPressure = ((PARTICLE_SCALE_EFFECT_MAX - PARTICLE_SCALE_EFFECT_MIN) * touchPressure)/TOUCH_PRESSURE_MAX + PARTICLE_SCALE_EFFECT_MIN;
			
			// GetComponentsInChildren includes the root, which is scaled first, so it is skipped there.
			splashPrefab.GetComponent<ParticleSystem> ().startSize *= touchPressure;
			var particles = splashPrefab.GetComponentsInChildren<ParticleSystem>();
			foreach (var particle in particles)
			{
				if (particle.gameObject != splashPrefab) particle.startSize *= touchPressure;
			}
			
			{
				var pos = hit.point;
				// The splash keeps the hit's x and z but sits at a fixed height.
				pos.y = -0.1f;
				splashPrefab.transform.position = pos;
			}
		}
	}
	#endregion Particles
	
	public static void ClickInteraction (Vector2 position, float touchPressure)
	{
		var ray = Camera.main.ScreenPointToRay(position);
		RaycastHit hit;
		if(Physics.Raycast(ray, out hit))
		{
			// Only the first MonoBehaviour on the hit object is tested, and the interaction runs
			// only if it implements IInteractableWorldObject.
			var interactableComponent = hit.collider.gameObject.GetComponent<MonoBehaviour>() as IInteractableWorldObject;
			if(interactableComponent != null)
			{
				interactableComponent.Interact(hit, touchPressure);
			}
		}
	}
}
