/*
 * Keeps child fish animators frozen and, every 3 to 6 seconds, makes one random fish play its jump
 * from the start. The fish is mirrored at random, and the loop reschedules itself without end.
 */
using System;
using UnityEngine;

public class FishController : MonoBehaviour
{
    private Animator[] _fishAnimators;

    void Start () {
        _fishAnimators = GetComponentsInChildren<Animator>();
        foreach (var fish in _fishAnimators) {
            fish.speed = 0f;
        }
        PlayFish();
    }

    private void PlayFish() {
        StartCoroutine(Utils.Wait(UnityEngine.Random.Range(3f, 6f), () => {
            var fish = _fishAnimators[UnityEngine.Random.Range(0, _fishAnimators.Length)];
            // Range(0, 2) yields 0 or 1, so each fish faces either way half the time.
            if (UnityEngine.Random.Range(0, 2) != 0) {
                fish.gameObject.transform.localScale = new Vector2(-1, 1);
            }
            else {
                fish.gameObject.transform.localScale = new Vector2(1, 1);
            }
            fish.speed = 1f;
            fish.Play("FishJump", -1, 0f);
            PlayFish();
        }));
    }
}
