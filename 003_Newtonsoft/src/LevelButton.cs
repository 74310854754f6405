using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Implicit values follow declaration order; green is 0 and the default.
/// </summary>
public enum LevelButtonColor {green, red, blue}

/// <summary>
/// locked is 0, so an unassigned state reads as locked.
/// </summary>
public enum LevelButtonState {locked, unlocked, selected}

/// <summary>
/// A level on the world map. Its background shows its state and stars; pressing it selects its
/// level, and pressing the selected one plays it. Levels past MaxReachableLevel stay locked.
/// </summary>
public class LevelButton : MonoBehaviour, ILevelButton, IPointerClickHandler
{
    #region Editor
    [SerializeField] private int _levelNumber;
    [SerializeField] private LevelButtonColor _color;
    [SerializeField] private RectTransform _characterAnchor;
    /// <summary>
    /// In order along the path from the previous level to this one.
    /// </summary>
    [SerializeField] private Waypoint[] _waypoints;
    public Sprite LockedBackground;
    #endregion

    #region Fields
    private AWorldMapController _map;
    private LevelButtonState _state;
    private Image _background;
    #endregion

    #region Properties
    public int LevelNumber { get { return _levelNumber; } }
    public RectTransform RectTransform { get { return (RectTransform)transform; } }
    public RectTransform CharacterAnchor { get { return _characterAnchor; } }
    public IEnumerable<Waypoint> Waypoints { get { return _waypoints; } }

    /// <summary>
    /// Partly inside the map's view counts as visible.
    /// </summary>
    public bool VisibleOnScreen
    {
        get { return Utils.Intersects(RectTransform, (RectTransform)_map.transform, (RectTransform)_map.transform); }
    }

    public LevelButtonState State
    {
        get { return _state; }
        set
        {
            _state = value;
            UpdateBackground();
        }
    }

    public LevelButtonColor Color
    {
        get { return _color; }
        set
        {
            _color = value;
            UpdateBackground();
        }
    }
    #endregion

    #region Methods
    private void Awake()
    {
        _background = GetComponent<Image>();
    }

    /// <summary>
    /// Called by the map once it has chosen its selected level.
    /// </summary>
    public void SetLevelManager(AWorldMapController map)
    {
        _map = map;
        if (ReferenceEquals(map.SelectedLevel, this))
        {
            State = LevelButtonState.selected;
        }
        else
        {
            State = LevelNumber <= map.MaxReachableLevel ? LevelButtonState.unlocked : LevelButtonState.locked;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        switch (State)
        {
            case LevelButtonState.unlocked:
                SoundController.PlayButtonClick();
                _map.SetSelectedLevel(this);
                break;
            case LevelButtonState.selected:
                _map.PlayCurrent();
                break;
        }
    }

    private void UpdateBackground()
    {
        var sprite = _map.GetLevelButtonBackground(_state, Managers.UserProfileManager.GetStarsForLevel(LevelNumber), _color);
        _background.sprite = sprite != null ? sprite : LockedBackground;
    }
    #endregion
}
