/*
 * Applies a manipulation to a tile and returns the resulting TileChanges; the manipulator can also
 * be selected.
 */
using Radiant.Boxes;
using Radiant.Core;
using Radiant.Boxes.Parser;

public interface IManipulator
{
    TileChanges Manipulate(Tile tile);
    void Select();
}
