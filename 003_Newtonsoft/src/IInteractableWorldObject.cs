/*
 * A world object that reacts to a touch raycast hit with the touch's pressure.
 */
using UnityEngine;

public interface IInteractableWorldObject
{
    void Interact(RaycastHit hit, float touchPressure);
}
