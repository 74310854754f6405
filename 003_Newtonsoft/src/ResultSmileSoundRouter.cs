/*
 * Plays the smile sound and its voice together, or the Hiro entry sound, through the assigned
 * AudioEmitters.
 */
using UnityEngine;

public class ResultSmileSoundRouter : MonoBehaviour {

    public AudioEmitter ResultSmileSound;
    public AudioEmitter ResultSmileVoiceSound;

    public AudioEmitter HiroEnterSound;

    public void PlaySmileSound()
    {
        ResultSmileSound.Play();
        ResultSmileVoiceSound.Play();
    }

    public void PlayHiroEnterSound()
    {
        HiroEnterSound.Play();
    }
}
