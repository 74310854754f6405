/*
 * Plays a clip by spawning a copy of this emitter at a world position, either from a LeanPool pool
 * or through Instantiate. When a non-looping clip ends, the copy is despawned or destroyed. The
 * clip property picks either a random clip or the first one. Stop despawns or destroys the object
 * it is called on, using the same pool rule as Play.
 */
using Lean;
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioEmitter : MonoBehaviour
{
    public bool Random = false;
    public enum SpawnType { Instance, Pool, SurviveBetweenScenes }
    public SpawnType Type;
    public bool IgnorePause = false;
    public AudioClip[] clips;

    [HideInInspector]
    public bool original = true;

    void Awake()
    {
        original = false;
    }


    public AudioClip clip
    {
        get
        {
            // An empty array gives null, which makes Play log a warning and return null. Otherwise
            // this returns a random clip when Random is set, or else the first clip.
            return clips.Length > 0 ? Random ? clips[UnityEngine.Random.Range(0, clips.Length)] : clips[0] : null;
        }
    }

    /// <summary>
    /// Play sound
    /// </summary>
    /// <returns>returns itself</returns>
    public AudioEmitter Play()
    {
        return Play(0);
    }

    public AudioEmitter Play(int clipIndex)
    {
        // Uses the position of the AudioListener under the main camera, so the sound plays at the
        // listener.
        return Play(Camera.main.GetComponentInChildren<AudioListener>().transform.position, clipIndex);
    }

    public AudioEmitter Play(Vector3 position,int clipIndex = 0)
    {
        if (clip == null)
        {
            Debug.LogWarning("Audio Clip for " + name + " is empty.", this);
            return null;
        }
        AudioEmitter newInstance;

        if (Type == SpawnType.Pool)
        {
            newInstance = LeanPool.Spawn(this, position, Quaternion.identity);
        }
        else
        {
            newInstance = Instantiate(this, position, Quaternion.identity);
        }

        if (Type == SpawnType.SurviveBetweenScenes)
        {
            DontDestroyOnLoad(newInstance.gameObject);
        }

        var audioSource = GetAudioSource(newInstance);
        audioSource.ignoreListenerPause = IgnorePause;
        // Index 0 goes through the clip property, so the clip may be random. Other indices wrap
        // around: with three clips, index 5 picks clips[2].
        audioSource.clip = clipIndex == 0 ? clip : clips[clipIndex % clips.Length];
        audioSource.Play();

        // A looping source keeps playing until Stop is called. Any other source is despawned or
        // destroyed once the clip's length has passed.
        if (!audioSource.loop)
            Utils.Wait(newInstance, audioSource.clip.length, () =>
                {
                    if (Type == SpawnType.Pool)
                    {
                        LeanPool.Despawn(newInstance, 0);
                    }
                    else
                    {
                        Destroy(newInstance.gameObject);
                    }
                }
            );
        return newInstance;
    }

    private AudioSource GetAudioSource(AudioEmitter newInstance)
    {
        return newInstance.GetComponent<AudioSource>()??newInstance.gameObject.AddComponent<AudioSource>();
    }

    /// <summary>
    /// Stops sound
    /// </summary>
    public void Stop()
    {
        if (Type == SpawnType.Pool)
        {
            LeanPool.Despawn(gameObject, 0);
        }
        else
        {
            Destroy(gameObject);
        }
    }


}
