/*
 * Describes a board object that moves to a tile in a given direction, may kill the hero and can
 * shrink and be destroyed after a delay.
 */
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;

public interface IMovableObject
{
    bool KillsHero { get; }

    BoardObjectType Type { get; }

    void MoveToTile(Location location, Direction direction, float moveTime = 0);

    void ShrinkAndDestroy (float startDelay, float duration);
}
