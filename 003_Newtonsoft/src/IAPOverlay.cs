/*
 * Modal overlay for store status messages. Each Show method turns on the overlay, hides the exit
 * button, and turns every child Animator's Show bool off, then on again only for the chosen
 * message. A dismiss button appears only for messages that need the user to acknowledge them. Hide
 * undoes the overlay and exit-button changes and runs the stored dismiss callback once.
 */
using System;
using UnityEngine;

public class IAPOverlay : MonoBehaviour
{
	public GameObject ExitButton;
	public GameObject Overlay;
	public GameObject DismissButton;

	[Header("Messages")] 
	public GameObject MessageContainer;
	public Animator NoInternetError;
	public Animator NetworkError;
	public Animator Connecting;
	public Animator Purchased;
	public Animator Restored;
	public Animator AlreadyPurchased;
	public Animator PaymentDeclined;
	public Animator PaymentCanceled;
	public Animator RestoreNothingNew;
	public Animator NothingToRestore;
	public Animator PurchaseWithEmail; 

	/// <summary>
	/// Only ShowNoInternetError sets this; Hide runs it and clears it.
	/// </summary>
	public Action OnDissmiss { get; private set; }

	public void Start()
	{
		// Calling Hide at start also runs any dismiss callback set before this point.
		Hide();
	}

	void ShowMessage(Animator message, bool hasDismiss)
	{
		DismissButton.SetActive(hasDismiss);
		ExitButton.SetActive(false);
		Overlay.SetActive(true);
		
		// The search covers all child animators, not just the listed ones, so no earlier message
		// stays visible.
		var messages = GetComponentsInChildren<Animator>();
		foreach (var m in messages)
		{
		    m.SetBool("Show", false);
		}
		
		if(message != null )
		    message.SetBool("Show", true);
	}

    public void ShowPaymentDeclined()
    {
        ShowMessage(PaymentDeclined, true);
    }

    public void ShowPaymentCanceled()
    {
        ShowMessage(PaymentCanceled, true);
    }

    public void ShowNetworkError()
    {
        ShowMessage(NetworkError, true);
    }

	public void ShowNoInternetError(Action onDissmiss)
	{
		OnDissmiss = onDissmiss;
		ShowMessage(NoInternetError, true);
	}

	public void ShowPurchasedAndEmailCollection()
	{
		ShowMessage(PurchaseWithEmail, false);
	}

	public void ShowPurchased()
	{
		ShowMessage(Purchased, false);
	}

	public void ShowRestored()
	{
		ShowMessage(Restored, false);
	}

	public void ShowRestoreNothingNew()
	{
		ShowMessage(RestoreNothingNew, true);
	}

	public void ShowConnecting()
	{
		ShowMessage(Connecting, false);
	}

	public void ShowAlreadyPurchased()
	{
		ShowMessage(AlreadyPurchased, true);
	}

	public void ShowNothingToRestore()
	{
		ShowMessage(NothingToRestore, true);
	}
	
	/// <summary>
	/// A null message leaves the overlay up with no message and no dismiss button.
	/// </summary>
	public void ShowWithOutMessage()
	{
        ShowMessage(null, false);
	}

	public void Hide()
	{
		Overlay.SetActive(false);
		ExitButton.SetActive(true);
		// The callback is cleared after running, so a later Hide does not run it again.
		if (OnDissmiss != null) OnDissmiss();
		OnDissmiss = null;
	}
}
