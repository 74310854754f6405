/*
 * Decides what happens when this object moves onto a tile. A death tile sends it down the
 * death-trap path. Otherwise, stars on the tile are told the object is passing under them. An
 * occupant that is movable turns the move into a push, and any other case becomes a move into
 * empty space. Subclasses supply the push and the empty move. The default death path only records
 * this object as EnvironmentController's dying object, which the trap and edge tile triggers later
 * act on.
 */
using Radiant.Boxes;
using Radiant.Core;
using UnityEngine;

public abstract class AMovableObject<TBoardObject> : UnityBoardObject<TBoardObject>, IMovableObject
    where TBoardObject : ABoxesBoardObject
{
    public override bool IsMovable { get { return true; } }

    #region movement

    public void MoveToTile(Location location, Direction direction, float moveTime = 0)
    {
        Tile tile = UnityBoard.AllTiles[location];

        if (BoxesGameBoard.IsDeathTile(tile.Type))
        {
            MoveIntoDeathTrap(location, direction, moveTime);
            return;
        }

        var stars = tile.GetComponentsInChildren<BoardStar>();
        foreach (var star in stars)
        {
            star.ObjectMovingUnderStar(this);
        }

        UnityBoardObject occupyingObj = tile.OccupingBoardObject();
        if (occupyingObj)
        {
            if (occupyingObj.IsMovable)
            {
                PushMovableObject(occupyingObj as IMovableObject, location, direction, moveTime);
                return;
            }
            else
            {
                // After this warning the method does not return, so the object still moves into
                // the occupied tile through MoveIntoEmpty.
                Debug.LogWarning("Bumping into object that is not movable is not currently supported.");
            }
        }

        MoveIntoEmpty(location, direction, moveTime);
    }

    protected abstract void PushMovableObject(IMovableObject movableObject, Location location, Direction direction, float time);
    protected abstract void MoveIntoEmpty(Location location, Direction direction, float time);

    protected virtual void MoveIntoDeathTrap(Location location, Direction direction, float time)
    {
        EnvironmentController.DyingObject = this;
    }

    /// <summary>
    /// Steps one more tile past B along the line from A to B. For example, A at (2,3) and B at
    /// (3,3) give an increment of (1,0), so the result is (4,3).
    /// </summary>
    protected Location PushingToLocation(Location objACurrentLocation, Location objBCurrentLocation)
    {
        int incX = objBCurrentLocation.X - objACurrentLocation.X;
        int incY = objBCurrentLocation.Y - objACurrentLocation.Y;
        return new Location(objBCurrentLocation.X + incX, objBCurrentLocation.Y + incY);
    }

    public virtual void ShrinkAndDestroy(float startDelay, float duration)
    {
        iTween.ScaleTo(gameObject, iTween.Hash("x", 0, "y", 0, "z", 0, "time", duration, "delay", startDelay));
        // Destruction is timed at delay plus duration so that the scale-down finishes first.
        Destroy(gameObject, startDelay + duration);
    }

    #endregion
}
