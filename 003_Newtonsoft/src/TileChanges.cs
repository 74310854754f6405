/*
 * Describes one tile edit: either a tile type to set or a board object to place. Flags mark hero,
 * victory and star placements. Each factory sets only its own fields and leaves the rest at their
 * defaults.
 */
using Radiant.Boxes;
using UnityEngine;

public struct TileChanges
{
    public TileType TileType { get; set; }

    public ABoxesBoardObject BoardObject { get; set; }

    public bool PlacingBoardObject { get; set; }

    public bool PlacingHero { get; set; }

    public bool PlacingVictoryObject { get; set; }

    public bool PlacingStarObject { get; set; }

    public static TileChanges PlacingObject(ABoxesBoardObject BoardObject)
    {
        // A null object is allowed; the manipulator passes null for BoardObjectType.None.
        return new TileChanges() { PlacingBoardObject = true, BoardObject = BoardObject, PlacingHero = false };
    }

    public static TileChanges PlaceVictoryObject()
    {
        return new TileChanges() { PlacingBoardObject = true, PlacingVictoryObject = true, PlacingHero = false };
    }

    public static TileChanges PlaceStarObject()
    {
        return new TileChanges() { PlacingBoardObject = true, PlacingStarObject = true, PlacingHero = false };
    }

    public static TileChanges PlacingTile(TileType tileType)
    {
        // PlacingBoardObject is false here, so callers read TileType rather than the object
        // fields.
        return new TileChanges() { PlacingBoardObject = false, TileType = tileType, PlacingHero = false };
    }
}
