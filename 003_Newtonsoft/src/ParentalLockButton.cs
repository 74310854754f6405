/*
 * A press-and-hold gate. Holding for LockTime seconds closes Window, opens ParentsWindow if one is
 * set, runs OnUnlockCallback and hides the glow. Releasing the pointer or moving it off stops this
 * component's coroutines, which cancels a hold still in progress.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ParentalLockButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler {

    /// <summary>
    /// The number of seconds handed to Utils.Wait together with the unlock action.
    /// </summary>
    private const float LockTime = 2.5f;
    public MainMenuWindow Window;
    public MainMenuWindow ParentsWindow;
    public Image Glow;

    public Action OnUnlockCallback {
        get; set;
    }

    public void OnPointerDown(PointerEventData eventData) {
        StartCoroutine(Utils.Wait(LockTime, () => {
            SoundController.PlayButtonClick();
            Window.CloseWindow();
            if (ParentsWindow) {
                ParentsWindow.OpenWindow();
            }
            if (OnUnlockCallback != null) {
                OnUnlockCallback();
            }
            Glow.enabled = false;
        }));
    }

    public void OnPointerUp(PointerEventData eventData) {
        StopAllCoroutines();
    }

    public void OnPointerExit(PointerEventData eventData) {
        StopAllCoroutines();
    }
}
