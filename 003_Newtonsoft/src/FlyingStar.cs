/*
 * Animates a single star from a level button to a star gate's target spot. The star fades in over
 * 0.15 seconds, then moves and spins for 0.25 seconds. When iTween calls OnComplete, the star
 * resets and the callback runs.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FlyingStar : MonoBehaviour
{
    public const float STAR_FLY_TIME = 0.25f;
    public const float STAR_FADEIN_TIME = 0.15f;
    /// <summary>
    /// Equals the fade-in plus the flight time, 0.15 + 0.25.
    /// </summary>
    public const float STAR_ANIMATION_TIME = 0.4f;

    private Action _onComplete;
    private Vector3 _rectCenter;
    private Canvas _canvas;

    public RectTransform Movable;
    public Image Star;

    private void Awake() {
        _canvas = GetComponentInParent<Canvas>();
        // Half the rect size, used to offset the resting position.
        _rectCenter = new Vector3(Movable.rect.width, Movable.rect.height) / 2;
    }

    public void FlyTo(StarGateWayPoint gate, ILevelButton button, float delay, Action onComplete = null) {
        StartCoroutine(Utils.Wait(delay, () => {
            FlyTo(gate, button, onComplete);
        }));
    }

    private void FlyTo(StarGateWayPoint gate, ILevelButton button, Action onComplete = null) {
        Reset();
        _onComplete = onComplete;

        // Placing the star at the button's local origin and then reparenting with
        // worldPositionStays keeps its position on screen, so the tween to local zero ends on
        // FlyToPlace.
        Movable.SetParent(button.RectTransform);
        Movable.localPosition = Vector3.zero;
        Movable.SetParent(gate.FlyToPlace, true);

        iTween.MoveTo(Movable.gameObject, iTween.Hash("position", Vector3.zero, "time", STAR_FLY_TIME, "easetype", iTween.EaseType.easeInCubic, "oncomplete", "OnComplete", "oncompletetarget", gameObject, "islocal", true, "delay", STAR_FADEIN_TIME));

        iTween.RotateAdd(Star.gameObject, iTween.Hash("z", 360, "easetype", iTween.EaseType.linear, "time", STAR_FLY_TIME, "delay", STAR_FADEIN_TIME));
        iTween.FadeTo(Star.gameObject, iTween.Hash("time", STAR_FADEIN_TIME, "alpha", 1f, "easetype", iTween.EaseType.linear));
    }

    private void Reset() {
        // Stops running tweens, moves the star back under this object, and hides it with alpha 0,
        // ready for the next flight.
        iTween.Stop(gameObject);
        _onComplete = null;
        Movable.SetParent(transform);
        Movable.localEulerAngles = Vector3.zero;
        Movable.localPosition = -_rectCenter;
        var color = Star.color;
        color.a = 0f;
        Star.color = color;
    }

    public void OnComplete() {
        // The callback is copied first because Reset clears _onComplete.
        var complete = _onComplete;
        Reset();
        if (complete != null) complete();
    }
}
