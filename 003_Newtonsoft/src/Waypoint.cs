using UnityEngine;

/// <summary>
/// A point on the world-map path that leads to a level button. A plain waypoint can always be
/// crossed; its kinds (gates, story points) block the path until they open.
/// </summary>
public class Waypoint : MonoBehaviour
{
    public GameObject Glow;

    /// <summary>
    /// Set by the map for the waypoints on the part of the path the player can reach.
    /// </summary>
    public bool Interactable { get; set; }

    public virtual bool CanMoveOver()
    {
        return true;
    }

    public void ShowGlow()
    {
        Glow.SetActive(true);
    }
}
