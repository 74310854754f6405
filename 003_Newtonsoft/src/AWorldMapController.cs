/*
 * Drives a scrolling world map of level buttons on which a player character hops from level to
 * level. Start collects the level buttons sorted by number and takes the first selection from the
 * subclass. SetSelectedLevel records a from level, a to level and a waypoint index.
 * MoveOnCurrentPath then tweens the character one point at a time and calls itself back when each
 * tween completes, until the two levels match. Selecting again mid-move mostly retargets that
 * shared state, so the running chain turns around by itself. CenterOn scrolls the view to follow
 * the selection, and PlayCurrent loads the environment of the selected level.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// Subclasses supply the first selected level and the animations played when the loading transition
/// opens.
/// </summary>
public abstract class AWorldMapController : UIBehaviour
{
    #region Constants

    // Scroll settings
    [Range(0, 500)]
    public float HorizontalBound = 400; // the left and right boundaries for horizontal scrolling
    [Range(0, 1)]
    public float VerticalBound = 0.1f; // the top and bottom boundaries for vertical scrolling
    #endregion

    #region Private Fields
    /// <summary>
    /// Cap in seconds on a whole move; longer paths speed up the jump animation instead of taking
    /// longer.
    /// </summary>
    protected const float CHARACTER_MOVE_MAX_TIME = 0.5f;
    protected const float FIRST_RUN_SCROLL_TIME = 3f;
    protected const float FIRST_RUN_SCROLL_TIME_DELAY = 0.5f;
    /// <summary>
    /// Length of one hop at normal animator speed, and also the duration of each CenterOn scroll.
    /// </summary>
    protected const float CHARACTER_JUMP_ANIM_TIME = 0.28f; 

    /// <summary>
    /// These three fields hold the move in progress: the level being left, the target level, and
    /// the next waypoint index on the segment between the level being left and its neighbour.
    /// </summary>
    private int _hiroMovingFromlevel = 0;
    private int _hiroMovingToLevel;
    private int _currentWaypoint;
    /// <summary>
    /// While true, SetSelectedLevel and SwitchSelectedLevel ignore every request.
    /// </summary>
    protected bool _isPlayingAnimations = false;
    #endregion

    #region Protected Fields
    protected Animator _playerJumpAnimator;
    protected ScrollRect _worldMapScrollRect;
    protected bool IsAnimatingCharacter;
    #endregion

    #region Public Fields
    public RectTransform PlayerCharacter;
    public GameObject PlayerIdle;
    public GameObject PlayerJump;
    public Button PlayButton;
    [Header("LevelButton Sprites")]
    public Sprite[] UnlockedButtonBackgrounds;
    public Sprite[] UnlockedButtonBackgroundsBlue;
    public Sprite[] UnlockedButtonBackgroundsRed;
    public Sprite[] SelectedButtonBackgrounds;
    #endregion

    #region Methods
    #region Protected Methods
    protected abstract void PlayAnimations();
    protected abstract ILevelButton SetupWorldMapLevels();
    #endregion

    #region Public Methods
    /// <summary>
    /// starCount indexes the sprite arrays directly, so it must be below each array's length;
    /// states other than unlocked and selected yield null.
    /// </summary>
    public Sprite GetLevelButtonBackground(LevelButtonState buttonState, int starCount, LevelButtonColor color)
    {
        switch (buttonState)
        {
            case LevelButtonState.unlocked:
                switch (color)
                {
                    case LevelButtonColor.blue:
                        return UnlockedButtonBackgroundsBlue[starCount];
                    case LevelButtonColor.red:
                        return UnlockedButtonBackgroundsRed[starCount];
                    default:
                        return UnlockedButtonBackgrounds[starCount];
                }
            case LevelButtonState.selected:
                return SelectedButtonBackgrounds[starCount];
            default:
                return null;
        }
    }
    #endregion
    #endregion

    #region Properties
    public ILevelButton[] LevelButtons { get; private set; }
    /// <summary>
    /// Recomputed from LevelButtons on every read.
    /// </summary>
    public int MaxReachableLevel { get { return Managers.LevelManager.GetHighestReachableLevel(LevelButtons); } }
    public ILevelButton SelectedLevel { get; private set; }
    #endregion

    #region Unity Methods
    protected override void Awake()
    {
        Time.fixedDeltaTime = SceneController.FIXED_TIMESTEP_FOR_NO_PHYSICS;
        _worldMapScrollRect = GetComponent<ScrollRect>();
        // Requires a ScrollRect on this object and an Animator on PlayerJump.
        _playerJumpAnimator = PlayerJump.GetComponent<Animator>();
    }

    protected override void Start()
    {
        Time.fixedDeltaTime = SceneController.FIXED_TIMESTEP_FOR_NO_PHYSICS;
        SoundController.PlaySong(SoundController.SongType.WorldMap);
        SoundController.SetDefaultVolume();
        // Other methods read a level's button as LevelButtons[level - 1], so this relies on levels
        // numbered consecutively from 1.
        LevelButtons = FindObjectsOfType<LevelButton>().OrderBy(element => element.LevelNumber).ToArray();

        // UpdateLevelButtons walks LevelButtons, so this must run after the array is filled.
        UpdateLevelButtons(SetupWorldMapLevels());
        // Listen to Page Transition Finished event
        SceneController.OnLoadingLeafsOpen += PlayAnimations;
    }

    protected void UpdateLevelButtons(ILevelButton levelButton)
    {
        SelectedLevel = levelButton;
        foreach (LevelButton button in LevelButtons)
        {
            button.SetLevelManager(this);
        }
    }

    public void CenterOn(RectTransform centerOnRect)
    {
        // Cancels a scroll tween still running on this object so that two tweens don't fight over
        // the position.
        iTween.Stop(gameObject);
        // iTween invokes UpdateScrollRectPosition by its name string, so renaming that method
        // silently stops the scrolling.
        iTween.ValueTo(gameObject, iTween.Hash("from", _worldMapScrollRect.verticalNormalizedPosition,
            "to", _worldMapScrollRect.GetCenterVectorForItem(centerOnRect).y,
            "time", CHARACTER_JUMP_ANIM_TIME, "easetype", iTween.EaseType.easeInQuad,
            "onupdate", "UpdateScrollRectPosition", "onupdatetarget", gameObject));
    }

    public void UpdateScrollRectPosition(float newPos)
    {
        _worldMapScrollRect.verticalNormalizedPosition = newPos;
    }

    /// <summary>
    /// When the selected level is off screen, moves the character instantly to the last level in
    /// the unbroken run of hidden levels toward the destination. Example: at 3 heading to 8, with
    /// 3, 4 and 5 hidden and 6 visible, the character appears at 5 and only 5 to 8 is animated.
    /// </summary>
    public void ShrinkPath(int destiantion)
    {
        if (SelectedLevel.VisibleOnScreen)
        {
            return;
        }

        int curLoc = SelectedLevel.LevelNumber;
        bool isMovingBackward = curLoc > destiantion;
        IEnumerable<ILevelButton> currentlyInvisible = LevelButtons.OrderBy(btn => btn.LevelNumber).Where(btn => btn.LevelNumber <= Mathf.Max(destiantion, curLoc) && btn.LevelNumber >= Mathf.Min(destiantion, curLoc) && !btn.VisibleOnScreen);
        // Reversing makes the sequence start from the current level's side, since the current
        // level is itself hidden and within range.
        if (isMovingBackward)
        {
            currentlyInvisible = currentlyInvisible.Reverse();
        }

        ILevelButton farthestHiddenLevel = currentlyInvisible.FirstOrDefault();
        foreach(var bt in currentlyInvisible.Skip(1))
        {
            // The run ends at the first gap in numbering, meaning a visible level lies between.
            if (bt.LevelNumber + 1 == farthestHiddenLevel.LevelNumber || bt.LevelNumber - 1 == farthestHiddenLevel.LevelNumber)
            {
                farthestHiddenLevel = bt;
            }
            else
            {
                break;
            }
        }

        if (farthestHiddenLevel != null)
        {
            Vector3 newPosition = farthestHiddenLevel.RectTransform.localPosition + farthestHiddenLevel.CharacterAnchor.transform.localPosition;
            PlayerCharacter.localPosition = newPosition;
            SwitchSelectedLevel(farthestHiddenLevel);
        }
    }

    private void SwitchSelectedLevel(ILevelButton newSelectedLevel)
    {
        // During animations neither the old nor the new button changes state.
        if (_isPlayingAnimations)
        {
            return;
        }
        if (SelectedLevel != null)
        {
            SelectedLevel.State = LevelButtonState.unlocked;
        }
        SelectedLevel = newSelectedLevel;
        SelectedLevel.State = LevelButtonState.selected;
    }

    public void SetSelectedLevel(ILevelButton level)
    {
        if (_isPlayingAnimations)
        {
            return;
        }

        // A move is still running, so only the target changes; the iTween chain in
        // MoveOnCurrentPath reads these fields on each hop and follows the new target.
        if (_hiroMovingFromlevel != _hiroMovingToLevel || IsAnimatingCharacter)
        {
            // Turning back between two levels: the waypoints passed so far are walked back from
            // the level ahead.
            bool forward = _hiroMovingFromlevel < _hiroMovingToLevel;
            if (_currentWaypoint > 0 && (forward ? level.LevelNumber <= _hiroMovingFromlevel : level.LevelNumber >= _hiroMovingFromlevel))
            {
                var between = LevelButtons[forward ? _hiroMovingFromlevel : _hiroMovingFromlevel - 1];
                _hiroMovingFromlevel += forward ? 1 : -1;
                // Converts the index into the reversed waypoint order. Example: with 4 waypoints
                // and _currentWaypoint 2, the new value 3 points to reversed[3], the first
                // original waypoint, so the character heads back toward the level it left.
                _currentWaypoint = between.Waypoints.Count() - _currentWaypoint + 1;
            }
            _hiroMovingToLevel = level.LevelNumber;
            SwitchSelectedLevel(level);
            CenterOn(SelectedLevel.RectTransform);
            return;
        }

        // Runs before SelectedLevel is read below, because it may already have moved the character
        // and changed the selection.
        ShrinkPath(level.LevelNumber);
        PlayerIdle.SetActive(false);
        PlayerJump.SetActive(true);
        Managers.UserProfileManager.SelectedLevel = level.LevelNumber;
        _hiroMovingFromlevel = SelectedLevel.LevelNumber;
        _hiroMovingToLevel = level.LevelNumber;
        _currentWaypoint = 0;
        SwitchSelectedLevel(level);

        // The path starts with the current level's own position, so for 2 to 3 with two waypoints
        // it holds four points.
        Vector3[] path = GetPathToLevel(_hiroMovingFromlevel, _hiroMovingToLevel);
        // If the character doesn't move, we can't use a path
        if (path.Length == 0)
        {
            PlayerJumpEnd();
            return;
        }

        // If the distance between the levels is too big, the character will appear to move by teleportation so we re-calc the anim time and speed
        float waypointLen = path.Length;
        float totalJumpTime = waypointLen * CHARACTER_JUMP_ANIM_TIME;
        float modifiedCharacterAnimationSpeed = 1f;
        if (totalJumpTime > CHARACTER_MOVE_MAX_TIME)
        {
            // Example: four points give 4 * 0.28 = 1.12 s, above the 0.5 s cap, so the speed
            // becomes 0.28 / (0.5 / 4) = 2.24 and each hop takes 0.28 / 2.24 = 0.125 s.
            modifiedCharacterAnimationSpeed = CHARACTER_JUMP_ANIM_TIME / (CHARACTER_MOVE_MAX_TIME / waypointLen);
        }

        _playerJumpAnimator.speed = modifiedCharacterAnimationSpeed;
        CenterOn(SelectedLevel.RectTransform);
        MoveOnCurrentPath(CHARACTER_JUMP_ANIM_TIME / modifiedCharacterAnimationSpeed);
    }

    /// <summary>
    /// Each call tweens to one point and names itself as the completion callback with the same
    /// time, so the hops repeat until the from and to levels are equal.
    /// </summary>
    public void MoveOnCurrentPath(float time)
    {
        // We need this check because we call MoveOnCurrentPath in SetSelectedLevel where we don't want to go on
        // If we are moving to the same location we already are, we skip a path
        if (_hiroMovingFromlevel == _hiroMovingToLevel)
        {
            PlayerJumpEnd();
            return;
        }

        // We need to reset the player jumping animation because we are iTween to the next place after every jump instead of a smooth motion
        _playerJumpAnimator.SetTrigger("Reset");
        Vector3 nextPos = Vector3.zero;
        if (_hiroMovingFromlevel < _hiroMovingToLevel)
        {
            // Moving to the right (forward)
            var pathToMove = GetWaypointsPosition(LevelButtons[_hiroMovingFromlevel]).ToArray();
            if (pathToMove.Count() > _currentWaypoint)
            {
                nextPos = pathToMove[_currentWaypoint];
                _currentWaypoint += 1;
            }
            else
            {
                // All waypoints are used up, so the character lands on the next level's anchor and
                // becomes its new from level.
                _hiroMovingFromlevel += 1;
                _currentWaypoint = 0;
                ILevelButton mLevel = LevelButtons[_hiroMovingFromlevel - 1];
                nextPos = mLevel.CharacterAnchor.transform.localPosition + mLevel.RectTransform.localPosition;
            }
        }
        else
        {
            // Moving to the left (backwards)
            var pathToMove = GetWaypointsPosition(LevelButtons[_hiroMovingFromlevel - 1]).Reverse().ToArray();
            if (pathToMove.Count() > _currentWaypoint)
            {
                nextPos = pathToMove[_currentWaypoint];
                _currentWaypoint += 1;
            }
            else
            {
                _hiroMovingFromlevel -= 1;
                _currentWaypoint = 0;
                ILevelButton mLevel = LevelButtons[_hiroMovingFromlevel - 1];
                nextPos = mLevel.CharacterAnchor.transform.localPosition + mLevel.RectTransform.localPosition;
            }
        }

        iTween.MoveTo(PlayerCharacter.gameObject, iTween.Hash("position", nextPos, "time", time, "islocal", true, 
            "easetype", iTween.EaseType.easeInQuad, "oncomplete", "MoveOnCurrentPath", "oncompleteparams",time, "oncompletetarget", gameObject));
    }

    public void PlayerJumpEnd()
    {
        PlayerJump.SetActive(false);
        PlayerIdle.SetActive(true);
    }

    /// <summary>
    /// Builds the full point list from one level to another, each level anchor with the waypoints
    /// between neighbours; the same level returns an empty array after logging an error.
    /// </summary>
    public Vector3[] GetPathToLevel(int from, int to)
    {
        List<Vector3> path = new List<Vector3>();

        if (from == to)
        {
            Debug.LogError("Re-Selecting and already selected level?! The level should start instead!");
        }

        // Go Right
        else if (to > from)
        {
            // Starts at the from level's own index so that its anchor leads the path; its
            // waypoints are skipped because they lie behind it.
            for (int i = from - 1; i < to; i++)
            {
                if (i >= from)
                {
                    var waypoints = GetWaypointsPosition(LevelButtons[i]);
                    path.AddRange(waypoints);
                }
                path.Add(LevelButtons[i].RectTransform.localPosition + LevelButtons[i].CharacterAnchor.transform.localPosition);
            }
        }
        // Go Left
        else
        {
            // Adds each anchor before the reversed waypoints leading down to the next lower level;
            // the target level adds only its anchor.
            for (int i = from - 1; i >= to - 1; i--)
            {
                path.Add(LevelButtons[i].RectTransform.localPosition + LevelButtons[i].CharacterAnchor.transform.localPosition);
                if (i > to - 1)
                {
                    var waypoints = GetWaypointsPosition(LevelButtons[i]);
                    path.AddRange(waypoints.Reverse());
                }
            }
        }

        return path.ToArray();
    }

    IEnumerable<Vector3> GetWaypointsPosition(ILevelButton button)
    {
        return button.Waypoints.Select(p => p.transform.localPosition);
    }

    public virtual void PlayCurrent()
    {
        // Ignored while the character is animating.
        if (IsAnimatingCharacter)
        {
            return;
        }
        SoundController.PlayButtonClick();
        Managers.UserProfileManager.SelectedLevel = SelectedLevel.LevelNumber;
        EnvironmentType environment = Managers.LevelManager.GetEnvironmentForLevel(SelectedLevel.LevelNumber);
        SceneController.LoadEnvironment(environment);
    }

    /// <summary>
    /// Clamps each normalized axis to the range from minus its bound to one plus it. Example: with
    /// VerticalBound 0.1, a y of 1.25 becomes 1.1. Does nothing before Awake has found the
    /// ScrollRect.
    /// </summary>
    public void EnforceSrcollRectBoundaries(Vector2 position)
    {
        if (_worldMapScrollRect == null)
        {
            return;
        }

        if (position.y > 1 + VerticalBound)
        {
            _worldMapScrollRect.verticalNormalizedPosition = 1 + VerticalBound;
        }
        else if (position.y < 0 - VerticalBound)
        {
            _worldMapScrollRect.verticalNormalizedPosition = 0 - VerticalBound;
        }

        if (position.x > 1 + HorizontalBound)
        {
            _worldMapScrollRect.horizontalNormalizedPosition = 1 + HorizontalBound;
        }
        else if (position.x < 0 - HorizontalBound)
        {
            _worldMapScrollRect.horizontalNormalizedPosition = 0 - HorizontalBound;
        }
    }

    protected override void OnDestroy()
    {
        // Unsubscribes from the static SceneController event so that it never calls PlayAnimations
        // on a destroyed controller.
        SceneController.OnLoadingLeafsOpen -= PlayAnimations;
        base.OnDestroy();
    }
    #endregion
}
