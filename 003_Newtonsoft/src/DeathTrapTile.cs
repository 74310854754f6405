/*
 * A trap tile that finishes off whichever object EnvironmentController has marked as dying. A
 * fall-through trap plays particles (except in ForestDark) and a sound, then shrinks the object. A
 * collision trap disables the collider, shrinks the object, plays sound and particles, and punches
 * the tile. Touching a fall-through trap outside ForestDark spawns fluid particles.
 */
using Radiant.Boxes;
using UnityEngine;

internal class DeathTrapTile : Tile, IInteractableWorldObject
{
    public void Interact(RaycastHit hit, float touchPressure)
    {
        if (Type != TileType.FallThroughDeathTrapTile || EnvironmentController.CurrentEnvironment == EnvironmentType.ForestDark)
            return;

        EnvironmentController.SpawnFluidParticles(hit, touchPressure);
    }

    protected override void OnTriggerEnter(Collider other)
    {
        IMovableObject movableObject = other.GetComponentInParent<UnityBoardObject>() as IMovableObject;

        // Objects merely passing over the tile are ignored; only the marked dying object is
        // handled.
        if (!EnvironmentController.IsDyingObject(movableObject))
            return;

        if (Type == TileType.FallThroughDeathTrapTile)
        {
            if (EnvironmentController.CurrentEnvironment != EnvironmentType.ForestDark)
                EnvironmentController.PlayFallThroughTrapParticles(transform.position);

            EnvironmentController.PlayFallThroughTrapSound(movableObject.Type, false);
            movableObject.ShrinkAndDestroy(FALL_SHRINK_DELAY, FALL_SHRINK_TIME);
        }
        else if (Type == TileType.CollisionDeathTrapTile)
        {
            // Turning off the entering collider stops it from firing further triggers while it
            // shrinks.
            other.enabled = false;
            movableObject.ShrinkAndDestroy(COLLISION_SHRINK_DELAY, COLLISION_SHRINK_TIME);

            EnvironmentController.PlayCollisionTrapSound(movableObject.Type);
            EnvironmentController.PlayCollisionTrapParticles(transform.position);
            Punch();
        }

        // Cleared after either branch, and also for tile types that match neither branch.
        EnvironmentController.DyingObject = null;
    }
}
