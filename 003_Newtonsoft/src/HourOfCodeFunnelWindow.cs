/*
 * Window that sends the player to the full game's Google Play listing behind a parental lock.
 * After unlock it logs whether the window was reached through the corner button, opens the store
 * link, and shows itself again.
 */
using System;
using UnityEngine;

public class HourOfCodeFunnelWindow : MonoBehaviour
{
	public const string BOX_ISLAND_EPIC_CODING_ADVENTURE_APPID = "YOUR_APP_STORE_APP_ID";
	public const string BOX_ISLAND_EPIC_CODING_ADVENTURE_GOOGLE_APPID = "YOUR_GOOGLE_PLAY_APP_ID";

	public MainMenuWindow ParentalLockWindow;
	public RectTransform Content;
	public Animator EnterScreenAnimator;

	/// <summary>
	/// Set by OpenedByCorenerButton and reported to FunnelUsed on each unlock; it is not cleared
	/// afterwards.
	/// </summary>
	bool _usedCornerButton;

	public void CloseWindow()
	{
		EnterScreenAnimator.SetBool("OnScreen", false);
	}

	public void OpenWindow()
	{
		EnterScreenAnimator.SetBool("OnScreen", true);
	}

	public void OpenedByCorenerButton()
	{
		_usedCornerButton = true;
	}

	public void GetFullVersion()
	{
		OpenParentalLock(() =>
		{
			Application.OpenURL("market://details?id=" + BOX_ISLAND_EPIC_CODING_ADVENTURE_GOOGLE_APPID);
        });
	}

	void OpenParentalLock(Action openLinkCallBack)
	{
		CloseWindow();

		ParentalLockWindow.OpenWindow();

		var lockButton = ParentalLockWindow.GetComponentInChildren<ParentalLockButton>();
		lockButton.OnUnlockCallback = () =>
		{
			Managers.EventManager.FunnelUsed(_usedCornerButton);

			openLinkCallBack();

			OpenWindow();
		};

		// Closing the lock without unlocking also brings this window back.
		ParentalLockWindow.OnCloseCallback = OpenWindow;
	}
}
