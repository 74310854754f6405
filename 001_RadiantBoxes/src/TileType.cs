/*
 * Floor tile kinds. EdgeTile (6) is listed before 5, so declaration order does not match the
 * numbers.
 */
namespace Radiant.Boxes
{
    public enum TileType
    {
        WhiteTile = 0,
        BlueTile=1,
        RedTile=2,
        YellowTile=3,
        GreenTile=4,
        EdgeTile=6,
        FallThroughDeathTrapTile=5,
        CollisionDeathTrapTile = 7,
    }
}
