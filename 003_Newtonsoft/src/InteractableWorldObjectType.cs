/// <summary>
/// Names the interactable world particle kinds: lava or water.
/// </summary>
public enum InteractableWorldObjectType
{
	InteractableLavaParticle,
	InteractableWaterParticle
}
