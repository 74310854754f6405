/*
 * A parents' menu window whose buttons open social pages, the store listing, the policy pages, the
 * credits roll and the subscribe window. The credits and subscribe paths close this window as part
 * of the switch.
 */
using UnityEngine;

public class ParentsWindow : MainMenuWindow {

    public CreditsRoll Credits;

    public MainMenuWindow SubscribeWindow;

    #region Social button calls

    public const string GOOGLE_APP_ID = "com.example.boxisland";
    public const string IOS_APP_ID = "000000000";

    public void OpenFacebookPage() {
        Application.OpenURL("https://www.facebook.com/000000000000000");
    }

    public void OpenTwitterPage() {
        Application.OpenURL("https://twitter.com/examplegame");
    }

    public void OpenAppListing() {
        // The market scheme asks Android to open the store app at this package's listing.
        Application.OpenURL("market://details?id=" + GOOGLE_APP_ID);
    }

    public void OpenPrivacyPolicy() {
        Application.OpenURL("http://studio.example/privacy");
    }

    public void OpenEULA() {
        Application.OpenURL("http://studio.example/eula/android");
    }

    public void PlayCredits() {
        SoundController.PlaySong(SoundController.SongType.Menu);
        Credits.gameObject.SetActive(true);
        Credits.ResetCredits();
        Credits.StartScroll(OnCreditsClose);
        CloseWindow();
    }

    public void OnCreditsClose() {
        SoundController.PlaySong(SoundController.SongType.Menu);
    }

    /// <summary>
    /// Closing first removes this window's undo entry before the subscribe window pushes its own,
    /// so the back action then closes the subscribe window.
    /// </summary>
    public void OpenSubscribeWindow() {
        CloseWindow();
        SubscribeWindow.OpenWindow();
    }

    #endregion
}
