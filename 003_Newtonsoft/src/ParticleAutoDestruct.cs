/*
 * Each time it is enabled, removes its object after the particle system's duration: it destroys
 * the object, or only deactivates it when OnlyDeactivate is set.
 */
using UnityEngine;
using System.Collections;


[RequireComponent(typeof(ParticleSystem))]
public class ParticleAutoDestruct : MonoBehaviour
{
    public bool OnlyDeactivate;

    void OnEnable()
    {
        var pSystem = GetComponent<ParticleSystem>();

        if (OnlyDeactivate)
        {
            StartCoroutine(Deactivate(pSystem.duration));
        }
        else
        {
            Destroy(gameObject, pSystem.duration);
        }
    }

    IEnumerator Deactivate(float sec)
    {
        yield return new WaitForSeconds(sec);
        // Deactivating instead of destroying means a later re-enable runs OnEnable again and
        // restarts the timer.
        gameObject.SetActive(false);
    }
}
