/*
 * Responds to a touch by passing the raycast hit and the pressure to
 * EnvironmentController.SpawnFluidParticles.
 */
using UnityEngine;

public class InteractableFluid : MonoBehaviour, IInteractableWorldObject 
{
    public void Interact(RaycastHit hit, float touchPressure)
    {
        EnvironmentController.SpawnFluidParticles(hit, touchPressure);
    }        
}
