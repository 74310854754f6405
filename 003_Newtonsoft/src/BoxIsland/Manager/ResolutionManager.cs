/*
 * Lowers the screen resolution on high-density displays and restores it later, remembering the
 * original size between the two calls.
 */
using System;
using System.Linq;
using UnityEngine;

namespace BoxIsland.Manager
{
    public class ResolutionManager : IResolutionManager
    {
        const int TARGET_DPI = 200; // Half of the dpi of an iPad 2
        const float MAX_DOWN_SCALE_RATIO = 0.5f; // Max we cant down scale the display is half while resizing

        bool _isDownScaled = false;
        Resolution _originalResolution;

        private ResolutionManager()
        {
        }

        private static readonly ResolutionManager instance = new ResolutionManager();

        public static ResolutionManager Instance { get { return instance; } }

        public void DownScaleResolution()
        {
            if (_isDownScaled) { return; }
            try
            {
                // Recorded before the dpi check, but SetFullResolution only uses it once a
                // downscale has actually happened.
                _originalResolution = Screen.currentResolution;
                var r = _originalResolution;
                var dpi = Screen.dpi;
                if (dpi > TARGET_DPI)
                {
                    // At 264 dpi the ratio is 200/264 ≈ 0.758, so 2048×1536 becomes 1551×1163; at
                    // 400 dpi or above the ratio is clamped to 0.5.
                    float scale_ratio = Math.Max(TARGET_DPI / dpi, MAX_DOWN_SCALE_RATIO);
                    Resolution new_res = new Resolution() { height = (int)(scale_ratio * r.height), width = (int)(scale_ratio * r.width), refreshRate = r.refreshRate };
                    Screen.SetResolution(new_res.width, new_res.height, true);
                    _isDownScaled = true;
                }
            }
            catch (Exception e)
            {
                // Errors are logged and leave the flag unset, so a later call can try again.
                Debug.LogException(e);
            }
        }
        public void SetFullResolution()
        {
            if (!_isDownScaled) { return; }
            Screen.SetResolution(_originalResolution.width, _originalResolution.height, true);
            _isDownScaled = false;
        }
    }
}
