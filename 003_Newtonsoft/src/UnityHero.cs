/*
 * Turns each move outcome from the movable base class into visuals for the hero. For a move into
 * an empty cell, a push, or a step into a death trap, it parents the hero under the target tile,
 * plays a jump or push animation timed to the move, moves the camera and plays sounds and
 * particles. Landing effects are armed by two flags when a move starts and used up in JumpEnd. The
 * death paths remove or release physics, shrink the hero and end the simulation after fixed
 * delays. Star pickups and enemy kills are detected by comparing the previous and current
 * simulation boards.
 */
using System;
using System.Linq;
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;
using Direction = Radiant.Boxes.Direction;

public class UnityHero : AMovableObject<BoxesHero>
{
    const float VICTORY_ANIMATION_LENGTH = 0.75f;
    const float VICTORY_ANIMATION_DELAY = 0.3f;
    
    Animator _characterAnimator;

	BoardHiroIdleBehaviour _animationBehaviour;

	/// <summary>
	/// Set when a move starts and cleared by JumpEnd, so the shock wave plays at most once per
	/// move.
	/// </summary>
	bool _shouldPlayJumpEndParticle;

	/// <summary>
	/// Only the empty-cell move sets this, so a push lands without the land sound.
	/// </summary>
	bool _shouldPlayJumpEndSound;

    public AnimationClip[] HeroAnimationClips;
	
	[Header("Sounds")]
	public AudioEmitter JumpSound;
	public AudioEmitter LandSound;
	public AudioEmitter PickupSound;
	public AudioEmitter PushSound;
	public AudioEmitter LaseredSound;
	public AudioEmitter BadMoveSound;
    public AudioEmitter PushBoxSound;
    public AudioEmitter AngrySound;
    public AudioEmitter TakeThatSound;

    [Header("Particles")]
    public ParticleSystem ShockWaveParticles;
    public ParticleSystem DisintegrateParticles;
    public ParticleSystem FlashParticles;
    public ParticleSystem VictoryParticles;
    
    public override BoardObjectType Type
    {
        get { return BoardObjectType.PlayerCharacter; }
    }

	public override bool IsMovable
	{
		get { return true; }
	}

	public bool HasBeenSeenByEnemy { get; internal set; }

	public Transform GeoTransform { get; private set; }

    void Awake()
    {
        this._characterAnimator = gameObject.GetComponentInChildren<Animator>();
        GeoTransform = transform.Find("GEO_Hiro");
		
        HasBeenSeenByEnemy = false;

        // The hero grows from zero scale over 1.5 seconds when it appears.
        iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.zero, "time", 1.5f, "islocal", false));
    }

	void Start()
	{
		// Start runs after every Awake, so the animator found in Awake is ready. The idle
		// behaviour then gets a back reference to this hero.
		_animationBehaviour = _characterAnimator.GetBehaviour<BoardHiroIdleBehaviour>();
		_animationBehaviour.Hiro = this;
	}
    
    public void Disintegrate(float flashDelay)
    {
        DisintegrateParticles.gameObject.SetActive(true);
        DisintegrateParticles.Clear();
        DisintegrateParticles.Play();
        LaseredSound.Play();

        FlashParticles.gameObject.SetActive(true);
        StartCoroutine(Utils.Wait(flashDelay, () =>
        {
            FlashParticles.Clear();
            FlashParticles.Play();
        }));
        // The shrink begins at once and lasts until the flash ends. For example, a flashDelay of
        // 0.5 and a flash duration of 1 destroy the hero after 1.5 seconds.
        ShrinkAndDestroy(0, flashDelay + FlashParticles.duration);
    }

    public void CollectStar()
    {
        PickupSound.Play();
        VictoryParticles.gameObject.SetActive(true);
        VictoryParticles.Clear();
        VictoryParticles.Play();
    }

    private void PlayMoveAnimation(JumpType animType, float moveTime)
    {
        // Set the speed of the animation according to the time it should take
		AnimationClip animationClip = HeroAnimationClips[(int)animType];

		// Scales playback so the whole clip fits the move. A 1.2 second clip over a 0.6 second
		// move plays at speed 2.
		_characterAnimator.speed = animationClip.length / moveTime;
		_characterAnimator.SetTrigger(animType.ToString());
    }
    
    public override void ShrinkAndDestroy(float startDelay, float duration)
    {
        // Captured once so that each tween update can shift the root by however far the GEO_Hiro
        // model drifted in X and Z, keeping the model in place while it shrinks.
        Vector3 oldPos = GeoTransform.position;
        iTween.ScaleTo(gameObject, iTween.Hash("x", 0, "y", 0, "z", 0, "time", duration, "delay", startDelay,
            "onupdate", new Action(() =>
            {
                transform.position += new Vector3(oldPos.x - GeoTransform.position.x, 0, oldPos.z - GeoTransform.position.z);
            })));
        Destroy(gameObject, startDelay + duration);
    }
    
    public void PlayVictoryAnimation()
    {
        // The jump sound plays at 0.3 seconds, and the pickup sound and particles follow at 0.75
        // seconds.
        _characterAnimator.speed = 1.4f;
        _characterAnimator.SetTrigger("Victory");
        StartCoroutine(Utils.Wait(VICTORY_ANIMATION_DELAY, () => { JumpSound.Play(); }));
        VictoryParticles.gameObject.SetActive(true);

        StartCoroutine(Utils.Wait(VICTORY_ANIMATION_LENGTH, () =>
        {
            PickupSound.Play();

            VictoryParticles.Clear();
            VictoryParticles.Play();
        }));

    }

    protected override void MoveIntoEmpty(Location moveTo, Direction direction, float moveTime)
    {
        _shouldPlayJumpEndParticle = true;
        _shouldPlayJumpEndSound = true;
        var tile = UnityBoard.AllTiles[moveTo];
        var animType = GetAnimationInfo(direction, false);
        
        // The hero is parented to the destination tile before animating, so later tile lookups
        // find it there.
        transform.SetParent(tile.transform);
      
        PlayAnimationAndMove(tile, animType, moveTime);
	}

    protected override void PushMovableObject(IMovableObject movableObject, Location moveTo, Direction direction, float moveTime)
    {
		// This is read before the SetParent below, because after reparenting the parent tile would
		// be the destination.
		var from = GetComponentInParent<Tile>().Location;
		
		var tile = UnityBoard.AllTiles[moveTo];
        var animType = GetAnimationInfo(direction, true);
        transform.SetParent(tile.transform);

        if (movableObject.KillsHero)
	    {
	        // With as, a mover that does not implement IUnityEnemy gives null here.
	        var enemy = movableObject as IUnityEnemy;
            enemy.KillHeroPhysical(this);
            KillHero(tile, animType);
        }
        else
        {
            _shouldPlayJumpEndParticle = true;

            var bumpTheObjectTo = PushingToLocation(from, moveTo);

            // The pushed object starts 0.02 seconds after the hero.
            StartCoroutine(Utils.Wait(0.02f, () =>
			{
				movableObject.MoveToTile(bumpTheObjectTo, direction, moveTime);
				PushSound.Play();

                // If the number of enemies differs between the two boards, the push changed an
                // enemy and the TakeThat sound plays; otherwise the box sound plays.
                var prevEnemyCount = SimulationController.PreviousGameBoard.BoardObjects.Where(obj => obj.Value is Enemy).Count();
                var newEnemyCount = SimulationController.CurrentGameBoard.BoardObjects.Where(obj => obj.Value is Enemy).Count();

                if (prevEnemyCount != newEnemyCount)
                {
                    TakeThatSound.Play();
                }
                else
                {
                    PushBoxSound.Play();
                }
			}));


            PlayAnimationAndMove(tile, animType, moveTime);
        }
	}

	void KillHero(Tile movesToTile, JumpType animType)
	{
		var animationToUse = HeroAnimationClips[(int) animType];

		// After 0.2 seconds, the clip's own length is used as the move time, so the animator speed
		// becomes 1.
		StartCoroutine(Utils.Wait(0.2f, () =>
		{
			PlayAnimationAndMove(movesToTile, animType, animationToUse.length);
		}));

	    // Physics and box colliders are removed so the dying hero no longer collides.
	    Destroy(GetComponentInChildren<Rigidbody>());
	    
	    foreach (var boxColl in GetComponentsInChildren<BoxCollider>())
	    {
	        Destroy(boxColl);
	    }
	    
        // The shrink runs from 0.75 to 1.75 seconds, but the simulation ends at 1.5 seconds.
        StartCoroutine(Utils.Wait(VICTORY_ANIMATION_LENGTH, () =>
        {
            ShrinkAndDestroy(0, 1);
        }));
        
        StartCoroutine(Utils.Wait(1.5f, () =>
        {
            GameController.SimulationController.EndSimulation(false);
        }));
	}

    protected override void MoveIntoDeathTrap(Location moveTo, Direction direction, float moveTime)
	{
		base.MoveIntoDeathTrap(moveTo, direction, moveTime);

		var tile = UnityBoard.AllTiles[moveTo];
		transform.SetParent(tile.transform);
        var animType = GetAnimationInfo(direction, false);
        
		// Turning off kinematic hands the hero to physics on the trap tile.
		GetComponentInChildren<Rigidbody>().isKinematic = false;

        StartCoroutine(Utils.Wait(1.1f, () =>
		{
			GameController.SimulationController.EndSimulation(false);
		}));

		PlayAnimationAndMove(tile, animType, moveTime);

		StartCoroutine(Utils.Wait(moveTime, () =>
		{
			BadMoveSound.Play();
		}));
	}

	void PlayAnimationAndMove(Tile movesToTile, JumpType animType, float moveTime)
	{
	    // Both paths set the snap flag before triggering the animation.
	    _animationBehaviour.ShouldSnapHiroToTile = true;
		PlayMoveAnimation(animType, moveTime);
		UIController.CameraController.MoveToTile(movesToTile, moveTime);
		JumpSound.Play();

		var prevStarCount = SimulationController.PreviousGameBoard.CollectedStars;
		var newStarCount = SimulationController.CurrentGameBoard.CollectedStars;

		// A change in CollectedStars between the previous and current boards means this move
		// picked up a star.
		if (prevStarCount != newStarCount)
		{
			HiroPortraitController.PickUpStar();
		}
	}
    
	public void JumpEnd()
	{
		// Each effect runs only if its flag is set and then clears it, so repeated calls within
		// one move do nothing more.
		if (_shouldPlayJumpEndParticle)
		{
			ShockWaveParticles.gameObject.SetActive(true);
			ShockWaveParticles.Clear();
			ShockWaveParticles.Play();
		    
		    _shouldPlayJumpEndParticle = false;
		}

		if (_shouldPlayJumpEndSound)
		{
			LandSound.Play();
			_shouldPlayJumpEndSound = false;
		}
    }

    /// <summary>
    /// North, South, West and East map to forward, backward, left and right. crashInto picks the
    /// push variant, and any other direction throws.
    /// </summary>
    JumpType GetAnimationInfo(Direction direction, bool crashInto)
    {
        switch (direction)
        {
            case Direction.North: return crashInto ? JumpType.PushForward : JumpType.JumpForward;
			case Direction.South: return crashInto ? JumpType.PushBackward : JumpType.JumpBackward;
			case Direction.West: return crashInto ? JumpType.PushLeft : JumpType.JumpLeft;
			case Direction.East: return crashInto ? JumpType.PushRight : JumpType.JumpRight;
            default: throw new ArgumentException("Direction was not defined.", "direction");
        }
    }
    
    /// <summary>
    /// The member order is the index into HeroAnimationClips, and each name is also the animator
    /// trigger.
    /// </summary>
    enum JumpType
    {
        JumpForward,
        JumpBackward,
        JumpLeft,
        JumpRight,
        PushForward,
        PushBackward,
        PushLeft,
        PushRight
    }
}
