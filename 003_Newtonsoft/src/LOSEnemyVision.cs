/*
 * Drives a line-of-sight enemy's vision cone. The cone's z scale equals the number of tiles the
 * enemy covers. Whether the view is blocked sets the parent animator's idle blend and look flag.
 * Setup subscribes to board changes. Each change recomputes the covered tiles and then does one of
 * three things: resizes at once when the board equals GameController.GameBoard, tweens a one-tile
 * change while obscured, or flags a pending resize that is applied when a non-hero board object
 * next crosses the trigger. The trigger also catches a hero on a game-over board and notifies the
 * enemy, whose kill events then disintegrate that hero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;

public class LOSEnemyVision : MonoBehaviour
{
    /// <summary>
    /// Delays passed to DyingHero.Disintegrate by the jump and range kill events.
    /// </summary>
    private const float JUMP_KILL_DISINTEGRATE_DELAY = 1f / 2f;
    private const float RANGE_KILL_DISINTEGRATE_DELAY = 2f / 5f;

    private BoxesGameBoard _currentBoard;

    /// <summary>
    /// Set when the length or the obscured state changes but resizing is deferred. It is consumed
    /// in OnVisionTrigger and cleared by ResizeVision.
    /// </summary>
    private bool _needToResizeVision;

    private UnityLineOfSightEnemy _parent;
    private Animator _parentAnimator;

    private int _visionLength;
    private bool _visionObscured;

    private GameObject _staticVision;
    private GameObject _killVision;

    /// <summary>
    /// Objects of these types on covered tiles do not count as blocking the view.
    /// </summary>
    private readonly IEnumerable<BoardObjectType> _nonObscuringObjects = new[] { BoardObjectType.PlayerTrail };

    public bool Showing { get; private set; }

    public bool IsDestroyed { get; set; }

    private Vector3 VisionScale
    {
        get
        {
            return transform.localScale;
        }
        set
        {
            transform.localScale = value;
        }
    }

    public UnityHero DyingHero { get; set; }

    private void Awake()
    {
        // Transform.Find returns null if these child paths are absent, so the prefab must contain
        // both effects.
        _staticVision = transform.Find("LOS_EyeEffect/StaticEffect").gameObject;
        _killVision = transform.Find("LOS_EyeEffect/KillEffect").gameObject;
        _killVision.SetActive(false);
    }

    public void ParentIsMoving()
    {
        // Uses _currentBoard, so this works only after Setup has stored a board.
        var tilesCovered = _currentBoard.AllEnemyCoveredTiles(_parent.BoardObject, _parent.Location);
        if (_visionLength != tilesCovered.Count)
        {
            _visionLength = tilesCovered.Count;
            _needToResizeVision = true;
        }
    }

    public void Setup(int visionlength, UnityLineOfSightEnemy parent)
    {
        Showing = true;

        _parent = parent;
        _parentAnimator = parent.GetComponentInChildren<Animator>();
        _visionLength = visionlength;

        GameController.OnGameBoardChanged += OnGameStateChanged;
        // Calling the handler immediately fills _currentBoard and _visionObscured before the first
        // resize.
        OnGameStateChanged(GameController.GameBoard);


        ResizeVision(true);
    }

    public void Hide()
    {
        Showing = false;
        _staticVision.SetActive(false);
        _staticVision.GetComponent<Collider>().enabled = false;
    }

    public void InAirBurstVisionHide()
    {
        _staticVision.SetActive(false);
        _killVision.SetActive(false);
    }

    public void InAirBurstVisionShow()
    {
        _staticVision.SetActive(true);
        _killVision.SetActive(true);
    }

    public void KillVisionHide()
    {
        _killVision.SetActive(false);
    }

    public void KillVisionShow()
    {
        _killVision.SetActive(true);
    }

    public void RangeKillStartParticles()
    {
        _parent.RangedKillSound.Play();

        if (DyingHero != null)
            DyingHero.Disintegrate(RANGE_KILL_DISINTEGRATE_DELAY);
    }
    public void JumpKillStartParticles()
    {
        _parent.JumpKillSound.Play();

        if (DyingHero != null)
            DyingHero.Disintegrate(JUMP_KILL_DISINTEGRATE_DELAY);
    }

    public void Show()
    {
        Showing = true;

        _staticVision.SetActive(true);
        _staticVision.GetComponent<Collider>().enabled = true;
    }

    private bool IsVisionObscured(HashSet<Location> tilesCovered, BoxesGameBoard board)
    {
        var enemy = _parent.BoardObject;

        var length = tilesCovered.Count;
        // A shorter reach than the enemy's full VisionLength means something cut the view. For
        // example, VisionLength 4 with only 2 tiles covered is treated as obscured.
        if (length != enemy.VisionLength)
            return true;

        var objects = board.BoardObjects;
        foreach (var tile in tilesCovered)
        {
            if (!objects.Contains(tile))
                continue;

            var boardObject = objects[tile];
            var isObscured = !_nonObscuringObjects.Contains(boardObject.Type);

            if (isObscured)
                return true;
        }

        return false;
    }

    private void OnDestroy()
    {
        GameController.OnGameBoardChanged -= OnGameStateChanged;
    }

    private void OnGameStateChanged(BoxesGameBoard updatedBoard)
    {
        // Once IsDestroyed is set, board changes are ignored entirely.
        if (IsDestroyed)
            return;

        _currentBoard = updatedBoard;

        var tilesCovered = updatedBoard.AllEnemyCoveredTiles(_parent.BoardObject, _parent.Location);

        if (updatedBoard.Equals(GameController.GameBoard))
        {
            _visionLength = tilesCovered.Count;
            ResizeVision(true);
        }
        else if (_visionLength != tilesCovered.Count)
        {
            // For example, going from 3 to 4 tiles is a one-tile change. If the view is obscured,
            // it is tweened and the method returns before _visionObscured is re-evaluated.
            var changedByOneTile = Math.Abs(tilesCovered.Count - _visionLength) == 1;

            _visionLength = tilesCovered.Count;

            if (_visionObscured && changedByOneTile)
            {
                ResizeVision(false);
                return;
            }
            else
            {
                // Larger changes, or changes while the view is clear, wait for the next vision
                // trigger.
                _needToResizeVision = true;
            }
        }

        var wasVisionObscured = _visionObscured;
        _visionObscured = IsVisionObscured(tilesCovered, updatedBoard);
        if (wasVisionObscured != _visionObscured)
        {
            _needToResizeVision = true;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        OnVisionTrigger(other);
    }

    private void OnTriggerExit(Collider other)
    {
        OnVisionTrigger(other);
    }

    private void OnVisionTrigger(Collider other)
    {
        // The hero component may sit above or below the collider, so both directions are searched.
        var hero = other.GetComponentInParent<UnityHero>() ?? other.GetComponentInChildren<UnityHero>();

        // A pending resize is applied when a non-hero board object enters or leaves the cone.
        if (hero == null && _needToResizeVision && other.GetComponentInParent<UnityBoardObject>())
        {
            ResizeVision(true);
        }
        else if (_currentBoard != null && _currentBoard.IsGameOver && hero && !hero.HasBeenSeenByEnemy)
        {
            // HasBeenSeenByEnemy limits this to one HeroSteppedIntoVision call per hero.
            hero.HasBeenSeenByEnemy = true;

            DyingHero = hero;
            _parent.HeroSteppedIntoVision();
        }
    }

    private void ResizeVision(bool snap)
    {
        // Snapping sets z immediately. Otherwise iTween scales z over 0.5 s and calls
        // VisionResized by name on this object when it finishes.
        if (snap)
        {
            transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y, _visionLength);
            VisionResized();
        }
        else
        {
            iTween.ScaleTo(gameObject, iTween.Hash("local", true,
                                                   "z", _visionLength,
                                                   "time", .5f,
                                                   "oncomplete", "VisionResized",
                                                   "oncompletetarget", gameObject,
                                                   "easetype", iTween.EaseType.easeInOutCubic));
        }

        // Cleared right away, even while a tween is still running.
        _needToResizeVision = false;
    }

    public void VisionResized()
    {
        // Chooses the idle blend from the vision length, with separate tables for obscured and
        // clear views. Lengths outside 1 to 7 keep 1.0. For example, a clear view of length 2
        // gives 0.68, and an obscured one gives 0.8.
        var blend = 1.0f;
        if (_visionObscured)
        {
            switch (_visionLength)
            {
                case 1:
                    blend = 0.55f;
                    break;
                case 2:
                    blend = 0.8f;
                    break;
                case 3:
                    blend = 0.88f;
                    break;
                case 4:
                    blend = 0.92f;
                    break;
                case 5:
                    blend = 0.95f;
                    break;
                case 6:
                    blend = 0.98f;
                    break;
                case 7:
                    blend = 1.0f;
                    break;
            }
        }
        else
        {
            switch (_visionLength)
            {
                case 1:
                    blend = 0.2f;
                    break;
                case 2:
                    blend = 0.68f;
                    break;
                case 3:
                    blend = 0.9f;
                    break;
                case 4:
                    blend = 0.93f;
                    break;
                case 5:
                    blend = 0.95f;
                    break;
                case 6:
                    blend = 0.98f;
                    break;
                case 7:
                    blend = 1.0f;
                    break;
            }
        }

        _parentAnimator.SetFloat("IdleBlend", blend);
        _parentAnimator.SetBool("IdleLookAtTile", !_visionObscured);
    }
}
