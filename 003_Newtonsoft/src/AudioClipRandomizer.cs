/*
 * Holds clips assigned in the Inspector and returns one at random. If the array is empty, it
 * destroys itself in Awake.
 */
using UnityEngine;

public class AudioClipRandomizer : MonoBehaviour
{
    public AudioClip[] Clips; // Insert sound clips in Inspector

    public void Awake()
    {
        if (Clips.Length == 0)
        {
            Debug.LogWarning("Self destroying empty audio clip randomizer");
            Destroy(this);
        }
    }

    public AudioClip GetClip()
    {
        return Clips[Random.Range(0, Clips.Length)];
    }
}
