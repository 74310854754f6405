using UnityEngine;

/// <summary>
/// World map for the Hour of Code levels of the chosen age: no gates or stories. After the last
/// level is won it opens the certificate window.
/// </summary>
public sealed class HourOfCodeWorldMap : AWorldMapController
{
    /// <summary>
    /// Set when the last level was won; the map opens the certificate window on its next
    /// animations and clears it.
    /// </summary>
    public static bool OpenHourOfCodeCertificateWindow { get; set; }

    public HourOfCodeCertificateWindow CertificateWindow;

    protected override ILevelButton SetupWorldMapLevels()
    {
        if (LevelButtons.Length == 0)
        {
            Debug.Log("Levels could not be found in scene.");
            return null;
        }

        Managers.UserProfileManager.SelectedLevel = Mathf.Min(Managers.UserProfileManager.SelectedLevel, MaxReachableLevel);
        // SelectedLevel is 1-based.
        var selectedLevelButton = LevelButtons[Managers.UserProfileManager.SelectedLevel - 1];
        PlayerCharacter.transform.position = selectedLevelButton.CharacterAnchor.position;
        UpdateScrollRectPosition(_worldMapScrollRect.GetCenterVectorForItem(selectedLevelButton.RectTransform).y);
        // Selection waits until PlayAnimations runs.
        _isPlayingAnimations = true;
        return selectedLevelButton;
    }

    /// <summary>
    /// Opens the certificate if flagged, then steps on to the next level after a win.
    /// </summary>
    protected override void PlayAnimations()
    {
        if (OpenHourOfCodeCertificateWindow)
        {
            OpenHourOfCodeCertificateWindow = false;
            CertificateWindow.OpenWindow();
        }

        _isPlayingAnimations = false;
        // The last level unlocks one past the buttons, so the jump stays within them.
        var selected = Managers.UserProfileManager.SelectedLevel;
        if (Managers.UserProfileManager.JumpToNextLevel && selected < Mathf.Min(MaxReachableLevel, LevelButtons.Length))
        {
            Managers.UserProfileManager.JumpToNextLevel = false;
            SetSelectedLevel(LevelButtons[selected]);
        }
        else
        {
            CenterOn(SelectedLevel.RectTransform);
        }
    }
}
