/*
 * Places a line-of-sight enemy on whichever tile the editor hands to this tool, using the
 * currently chosen facing direction and vision length. The direction toggles write the facing
 * direction, and selecting the tool expands its UI panel.
 */
using Radiant.Boxes;
using UnityEngine;
using UnityEngine.UI;

public class LevelEditorLineOfSigthtEnemyPlacer : TileManipulator
{
    private const float EXPANDED_HEIGHT = 125f;
    private const float COLLAPSED_HEIGHT = 40f;

    /// <summary>
    /// Starts as North in Awake and changes only when a direction toggle reports true.
    /// </summary>
    private Direction _visionDirection;

    private LayoutElement _layoutElement;

    public float VisionLength { get; set; }

    void Awake()
    {
        _visionDirection = Direction.North;
        VisionLength = 2;
        _layoutElement = GetComponent<LayoutElement>();
    }

    public override TileChanges Manipulate(Tile tile)
    {
        // Each call builds a new enemy from the current settings; the int cast truncates the
        // length, so 2.7 becomes 2.
        return new TileChanges
        {
            PlacingBoardObject = true,
            BoardObject = new LineOfSightEnemy((int)VisionLength, _visionDirection)
        };
    }

    public void SetDirectionNorth(bool isSelected)
    {
        // Ignoring false keeps a toggle being switched off from overwriting the direction another
        // toggle just set.
        if (isSelected)
        {
            _visionDirection = Direction.North;
        }
    }

    public void SetDirectionSouth(bool isSelected)
    {
        if (isSelected)
        {
            _visionDirection = Direction.South;
        }
    }

    public void SetDirectionEast(bool isSelected)
    {
        if (isSelected)
        {
            _visionDirection = Direction.East;
        }
    }

    public void SetDirectionWest(bool isSelected)
    {
        if (isSelected)
        {
            _visionDirection = Direction.West;
        }
    }

    public override void Select()
    {
        base.Select();
        ToggleValueChanged(true);
    }

    public void ToggleValueChanged(bool value)
    {
        // True sets the preferred height to 125 and false sets it to 40.
        _layoutElement.preferredHeight = value ? EXPANDED_HEIGHT : COLLAPSED_HEIGHT;
    }
}
