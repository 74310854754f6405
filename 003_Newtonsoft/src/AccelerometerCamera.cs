/*
 * After a five-second delay, records a band of 0.03 either side of the camera's starting rotation
 * x component. From then on, each frame tilts the camera within that band from the device's
 * acceleration z, smoothed with iTween.FloatUpdate.
 */
using System.Collections;
using UnityEngine;

public class AccelerometerCamera : MonoBehaviour
{
    private const float MAX_ROTATION = 0.03f;

    private float MaxX;
    private float MinX;
    private bool isPlaying = false;

    private IEnumerator Start()
    {
        yield return new WaitForSeconds(5);
        var rotation = transform.rotation;
        MaxX = rotation.x + MAX_ROTATION;
        MinX = rotation.x - MAX_ROTATION;
        isPlaying = true;
    }

    private void Update()
    {
        if (!isPlaying) return;

        var accelerometerInput = Input.acceleration;

        // An acceleration z of -1 maps to MaxX, +1 maps to MinX, and 0 maps to the midpoint.
        var angle = Mathf.Lerp(MaxX, MinX, (1f + accelerometerInput.z) / 2f);

        var rotation = transform.rotation;
        angle = iTween.FloatUpdate(rotation.x, angle, 1.5f);

        transform.rotation = new Quaternion(angle, rotation.y, rotation.z, rotation.w);
    }
}
