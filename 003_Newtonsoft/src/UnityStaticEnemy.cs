/*
 * Drives the board view of a stationary enemy that can be pushed and that kills by jumping up and
 * landing on the hero. A push re-parents it to the destination tile, picks a clip from the push
 * direction alone, and tweens it there inside a window scaled from the move time; a pushed object
 * follows after a short cascade delay. The kill raises it, holds it briefly, drops it back, and
 * times the jump sound, landing sound and particles to that path. Start begins an inhale/exhale
 * loop at random 2–10 s intervals that ends once the enemy moves into a death trap.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;
using Direction = Radiant.Boxes.Direction;

public class UnityStaticEnemy : UnityEnemy<StaticEnemy>
{
    private const float CASCADE_DELAY = 0.08f;
    /// <summary>
    /// Seconds the enemy holds at the top of the kill jump between the rise and the fall.
    /// </summary>
    private const float WAIT_IN_AIR = 0.033333335f;
    /// <summary>
    /// Bounds for the float Random.Range used between breaths, giving any value from 2 to 10
    /// seconds.
    /// </summary>
    private const float BREATH_MIN = 2f;
    private const float BREATH_MAX = 10f;
    public ParticleSystem LandingKillParticles;

    [Header("Sounds")]
    public AudioEmitter InhaleSound;

    public AudioEmitter ExhaleSound;
    public AudioEmitter JumpSound;
    public AudioEmitter LandSound;
    public AudioEmitter PushedSound;

    /// <summary>
    /// Cleared in MoveIntoDeathTrap. Inhale and Exhale check it first, so the loop ends at the next
    /// scheduled callback.
    /// </summary>
    private bool _canPlaySnoreSound = true;
    /// <summary>
    /// World-space offset added to the current position to give the top of the kill jump.
    /// </summary>
    public Vector3 jumpKillHeight = new Vector3(0, 2.5f, 0);

    protected override void Awake()
    {
        _canPlaySnoreSound = true;
        base.Awake();
    }
    #region Mono etc.

    protected void Start()
    {
        StartCoroutine(Utils.Wait(UnityEngine.Random.Range(BREATH_MIN, BREATH_MAX), () => Inhale()));
    }

    #endregion Mono etc.

    #region Movement

    protected override void PushMovableObject(IMovableObject movableObject, Location location, Direction direction, float moveTime)
    {
        // Captured before MoveToLocation re-parents this object, since after that the parent tile
        // is already the destination.
        Location prevLocation = GetComponentInParent<Tile>().Location;

        MoveToLocation(location, direction, moveTime);
        StartCoroutine(Utils.Wait(CASCADE_DELAY, () => movableObject.MoveToTile(PushingToLocation(prevLocation, location), direction, moveTime)));
    }

    protected override void MoveIntoDeathTrap(Location location, Direction direction, float moveTime)
    {
        base.MoveIntoDeathTrap(location, direction, moveTime);
       // A breath Wait already pending still fires, but its callback now returns at once and
       // schedules nothing.
       _canPlaySnoreSound = false;
        MoveToLocation(location, direction, moveTime);
    }

    protected override void MoveIntoEmpty(Location location, Direction direction, float moveTime)
    {
        MoveToLocation(location, direction, moveTime);
    }

    #endregion Movement

    #region Kill (Called from Hero)

    private enum AnimationType
    {
        KickedForward,
        KickedBackward,
        KickedLeft,
        KickedRight,
        Kill
    }

    /// <summary>
    /// The Kill entry is scaled by the kill clip's length, while the four kick entries are scaled
    /// by the move time.
    /// </summary>
    private readonly Dictionary<AnimationType, AnimationTimeInfo> _animationTimesDictionary = new Dictionary<AnimationType, AnimationTimeInfo>()
                                                                                              {
                                                                                                  {AnimationType.KickedForward, new AnimationTimeInfo(0.33333334f, 0.23809524f)},
                                                                                                  {AnimationType.KickedBackward, new AnimationTimeInfo(0.33333334f, 0.23809524f)},
                                                                                                  {AnimationType.KickedLeft, new AnimationTimeInfo(0.33333334f, 0.26190478f)},
                                                                                                  {AnimationType.KickedRight, new AnimationTimeInfo(0.33333334f, 0.26190478f)},
                                                                                                  {AnimationType.Kill, new AnimationTimeInfo(0.13333334f, 0.09166667f)}
                                                                                              };

    public override void KillHeroPhysical(UnityHero hero)
    {
        // First throws if no clip is named Kill (case-insensitive). Its length drives every timing
        // below.
        var animationClip = animationClips.First(i => i.name.Equals(AnimationType.Kill.ToString(), StringComparison.OrdinalIgnoreCase));

        characterAnimator.speed = 1;
        characterAnimator.SetTrigger(AnimationType.Kill.ToString());

        GetComponentInChildren<Rigidbody>().isKinematic = true;

        // Both tweens are built here, so each reads the current position: one rises to position
        // plus jumpKillHeight, the other falls back to that same start.
        AnimationTimeInfo animationTimeInfo = _animationTimesDictionary[AnimationType.Kill];


        // The idea is to let the enemy get in the air, then land on the hero
        var startTime = animationClip.length * animationTimeInfo.StartTime;

        //How long the enemy takes to jump up in the air to kill the hero
        float enemyShouldBeInAirDuration = animationClip.length * animationTimeInfo.Duration;

        //Enemy gets to kill the Hero using this animation
        iTween.MoveTo(gameObject, iTween.Hash(
                                              "position", transform.position + jumpKillHeight,
                                              "time", enemyShouldBeInAirDuration,
                                              "delay", startTime,
                                              "islocal", false, "easetype", iTween.EaseType.linear));
        //Enemy gets to fly back
        iTween.MoveTo(gameObject, iTween.Hash(
                                              "position", transform.position,
                                              "time", enemyShouldBeInAirDuration,
                                              "delay", (startTime + enemyShouldBeInAirDuration) + WAIT_IN_AIR, 
                                              "islocal", false, "easetype", iTween.EaseType.linear));
        StartCoroutine(Utils.Wait(startTime, () => JumpSound.Play()));

        LandingKillParticles.gameObject.SetActive(true);
        // Landing comes right when the fall ends. For example, a clip of 1 s with start 0.1 and
        // duration 0.1 rises 0.1–0.2 s, holds until about 0.233 s, falls until about 0.333 s, then
        // lands.
        StartCoroutine(Utils.Wait(startTime+ (enemyShouldBeInAirDuration *2) + WAIT_IN_AIR, () =>
                                                                       {
                                                                           LandSound.Play();
                                                                           // Clear then Play restarts the particles that were
                                                                           // activated above.
                                                                           LandingKillParticles.Clear();
                                                                           LandingKillParticles.Play();
                                                                           hero.AngrySound.Play();
                                                                       }));

        // Physics returns only after the whole clip, which can be later than the landing.
        StartCoroutine(Utils.Wait(animationClip.length, () => GetComponentInChildren<Rigidbody>().isKinematic = false));
    }

    #endregion Kill (Called from Hero)

    #region Private

    private void MoveToLocation(Location location, Direction direction, float moveTime)
    {
        PushedSound.Play();

        // Facing is ignored: North always kicks forward, South backward, East right and West left.
        AnimationType animationType = GetAnimationInfo(direction);
        AnimationTimeInfo animationTimeInfo = _animationTimesDictionary[animationType];

        PlayMoveAnimation(animationType.ToString(), moveTime);

        Tile destTile = UnityBoard.AllTiles[location];
        transform.SetParent(destTile.transform);

        // The move runs linearly from moveTime*StartTime for moveTime*Duration. For example,
        // moveTime 1 with start 0.25 and duration 0.5 moves it between 0.25 s and 0.75 s.
        iTween.MoveTo(gameObject, iTween.Hash(
                                              "position", destTile.transform.position,
                                              "time", moveTime * animationTimeInfo.Duration,
                                              "delay", moveTime * animationTimeInfo.StartTime,
                                              "islocal", false, "easetype", iTween.EaseType.linear));
    }

    private AnimationType GetAnimationInfo(Direction direction)
    {
        switch (direction)
        {
            case Direction.North:
                return AnimationType.KickedForward;
            case Direction.South:
                return AnimationType.KickedBackward;
            case Direction.East:
                return AnimationType.KickedRight;
            case Direction.West:
                return AnimationType.KickedLeft;
            default:
                // Any value outside the four directions throws before any tween or animation
                // starts.
                throw new ArgumentException("Direction was not defined.", "direction");
        }
    }

    /// <summary>
    /// Inhale and Exhale each schedule the other after a fresh random delay, then play their sound,
    /// so the two alternate until the flag is cleared.
    /// </summary>
    public void Inhale()
    {
        if (!_canPlaySnoreSound) return;

        var time = UnityEngine.Random.Range(BREATH_MIN, BREATH_MAX);
        StartCoroutine(Utils.Wait(time, () => Exhale()));

        InhaleSound.Play();
    }

    public void Exhale()
    {
        if (!_canPlaySnoreSound) return;

        var time = UnityEngine.Random.Range(BREATH_MIN, BREATH_MAX);
        StartCoroutine(Utils.Wait(time, () => Inhale()));

        ExhaleSound.Play();
    }
    #endregion Private
}
