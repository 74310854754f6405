/*
 * Estimates the frame rate in half-second windows and keeps the last 20 samples in a ring buffer.
 * Once all 20 are filled, it averages them and reports the average to the DownloadController. An
 * average under 15 switches the current environment to a downscaled resolution.
 */
using UnityEngine;

public class EnvironmentFPS : MonoBehaviour
{
    private const int N = 20;
    int _frames = 0;
    float _timeleft;
    int index = 0;
    int[] mesurements = new int[N];
    DownloadController _downloadController;

    void Start()
    {
        _downloadController = SceneController.Instance.GetComponent<DownloadController>();
    }
    
    public void Update()
    {
        _timeleft -= Time.deltaTime;
        _frames++;
        if (_timeleft <= 0.0)
        {
            // Frames counted in half a second, times two, gives frames per second: 12 frames gives
            // 24 fps.
            mesurements[index] = _frames*2;
            index= (index+1)%N;
            _timeleft = 0.5f;
            _frames = 0;
            float mesurement = 0;
            float mesurementsTaken = N;
            for (int i = 0; i < N; i++)
            {
                var mesure = mesurements[i];
                // A zero slot has not been filled yet, so it is left out of the divisor.
                if (mesure == 0) --mesurementsTaken;
                mesurement += mesurements[i];
            }
            mesurement /= mesurementsTaken;
            if (mesurementsTaken == N)
            {
                if (mesurement < 15f)
                {
                    Managers.SettingsManager.SetIsDownScaleResoultionFor(EnvironmentController.CurrentEnvironment, true);
                    Managers.ResolutionManager.DownScaleResolution();
                }
                _downloadController._lastFpsMesurement = mesurement;
            }
        }
    }

}
