/*
 * The four compass directions, with None at 0 as the default.
 */
namespace Radiant.Boxes
{
    public enum Direction
    {
        None = 0,
        North = 1,
        South = 2,
        West = 3,
        East = 4
    }
}
