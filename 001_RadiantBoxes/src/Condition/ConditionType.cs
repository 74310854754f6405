/*
 * Names the tile-colour conditions; None, at 0, is the default.
 */
namespace Radiant.Boxes.Condition
{
    public enum ConditionType
    {
        None,
        OnBlueTile,
        OnGreenTile,
        OnRedTile,
        OnYellowTile
    }
}
