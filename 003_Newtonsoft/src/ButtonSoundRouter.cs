/*
 * Wraps SoundController's two static button-click sounds in instance methods on a MonoBehaviour.
 */
using UnityEngine;

public class ButtonSoundRouter : MonoBehaviour
{
    public void PlayButtonClick()
    {
        SoundController.PlayButtonClick();
    }

    public void PlayPlayButtonClick()
    {
        SoundController.PlayPlayButtonClick();
    }
}
