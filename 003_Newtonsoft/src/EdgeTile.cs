/*
 * An edge tile whose role depends on the environment. Outside ForestDark both flags stay false, so
 * every edge acts as a fall-through with fluid touch particles. In ForestDark, SetupEdgeTile hides
 * the rows just above and below the board and marks the bottom row as the water exception. It
 * makes every other edge tile a visible collision wall with its collider on. The trigger then
 * crushes a dying object on walls and drops it through elsewhere, passing the water flag to the
 * sound.
 */
using Radiant.Boxes;
using UnityEngine;

public class EdgeTile : Tile, IInteractableWorldObject
{
    private bool IsCollisionTile;
    private bool IsWaterException;

    public void Interact(RaycastHit hit, float touchPressure)
    {
        if (IsCollisionTile)
            return;

        EnvironmentController.SpawnFluidParticles(hit, touchPressure);
    }

    public void SetupEdgeTile()
    {
        if (EnvironmentController.CurrentEnvironment == EnvironmentType.ForestDark)
        {
            var boardHeight = GameController.GameBoard.BoardHeight;
            var activeTile = GetActiveTile();

            // These are the rows just outside the board. Y == -1 lies below row 0, and Y ==
            // boardHeight lies above the last row; with a height of 8 that is row 8.
            if (Location.Y == boardHeight || Location.Y == -1)
            {
                activeTile.SetActive(false);

                // Only the bottom edge row is flagged as the water exception for the fall sound.
                IsWaterException = Location.Y == -1;
            }
            else
            {
                IsCollisionTile = true;
                activeTile.SetActive(true);

                var boxCollider = GetComponent<BoxCollider>();
                // Side walls keep their collider on, so this tile's own trigger crushes what is
                // pushed into them.
                boxCollider.enabled = true;
            }
        }
    }

    protected override void OnTriggerEnter(Collider other)
    {
        IMovableObject movableObject = other.GetComponentInParent<UnityBoardObject>() as IMovableObject;
        
        if (!EnvironmentController.IsDyingObject(movableObject))
            return;

        if (IsCollisionTile)
        {
            // Disabling the entering collider keeps it from triggering again while it shrinks.
            other.enabled = false;

            movableObject.ShrinkAndDestroy(COLLISION_SHRINK_DELAY, COLLISION_SHRINK_TIME);

            EnvironmentController.PlayCollisionTrapSound(movableObject.Type);
            EnvironmentController.PlayCollisionTrapParticles(transform.position);
            Punch();
        }
        else
        {
            EnvironmentController.PlayFallThroughTrapSound(movableObject.Type, IsWaterException);
            EnvironmentController.PlayFallThroughTrapParticles(transform.position);
            movableObject.ShrinkAndDestroy(FALL_SHRINK_DELAY, FALL_SHRINK_TIME);
        }

        EnvironmentController.DyingObject = null;
    }
}
