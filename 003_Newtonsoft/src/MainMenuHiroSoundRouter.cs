/*
 * Exposes burp and yawn playback as parameterless methods, each playing its assigned AudioEmitter.
 */
using UnityEngine;

public class MainMenuHiroSoundRouter: MonoBehaviour {

    public AudioEmitter BurpSound;
    public AudioEmitter YawnSound;

    public void PlayBurpSound(){
        BurpSound.Play();
    }

    public void PlayYawnSound(){
        YawnSound.Play();
    }
}
