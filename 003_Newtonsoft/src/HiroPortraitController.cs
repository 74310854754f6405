/*
 * Singleton that drives the hero portrait. At start it sizes the portrait camera's viewport width
 * to the nearest of six known screen aspect ratios, turns on the lights for the current
 * environment, and picks the hero's material. Static entry points called from gameplay move a
 * three-value state whose setter fires the animator triggers for leaving the old state and sets
 * one bool per state. Other entry points fire one-shot triggers or play voice sounds, and most of
 * them do nothing when no instance exists.
 */
using System;
using System.Linq;
using UnityEngine;

public class HiroPortraitController : MonoBehaviour
{
	//Aspect Ratios
	const int ASPECT_4_3 = 133;
	/// <summary>
	/// Ratios are stored times 100 and truncated, matching how Start scales Camera.main.aspect;
	/// 16:9 is 1.777…, stored as 177.
	/// </summary>
	const int ASPECT_3_2 = 150;
	const int ASPECT_16_9 = 177;
	const int ASPECT_16_10 = 160;
	const int ASPECT_2_1 = 200;
	const int ASPECT_5_3 = 166;

	/// <summary>
	/// Set by the first Awake; every static member reads through it.
	/// </summary>
	static HiroPortraitController _instance;
	/// <summary>
	/// Looked up lazily by PortraitLights.
	/// </summary>
	GameObject _portraitLights;

	SkinnedMeshRenderer _hiroRenderer;

	public enum PortraitState {Idle, Simulating, Dragging}
	/// <summary>
	/// Static alongside _instance, so the state is read and changed without an instance reference.
	/// </summary>
	static PortraitState _state;

	[Header("Hero Sounds")]
	public AudioEmitter ThinkingSound;
	public AudioEmitter SurpriseSound;
	public AudioEmitter ConfidentSound;
	public AudioEmitter LuckySound;
	public AudioEmitter LetDownSound;
	public AudioEmitter SurpriseBigSound;
	public AudioEmitter WoohSound;
	public AudioEmitter BurpSound;
	public AudioEmitter YawnSound;

	[Header("Materials")]
	public Material OasisMaterial;
	public Material ForestMaterial;
	public Material VolcanoMaterial;

	[Header("Hero Animators")]
	public Animator PortraitAnimator;
	public Animator UIAnimator;

	public GameObject PortraitLights
	{
		get
		{
			// The lights object is a child at "Lights/<environment name>" and is found once, then
			// cached.
			if (_portraitLights == null)
			{
				var lightsContainer = transform.Find("Lights/" + EnvironmentController.CurrentEnvironment);
				if (lightsContainer == null) Debug.LogError("HiroPortraitController did not find lights for this env: " + EnvironmentController.CurrentEnvironment);
				_portraitLights = lightsContainer.gameObject;
			}
			return _portraitLights;
		}
	}

	public static PortraitState State
	{
		get
		{
			return _state;
		}
		private set
		{
			// Leaving a state fires its stop trigger(s); leaving Simulating also clears
			// PickUpStar, which PickUpStar sets.
			if (value != PortraitState.Idle && _state == PortraitState.Idle) _instance.PortraitAnimator.SetTrigger("StopIdling");
			if (value != PortraitState.Simulating && _state == PortraitState.Simulating)
			{
				_instance.PortraitAnimator.SetTrigger("StopSimulationIdling");
				_instance.PortraitAnimator.SetBool("PickUpStar", false);
			}
			if (value != PortraitState.Dragging && _state == PortraitState.Dragging) _instance.PortraitAnimator.SetTrigger("StopDragging");

			// Exactly one of the three bools is true after each assignment, including when the
			// state stays the same.
			_instance.PortraitAnimator.SetBool("IsIdle", value == PortraitState.Idle);
			_instance.PortraitAnimator.SetBool("IsDragging", value == PortraitState.Dragging);
			_instance.PortraitAnimator.SetBool("IsSimulating", value == PortraitState.Simulating);
			_state = value;
		}
	}

	void Awake()
	{
		// A second controller destroys its own object and leaves the first instance in place.
		if (_instance != null)
		{
			Debug.LogError("Multiple portrait animator in the same scene");
			Destroy(gameObject);
		}
		else _instance = this;
	}

	void Start()
	{
		var camera = GetComponent<Camera>();
		_hiroRenderer = GetComponentInChildren<SkinnedMeshRenderer>();

		// For example, a 1920x1080 screen gives 1.777…, which becomes 177 and maps to ASPECT_16_9
		// and a width of 0.24.
		int aspect = (int)(Camera.main.aspect * 100);
		var aspectList = new[] { ASPECT_4_3, ASPECT_3_2, ASPECT_16_9, ASPECT_16_10, ASPECT_2_1, ASPECT_5_3 };

		// On an equal distance the later list entry wins, because the comparison keeps best only
		// when it is strictly closer.
		int closest = aspectList.Aggregate((best, current) => (Math.Abs(best - aspect) < Math.Abs(current - aspect)) ? best : current);

		float width;
		switch (closest)
		{
			case ASPECT_2_1:
				width = 0.21f;
				break;
			case ASPECT_5_3:
				width = 0.25f;
				break;
			case ASPECT_3_2:
				width = 0.28f;
				break;
			case ASPECT_4_3:
				width = 0.32f;
				break;
			case ASPECT_16_9:
				width = 0.24f;
				break;
			case ASPECT_16_10:
				width = 0.26f;
				break;
			default:
				return;
		}

		PortraitLights.SetActive(true);
		// Only the viewport width changes; the rect's position and height are kept.
		camera.rect = new Rect(camera.rect) { width = width };

		// Environments share three materials; an unlisted environment keeps the renderer's current
		// material and logs an error.
		switch (EnvironmentController.CurrentEnvironment)
		{
			case EnvironmentType.OasisCave:
			case EnvironmentType.OasisWaterfall:
			case EnvironmentType.HourOfCode:
				_hiroRenderer.sharedMaterial = OasisMaterial;
				break;
			case EnvironmentType.ForestLight:
			case EnvironmentType.ForestDark:
				_hiroRenderer.sharedMaterial = ForestMaterial;
				break;
			case EnvironmentType.VolcanoBeginning:
			case EnvironmentType.VolcanoEnd:
				_hiroRenderer.sharedMaterial = VolcanoMaterial;
				break;
			default:
				Debug.LogError("HiroPortraitController did not find correct material for this env: " + EnvironmentController.CurrentEnvironment);
				break;
		}
	}

	internal static void PickUpStar()
	{
		if (_instance == null) return;
		// Reset to false when the portrait leaves the Simulating state.
		_instance.PortraitAnimator.SetBool("PickUpStar", true);
	}

	public static void OnTokenDragStart(bool isSpawning)
	{
		if (_instance == null) return;

		State = PortraitState.Dragging;

		// The trigger tells apart a token taken from the toolbox and one pulled out of the chain.
		if (isSpawning) _instance.PortraitAnimator.SetTrigger("TokenFromToolbox");
		else _instance.PortraitAnimator.SetTrigger("TokenFromChain");
	}

	public static void OnTokenDragEnd(bool wasTrashed)
	{
		if (_instance == null) return;

		State = PortraitState.Idle;

		if (wasTrashed)
		{
			// If the start token's default placement holds no token after trashing, the portrait
			// reacts to the whole chain being emptied.
			if (UIController.OnStartToken.DefaultPlacement.TokenInPlacement == null) _instance.PortraitAnimator.SetTrigger("AllTokensTrashed");
			else _instance.PortraitAnimator.SetTrigger("TokenTrashed");
		}
		else _instance.PortraitAnimator.SetTrigger("TokenPlacedIntoChain");
	}

	internal static void StartSimulation()
	{
		State = PortraitState.Simulating;
	}

	internal static void EndSimulation()
	{
		State = PortraitState.Idle;
	}

	public static void HidePortrait()
	{
		_instance.UIAnimator.SetBool("Show", false);
	}

	internal static void OnEnterDragState()
	{
		if(_instance != null) _instance.SurpriseSound.Play();
	}

	internal static void OnEnterTrashState()
	{
		if (_instance != null) _instance.ThinkingSound.Play();
	}

	internal static void OnSimulationStart()
	{
		if (_instance != null) _instance.ConfidentSound.Play();
	}

	internal static void OnSimulationStop(int stars)
	{
		if (_instance == null) return;

		// Star count picks the sound: 0 let down, 1 lucky, 2 big surprise, and any other value,
		// including 3, the wooh sound.
		if (stars == 0) _instance.LetDownSound.Play();
		else if (stars == 1) _instance.LuckySound.Play();
		else if (stars == 2) _instance.SurpriseBigSound.Play();
		else _instance.WoohSound.Play();
	}
}
