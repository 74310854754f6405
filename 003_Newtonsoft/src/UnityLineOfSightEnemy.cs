using System;
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;

/// <summary>
/// Drives the board view of an enemy that watches a line of tiles. On setup it sizes its child
/// vision object from the tiles the board reports as covered, then turns to its look direction. A
/// push re-parents it to the destination tile, picks a clip relative to its facing, and tweens it
/// there inside a window scaled from the move time; any pushed object follows after a short cascade
/// delay. Kills are either a jump kill, with physics off for the clip's length, or a ranged kill
/// when the hero steps into its vision. Moves, kills and death-trap entry all use Vision, which
/// only Setup assigns.
/// </summary>
public class UnityLineOfSightEnemy : UnityEnemy<LineOfSightEnemy>
{
    /// <summary>
    /// Seconds between this enemy starting its move and the object it pushes starting its own,
    /// staggering the two moves.
    /// </summary>
    private const float CASCADE_DELAY = 0.08f;
    /// <summary>
    /// Set alongside every action trigger (jump kill, ranged kill, every move), so both triggers
    /// are pending when the animator next evaluates.
    /// </summary>
    private const string EXIT_IDLE_TRIGGER = "ExitIdle";

    public AudioEmitter LaserSound;

    public AudioEmitter PushedSound;
    public AudioEmitter JumpKillSound;
    public AudioEmitter RangedKillSound;

    #region Mono etc.

    protected void Start()
    {
        // The field is replaced by what Play returns, and MoveIntoDeathTrap later stops that
        // returned emitter.
        LaserSound = LaserSound.Play();
    }

    #endregion Mono etc.

    #region Properties

    /// <summary>
    /// Read from the parent tile on each access, so it follows the re-parenting done in
    /// MoveToLocation.
    /// </summary>
    public Location Location => GetComponentInParent<Tile>().Location;

    public LOSEnemyVision Vision { get; private set; }

    #endregion Properties

    #region Kill (Called from Hero)

    public override void KillHeroPhysical(UnityHero hero)
    {
        // First throws if no clip is named JumpKill (case-insensitive). The clip's length decides
        // how long physics stays off below.
        var animationClip = animationClips.First(i => i.name.Equals(AnimationType.JumpKill.ToString(), StringComparison.OrdinalIgnoreCase));

        Vision.DyingHero = hero;

        // Speed is forced to 1 so the clip length used for the delayed restore matches real
        // playback time.
        characterAnimator.speed = 1;
        characterAnimator.SetTrigger(AnimationType.JumpKill.ToString());
        characterAnimator.SetTrigger(EXIT_IDLE_TRIGGER);

        // The rigidbody is kinematic and the collider disabled for exactly the clip's length, then
        // the delayed callback turns both back on.
        GetComponentInChildren<Rigidbody>().isKinematic = true;
        GetComponentInChildren<Collider>().enabled = false;
        StartCoroutine(Utils.Wait(animationClip.length, () =>
                                                        {
                                                            GetComponentInChildren<Rigidbody>().isKinematic = false;
                                                            GetComponentInChildren<Collider>().enabled = true;
                                                        }));
    }

    /// <summary>
    /// Same trigger pair as the jump kill, but with no clip lookup and no physics change.
    /// </summary>
    internal void HeroSteppedIntoVision()
    {
        characterAnimator.speed = 1;
        characterAnimator.SetTrigger(AnimationType.RangedKill.ToString());
        characterAnimator.SetTrigger(EXIT_IDLE_TRIGGER);
    }

    #endregion Kill (Called from Hero)

    #region Setup

    public override void Setup(LineOfSightEnemy enemy)
    {
        base.Setup(enemy);

        Location location = GetComponentInParent<Tile>().Location;
        BoxesGameBoard gameBoard = GameController.GameBoard;

        // The count of this set sizes the vision, so an empty set passes zero.
        HashSet<Location> coveredTiles = gameBoard.AllEnemyCoveredTiles(BoardObject, location);

        // Vision is assigned only here, so Setup has to run before any move, kill or death-trap
        // call, which all use it without a null check.
        Vision = GetComponentInChildren<LOSEnemyVision>();
        Vision.Setup(coveredTiles.Count, this);

        // The model faces South by default, so South needs no rotation; North turns 180 degrees and
        // East/West turn 90 degrees each way.
        switch (enemy.LookInDirection)
        {
            case Direction.North:
                transform.Rotate(0, 180, 0);
                break;
            case Direction.East:
                transform.Rotate(0, 90f, 0);
                break;
            case Direction.West:
                transform.Rotate(0, -90, 0);
                break;
        }
    }

    #endregion Setup

    #region Movement

    /// <summary>
    /// Flags the vision object instead of destroying it. The null check covers an enemy destroyed
    /// before Setup ran.
    /// </summary>
    void OnDestroy()
    {
        if (Vision != null)
        {
            Vision.IsDestroyed = true;
        }
    }

    protected override void PushMovableObject(IMovableObject movableObject, Location location, Direction direction, float moveTime)
    {
        // Captured before MoveToLocation re-parents this object, since after that the parent tile
        // is already the destination.
        Location prevLocation = GetComponentInParent<Tile>().Location;

        MoveToLocation(location, direction, moveTime);
        // The pushed object starts 0.08 s after this enemy, with the same direction and move time,
        // aiming at the tile PushingToLocation derives from the old and new locations.
        StartCoroutine(Utils.Wait(CASCADE_DELAY, () => movableObject.MoveToTile(PushingToLocation(prevLocation, location), direction, moveTime)));
    }

    protected override void MoveIntoDeathTrap(Location location, Direction direction, float moveTime)
    {
        base.MoveIntoDeathTrap(location, direction, moveTime);

        // Vision is hidden and the laser loop stopped, but the enemy still animates into the trap
        // tile below.
        Vision.gameObject.SetActive(false);
        LaserSound.Stop();

        MoveToLocation(location, direction, moveTime);
    }

    protected override void MoveIntoEmpty(Location location, Direction direction, float moveTime)
    {
        MoveToLocation(location, direction, moveTime);
    }

    private void MoveToLocation(Location location, Direction moveDirection, float moveTime)
    {
        PushedSound.Play();

        // The clip depends on both the push direction and the current facing. For example, a push
        // East while facing North gives MoveLeft.
        AnimationType animationType = GetAnimationInfo(moveDirection, BoardObject.LookInDirection);
        AnimationTimeInfo animationTimeInfo = _animationTimesDictionary[animationType];

        PlayMoveAnimation(animationType.ToString(), moveTime);

        Tile destTile = UnityBoard.AllTiles[location];
        // Re-parented before the tween starts, so Location and later pushes see the destination
        // tile at once while the world-space tween (islocal false) carries it there.
        transform.SetParent(destTile.transform);

        // The move runs linearly from moveTime*StartTime to moveTime*(StartTime+Duration). For
        // example, moveTime 1 with start 0.25 and duration 0.5 moves it between 0.25 s and 0.75 s.
        iTween.MoveTo(gameObject, iTween.Hash("position", destTile.transform.position,
                                              "time", moveTime * animationTimeInfo.Duration,
                                              "delay", moveTime * animationTimeInfo.StartTime,
                                              "islocal", false, "easetype", iTween.EaseType.linear));

        // Called on every push, empty move and death-trap move, after the tween is scheduled.
        Vision.ParentIsMoving();
    }

    protected override void PlayMoveAnimation(string animationName, float moveTime)
    {
        base.PlayMoveAnimation(animationName, moveTime);

        // Adds the idle-exit trigger on top of whatever the base method sets for the move clip.
        characterAnimator.SetTrigger(EXIT_IDLE_TRIGGER);
    }

    private enum AnimationType
    {
        MoveForward,
        MoveBackward,
        MoveLeft,
        MoveRight,
        JumpKill,
        RangedKill
    }

    /// <summary>
    /// Only the four move types have entries, so the kill types can't be looked up here. Each
    /// entry's StartTime and Duration are multiplied by the move time.
    /// </summary>
    private readonly Dictionary<AnimationType, AnimationTimeInfo> _animationTimesDictionary = new Dictionary<AnimationType, AnimationTimeInfo>
                                                                                             {
                                                                                                 {AnimationType.MoveForward, new AnimationTimeInfo(0.33333334f, 0.23809524f)},
                                                                                                 {AnimationType.MoveBackward, new AnimationTimeInfo(0.33333334f, 0.23809524f)},
                                                                                                 {AnimationType.MoveLeft, new AnimationTimeInfo(0.33333334f, 0.26190478f)},
                                                                                                 {AnimationType.MoveRight, new AnimationTimeInfo(0.33333334f, 0.26190478f)}
                                                                                             };

    /// <summary>
    /// A push North takes the facing-relative clip straight from the facing, a push South its
    /// reverse, while East/West pushes rotate it by a quarter turn.
    /// </summary>
    private AnimationType GetAnimationInfo(Direction pushedFormDirection, Direction FacingDirection)
    {
        // The outer switch is the push direction and the inner one the facing. For example, pushed
        // West while facing East gives MoveBackward, and while facing South gives MoveLeft.
        switch (pushedFormDirection)
        {
            case Direction.South:
                switch (FacingDirection)
                {
                    case Direction.North:
                        return AnimationType.MoveBackward;
                    case Direction.South:
                        return AnimationType.MoveForward;
                    case Direction.East:
                        return AnimationType.MoveLeft;
                    case Direction.West:
                        return AnimationType.MoveRight;
                }

                break;
            case Direction.North:
                switch (FacingDirection)
                {
                    case Direction.North:
                        return AnimationType.MoveForward;
                    case Direction.South:
                        return AnimationType.MoveBackward;
                    case Direction.East:
                        return AnimationType.MoveRight;
                    case Direction.West:
                        return AnimationType.MoveLeft;
                }

                break;
            case Direction.East:
                switch (FacingDirection)
                {
                    case Direction.North:
                        return AnimationType.MoveLeft;
                    case Direction.South:
                        return AnimationType.MoveRight;
                    case Direction.East:
                        return AnimationType.MoveForward;
                    case Direction.West:
                        return AnimationType.MoveBackward;
                }

                break;
            case Direction.West:
                switch (FacingDirection)
                {
                    case Direction.North:
                        return AnimationType.MoveRight;
                    case Direction.South:
                        return AnimationType.MoveLeft;
                    case Direction.East:
                        return AnimationType.MoveBackward;
                    case Direction.West:
                        return AnimationType.MoveForward;
                }

                break;
        }

        // Reached when either direction is outside the four handled values, including an unknown
        // facing, even though the message names only the push direction.
        throw new ArgumentException("Direction was not defined.", "pushedFormDirection");
    }

    #endregion Movement
}
