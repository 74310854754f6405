/*
 * Hour of Code certificate dialog. Opening it shows the background, animates the window in, shows
 * the badge 0.3 seconds later, and registers CloseWindow as an undo step. Each share or
 * certificate button first hides the window behind a parental lock. The outside page opens only
 * after unlock, and the window reopens both after unlock and when the lock is closed.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class HourOfCodeCertificateWindow : MonoBehaviour
{
	public const string APP_ID = "YOUR_FACEBOOK_APP_ID";
	public const string BOX_ISLAND_HOUR_OF_CODE_WEBSITE = "http://game-site.example/hourofcode";
	const string TWITTER_TEXT = "I’ve done an #HourOfCode with #BoxIsland! Have you? @puzzlegamehq";

	public MainMenuWindow ParentalLockWindow;
	public Animator CertificateWindow;
	public Animator CertificateBadge;

	Image _background;

	void Start()
	{
		_background = GetComponent<Image>();
	}

	public void FacebookButtonPressed()
	{
		OpenParentalLock(OpenFacebookPage);
	}

	static void OpenFacebookPage()
	{
		// Only the app id and link are joined in, without URL escaping.
		string url = "https://www.facebook.com/dialog/feed?" +
		             "app_id=" + APP_ID + "&" +
		             "link=" + BOX_ISLAND_HOUR_OF_CODE_WEBSITE;


		Application.OpenURL(url);
	}

	public void TwitterButtonPressed()
	{
		OpenParentalLock(OpenTwitterPage);
	}

	static void OpenTwitterPage()
	{
		// Text and URLs are escaped here because the tweet text contains spaces, '#' and '@'.
		string webSite = "http://twitter.com/intent/tweet?" +
		                 "text=" + WWW.EscapeURL(TWITTER_TEXT) + "&" +
		                 "url=" + WWW.EscapeURL(BOX_ISLAND_HOUR_OF_CODE_WEBSITE) + "&" +
		                 "related=studio_handle,puzzlegamehq&" +
		                 "lang=" + WWW.EscapeURL("en");

		// On Android the web intent is opened directly and the app scheme is not tried.
		if (Application.platform == RuntimePlatform.Android)
		{
			Application.OpenURL(webSite);
			return;
		}

		float timeBeforeOpen = Time.realtimeSinceStartup;
		Application.OpenURL("twitter://post?message=" + WWW.EscapeURL(TWITTER_TEXT));
		// If OpenURL for the app scheme returns within one second of real time, the app is treated
		// as not having opened and the web intent is opened too.
		if (Time.realtimeSinceStartup - timeBeforeOpen <= 1f)
		{
			Application.OpenURL(webSite);
		}
	}

	public void CertificateButtonPressed()
	{
		OpenParentalLock(() => Application.OpenURL("https://code.org/api/hour/finish"));
	}

	public void OpenWindow()
	{
		// Paired with RemoveUndo in CloseWindow, so the undo input closes this window.
		Managers.InputManager.PushUndo(CloseWindow);
		_background.enabled = true;
		CertificateWindow.SetBool("OnScreen", true);
		StartCoroutine(Utils.Wait(0.3f, () =>
		{
			CertificateBadge.SetTrigger("Show");
		}));
	}

	public void CloseWindow()
	{
		Managers.InputManager.RemoveUndo(CloseWindow);
		_background.enabled = false;
		CertificateWindow.SetBool("OnScreen", false);
	}

	/// <summary>
	/// Each call replaces both lock callbacks, so only the most recently requested action runs on
	/// unlock.
	/// </summary>
	void OpenParentalLock(Action authenticatedCallback)
	{
		CertificateWindow.SetBool("OnScreen", false);

		ParentalLockWindow.OpenWindow();

		var lockButton = ParentalLockWindow.GetComponentInChildren<ParentalLockButton>();
		lockButton.OnUnlockCallback = () =>
		{
			authenticatedCallback();
			OpenWindow();
		};

		ParentalLockWindow.OnCloseCallback = OpenWindow;
	}
}
