/*
 * Runs the in-app purchase menu window. Awake maps the child tier buttons by tier, subscribes to
 * the static purchase and restore events of the IAP controller, and chooses between the trailer
 * video and a static image. Opening the window preselects Tier3 and either fills in prices or
 * starts store initialization and checks it once after a wait. Buying and restoring both pass
 * through the parental lock window, whose unlock callback shows a connecting message and calls the
 * purchaser. The result handlers compare the current unlocked tier with _lastTier to tell whether
 * anything was gained, then show a message and may load the world map after a delay.
 */
using System.Linq;
using MMT;
using UnityEngine;
using UnityEngine.UI;

public class IAPWindow : MainMenuWindow
{
	private enum IAPError
	{
		NetworkError
	}

	/// <summary>
	/// Seconds a result message stays visible before the world map loads.
	/// </summary>
	private const float MESSAGE_READ_DELAY = 2f;

	/// <summary>
	/// Seconds WaitForInit waits before its single check of whether the store has initialized.
	/// </summary>
	private const float MAX_WAIT_FOR_INIT = 5f;

	private BoxIsland.IAP.IAPController _purchaser;

	private GraphicRaycaster _raycaster;

	/// <summary>
	/// Unlocked tier recorded when a purchase or restore starts, so the handlers can compare it
	/// with the current tier.
	/// </summary>
	private IAPLevelTier _lastTier;

	public MainMenuWindow ParentalLockWindow;

	public IAPOverlay MessageOverlay;

	public Image DoorHighlightBackground;

	[Header("Trailer")]
	public MobileMovieTexture Trailer;

	public Image StaticTrailerImage;

	/// <summary>
	/// Keyed by each child button's Tier; ToDictionary throws if two children share a tier, and the
	/// Tier1 to Tier3 lookups throw if one is missing.
	/// </summary>
	private System.Collections.Generic.Dictionary<IAPLevelTier, IAPTierButton> _tierButtons;

	private void OnPurchaseComplete(IAPLevelTier tier)
	{
		UpdatePrices();
		if (!Managers.SettingsManager.RegisteredEmails.Any())
		{
			MessageOverlay.ShowPurchasedAndEmailCollection();
			MessageOverlay.ExitButton.SetActive(true);
			Button exitButton = MessageOverlay.ExitButton.GetComponent<Button>();
			// Clearing old listeners keeps a later purchase from stacking a second world-map
			// handler on the same button.
			exitButton.onClick.RemoveAllListeners();
			exitButton.onClick.AddListener(delegate
			{
				SoundController.PlayButtonClick();
				SceneController.LoadWorldMap();
			});
			EmailWindow emailWindow = MessageOverlay.PurchaseWithEmail.GetComponent<EmailWindow>();
			// Once an email is submitted, the world map loads after the read delay; the exit
			// button loads it at once.
			emailWindow.OnSuccess = delegate
			{
				StartCoroutine(Utils.Wait(MESSAGE_READ_DELAY, SceneController.LoadWorldMap));
			};
		}
		else
		{
			MessageOverlay.ShowPurchased();
			StartCoroutine(Utils.Wait(MESSAGE_READ_DELAY, SceneController.LoadWorldMap));
		}
	}

	private void OnPurchaseFailed(IAPLevelTier tier, BoxIsland.IAP.PurchaseError error)
	{
		// If the unlocked tier changed anyway, the failure is handled like a restore: a restored
		// message, then the world map.
		if (_lastTier != Managers.SettingsManager.UnlockedTier)
		{
			MessageOverlay.ShowRestored();
			StartCoroutine(Utils.Wait(MESSAGE_READ_DELAY, SceneController.LoadWorldMap));
			return;
		}
		switch (error)
		{
		case BoxIsland.IAP.PurchaseError.UserCancelled:
			MessageOverlay.ShowPaymentCanceled();
			break;
		case BoxIsland.IAP.PurchaseError.PaymentDeclined:
			MessageOverlay.ShowPaymentDeclined();
			break;
		case BoxIsland.IAP.PurchaseError.AlreadyPurchased:
			MessageOverlay.ShowAlreadyPurchased();
			break;
		// Any error not listed above, including unknown values, is shown as a network error.
		default:
			MessageOverlay.ShowNetworkError();
			break;
		}
	}

	private void OnRestoreFailed(BoxIsland.IAP.RestoreError error)
	{
		MessageOverlay.ShowNetworkError();
	}

	private void OnRestoreSuccess(bool has_restored)
	{
		UpdatePrices();
		// An unchanged tier with has_restored true shows "nothing new"; with false it shows
		// "nothing to restore".
		if (_lastTier != Managers.SettingsManager.UnlockedTier)
		{
			MessageOverlay.ShowRestored();
			StartCoroutine(Utils.Wait(MESSAGE_READ_DELAY, SceneController.LoadWorldMap));
		}
		else if (has_restored)
		{
			MessageOverlay.ShowRestoreNothingNew();
		}
		else
		{
			MessageOverlay.ShowNothingToRestore();
		}
	}

	public void UpdatePrices()
	{
		// Until the store is initialized no prices exist, so the buttons keep their current text.
		if (BoxIsland.IAP.IAPController.State != BoxIsland.IAP.StoreState.Initialized)
		{
			return;
		}
		System.Collections.Generic.Dictionary<IAPLevelTier, string> prices = _purchaser.GetPrices();
		foreach (System.Collections.Generic.KeyValuePair<IAPLevelTier, string> tierPrice in prices)
		{
			// A returned tier that has no button throws KeyNotFoundException.
			_tierButtons[tierPrice.Key].SetPrice(tierPrice.Value);
		}
	}

	public void Awake()
	{
		IAPTierButton[] tierButtons = GetComponentsInChildren<IAPTierButton>();
		_tierButtons = tierButtons.ToDictionary((IAPTierButton i) => i.Tier);
		MessageOverlay.Hide();
		_raycaster = GetComponentInParent<GraphicRaycaster>();
		// Raycasting stays off until OpenWindow, so the hidden window takes no clicks.
		_raycaster.enabled = false;
		_purchaser = SceneController.IAPController;
		BoxIsland.IAP.IAPController.OnPurchaseSuccess += OnPurchaseComplete;
		BoxIsland.IAP.IAPController.OnPurchaseFail += OnPurchaseFailed;
		BoxIsland.IAP.IAPController.OnRestoreFail += OnRestoreFailed;
		BoxIsland.IAP.IAPController.OnRestoreSuccess += OnRestoreSuccess;
		if (ShouldPlayTrailer())
		{
			StaticTrailerImage.enabled = false;
			return;
		}
		// The trailer object is destroyed when not used, which is why PlayTrailer and StopTrailer
		// check it for null.
		Object.Destroy(Trailer.gameObject);
		StaticTrailerImage.enabled = true;
	}

	private bool ShouldPlayTrailer()
	{
		// The trailer is skipped if any environment was downscaled or if any environment that has
		// variants has "sd" selected.
		if (Managers.SettingsManager.HasDownScaledForAnyEvnironment())
		{
			return false;
		}
		foreach (EnvironmentType environment in System.Enum.GetValues(typeof(EnvironmentType)))
		{
			if (Managers.SettingsManager.HasVariantFor(environment) && "sd" == Managers.SettingsManager.GetSelectedVariantFor(environment))
			{
				return false;
			}
		}
		return true;
	}

	private void PlayTrailer()
	{
		if (!(Trailer == null))
		{
			Trailer.Pause = false;
			Trailer.PlayPosition = 0.0;
		}
	}

	private void StopTrailer()
	{
		if (!(Trailer == null))
		{
			Trailer.PlayPosition = 0.0;
			Trailer.Pause = true;
		}
	}

	public override void CloseWindow()
	{
		base.CloseWindow();
		StopAllCoroutines();
		StopTrailer();
		_raycaster.enabled = false;
	}

	public override void OpenWindow()
	{
		_raycaster.enabled = true;
		MessageOverlay.Hide();
		// Registers CloseWindow with the input manager's undo stack.
		Managers.InputManager.PushUndo(CloseWindow);
		PlayTrailer();
		SelectTier(_tierButtons[IAPLevelTier.Tier3]);
		if (BoxIsland.IAP.IAPController.State == BoxIsland.IAP.StoreState.Initialized)
		{
			UpdatePrices();
		}
		else
		{
			MessageOverlay.ShowConnecting();
			WaitForInit();
		}
		base.OpenWindow();
	}

	private void WaitForInit()
	{
		// Asks the controller found in the scene to initialize; on failure the no-internet
		// message's callback closes the window.
		Object.FindObjectOfType<BoxIsland.IAP.IAPController>().InitializePurchasing();
		StartCoroutine(Utils.Wait(MAX_WAIT_FOR_INIT, delegate
		{
			if (BoxIsland.IAP.IAPController.State == BoxIsland.IAP.StoreState.Initialized)
			{
				MessageOverlay.Hide();
				UpdatePrices();
			}
			else
			{
				MessageOverlay.ShowNoInternetError(delegate
				{
					MessageOverlay.ShowWithOutMessage();
					CloseWindow();
				});
			}
		}));
	}

	public void SelectTier(IAPTierButton selectedTier)
	{
		_tierButtons[IAPLevelTier.Tier1].Selected = selectedTier.Tier == IAPLevelTier.Tier1;
		_tierButtons[IAPLevelTier.Tier2].Selected = selectedTier.Tier == IAPLevelTier.Tier2;
		_tierButtons[IAPLevelTier.Tier3].Selected = selectedTier.Tier == IAPLevelTier.Tier3;
		DoorHighlightBackground.sprite = selectedTier.HighlightedDoorBackground;
	}

	public void BuySelected()
	{
		_lastTier = Managers.SettingsManager.UnlockedTier;
		// SelectTier keeps at most one of the three buttons selected, so this finds the chosen
		// tier.
		IAPTierButton iAPTierButton = _tierButtons.Values.FirstOrDefault((IAPTierButton btn) => btn.Selected);
		if (iAPTierButton != null)
		{
			BuyLevels(iAPTierButton.Tier);
		}
		else
		{
			Debug.LogError("No tier selected.");
		}
	}

	public void BuyLevels(IAPLevelTier tier)
	{
		MessageOverlay.ShowWithOutMessage();
		// The purchase only runs from the lock's unlock callback; closing the lock hides the
		// overlay.
		OpenParentalLock(delegate
		{
			ShowProcessing();
			_purchaser.BuyLevels(tier);
		});
	}

	public void RestorePurchase()
	{
		MessageOverlay.ShowWithOutMessage();
		OpenParentalLock(delegate
		{
			ShowProcessing();
			// For a restore, _lastTier is recorded only after unlocking, whereas BuySelected
			// records it before the lock opens.
			_lastTier = Managers.SettingsManager.UnlockedTier;
			_purchaser.RestorePurchases();
		});
	}

	private void ShowProcessing()
	{
		MessageOverlay.ShowConnecting();
	}

	private void OpenParentalLock(System.Action authenticatedCallback)
	{
		_raycaster.enabled = true;
		ParentalLockWindow.OpenWindow();
		ParentalLockButton componentInChildren = ParentalLockWindow.GetComponentInChildren<ParentalLockButton>();
		componentInChildren.OnUnlockCallback = authenticatedCallback;
		ParentalLockWindow.OnCloseCallback = MessageOverlay.Hide;
	}

	/// <summary>
	/// Unsubscribing keeps the static events from calling into this window after it is destroyed.
	/// </summary>
	public void OnDestroy()
	{
		BoxIsland.IAP.IAPController.OnPurchaseSuccess -= OnPurchaseComplete;
		BoxIsland.IAP.IAPController.OnPurchaseFail -= OnPurchaseFailed;
		BoxIsland.IAP.IAPController.OnRestoreFail -= OnRestoreFailed;
		BoxIsland.IAP.IAPController.OnRestoreSuccess -= OnRestoreSuccess;
	}
}
