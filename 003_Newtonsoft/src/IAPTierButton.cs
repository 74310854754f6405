/*
 * Store tier button that shows a price, passes clicks to the parent IAPWindow, and keeps its
 * selected look in an Animator bool.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class IAPTierButton : UIBehaviour, IPointerClickHandler
{
	public Text PriceTag;
	public IAPLevelTier Tier;
	public Sprite HighlightedDoorBackground;

	Animator _tierButtonAnimatior;
	IAPWindow _iapWindow;
	bool _interactable;

	public bool Selected
	{
		// A button counts as selected only while it is interactable, even if the animator bool is
		// still set.
		get { return _tierButtonAnimatior.GetBool("Selected") && _interactable; }
		set { _tierButtonAnimatior.SetBool("Selected", value); }
	}
	
	protected override void Awake()
	{
		_iapWindow = GetComponentInParent<IAPWindow>();
		_tierButtonAnimatior = GetComponent<Animator>();
	}

	public void SetPrice(string price)
	{
		// An empty or null price, as GetPrices leaves for tiers at or below the unlocked one,
		// turns the button into its already-purchased state and deselects it.
		if (string.IsNullOrEmpty(price))
		{
			Selected = false;
			_interactable = false;
			_tierButtonAnimatior.SetTrigger("AlreadyPurchased");
		}
		else
		{
			_interactable = true;
			PriceTag.text = price;
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// Clicks are ignored until SetPrice has given a real price.
		if (_interactable)
		{
			SoundController.PlayButtonClick();
			_iapWindow.SelectTier(this);
		}
	}
}
