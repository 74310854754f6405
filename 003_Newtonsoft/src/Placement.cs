/*
 * A slot under a token that holds at most one child token and animates its own height to make
 * room. Opening sets a target height from the moving token's tree height. Closing returns the
 * target to zero, or to a visible empty height for always-open slots. Update eases the current
 * height toward the target each frame, and Scale applies it to the layout and positions the held
 * token below. AllowTokensToAttach gates opening, closing and animation alike.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;

public class Placement : UIBehaviour, IPlacement
{
	public const float EXPANSION_SPEED = 12f;
	
	private const float DEFAULT_HEIGHT = 0f;
	private const float DEFAULT_HEIGHT_FOR_ALWAYS_OPEN = 80f;
	private const float INDICATE_EMPTY_FLASH_HEIGHT = 110f;
	private const float INDICATE_EMPTY_FLASH_DURATION = 0.15f; // seconds

	public bool IsAlwaysOpen;
	public Sprite EmptyPlacementIndicatorImage;
	
	private bool _isIndicatingEmpty = false;
	private float _oldTargetHeight = 0f;
	
	bool IPlacement.IsAlwaysOpen
	{
		get { return IsAlwaysOpen; }
	}
	
	public RectTransform RectTransform { get; private set; }
	public bool AllowTokensToAttach { get { return _allowTokensToAttach; } set { _allowTokensToAttach = value; } }
	public float TargetHeight { get; private set; }
	public float CurrentHeight { get; private set; }
	public AToken Parent { get; private set; }
	public AToken TokenInPlacement { get; private set; }
	public LayoutElement LayoutElement { get; private set; }
	public bool TokenIsMovingIntoPlacement { get; set; }
    
	private bool _allowTokensToAttach = true;

	public void Initialize()
	{
		// Calls Awake directly so the cached parent, layout and transform references can be set on
		// demand.
		Awake();
	}
	
	protected override void Awake()
	{
		Parent = GetComponentInParent<AToken>();
		LayoutElement = GetComponent<LayoutElement>();
		RectTransform = GetComponent<RectTransform>();
		if (IsAlwaysOpen) Scale(DEFAULT_HEIGHT_FOR_ALWAYS_OPEN);
	}
    
	public void AttachChild(AToken tokenToAttach)
	{
		// When occupied, the current token moves to the last empty default placement of the
		// incoming token's chain. For example, if the slot holds B and A attaches, B ends up below
		// A's chain, giving A then B.
		if (TokenInPlacement != null)
		{
			IPlacement lastPlacement = LastDefaultPlacement(tokenToAttach);
			lastPlacement.AttachChild(TokenInPlacement);

            TokenInPlacement.transform.localPosition = new Vector3(0, -DEFAULT_HEIGHT);
		}
		
		TokenInPlacement = tokenToAttach;
		tokenToAttach.transform.SetParent(RectTransform);
		tokenToAttach.DropedIntoPlace(this);
    }
	
	/// <summary>
	/// Follows DefaultPlacement links down through held tokens until an empty one is found; a token
	/// with nothing below returns its own DefaultPlacement.
	/// </summary>
	public static IPlacement LastDefaultPlacement(AToken token)
	{
		IPlacement defaultPlacement = token.DefaultPlacement;
		while (defaultPlacement.TokenInPlacement != null)
		{
			defaultPlacement = defaultPlacement.TokenInPlacement.DefaultPlacement;
		}
		return defaultPlacement;
    }

	public void OpenPlacement(AToken movingToken, bool snapOpen = false)
	{
		if (!AllowTokensToAttach)
			return;
		_oldTargetHeight = TargetHeight;
		TargetHeight = movingToken.TreeHeight();
		if (snapOpen) Scale(TargetHeight);
    }

    public void ClosePlacement(bool snapClose)
    {
		if (!AllowTokensToAttach)
			return;
		
		float targetHeight = DEFAULT_HEIGHT;
		if (IsAlwaysOpen && TokenInPlacement == null && !TokenIsMovingIntoPlacement)
		{
			targetHeight = DEFAULT_HEIGHT_FOR_ALWAYS_OPEN;
		}
		_oldTargetHeight = TargetHeight;
		TargetHeight = targetHeight;
		if (snapClose) Scale(TargetHeight);
    }
	
	private void Scale(float height)
	{
		CurrentHeight = height;
		LayoutElement.preferredHeight = height;
		RectTransform.sizeDelta = RectTransform.sizeDelta.SetY(height);
		if (TokenInPlacement && !TokenInPlacement.IsMovingToPlacement)
			TokenInPlacement.transform.localPosition = new Vector3(0, -height);
    }

    public void Update() 
	{
		if (!AllowTokensToAttach)
			return;
		
		if (TargetHeight != CurrentHeight)
		{
			float height = iTween.FloatUpdate(CurrentHeight, TargetHeight, EXPANSION_SPEED);
			// Snaps to the target once within 0.1 so the easing finishes instead of creeping
			// closer forever.
			if (0.1f > Math.Abs(TargetHeight - CurrentHeight))
			{
				height = TargetHeight;
			}
			Scale(height);
		}
		
		// An empty always-open slot whose target fell to zero is pushed back to its visible
		// height.
		if (TargetHeight == DEFAULT_HEIGHT && IsAlwaysOpen && !TokenInPlacement)
		{
			TargetHeight = DEFAULT_HEIGHT_FOR_ALWAYS_OPEN;
		}
	}

    public void DetachedChild()
    {
        if (TokenInPlacement)
        {
            var leavingToken = TokenInPlacement;
            // Opens at once to the leaving token's height so the layout keeps its space instead of
            // collapsing.
            OpenPlacement(leavingToken, true);
			TokenInPlacement = null;
        }
    }
	
	/// <summary>
	/// Flashes an empty always-open slot: it swaps to the indicator sprite and grows toward the
	/// flash height. After the flash duration, if still empty, it restores the usual height and
	/// sprite. Calls made during a flash are ignored.
	/// </summary>
	public void IndicateEmpty()
	{
		if (!_isIndicatingEmpty && IsAlwaysOpen)
		{
			_isIndicatingEmpty = true;
			Image image = GetComponent<Image>();
			Sprite oldPlacementImage = image.sprite;
			image.sprite = EmptyPlacementIndicatorImage;
		
			Scale(DEFAULT_HEIGHT_FOR_ALWAYS_OPEN);
			TargetHeight = INDICATE_EMPTY_FLASH_HEIGHT;
			StartCoroutine(Utils.Wait(INDICATE_EMPTY_FLASH_DURATION, () => {
				_isIndicatingEmpty = false;
				if (TokenInPlacement == null)
				{
					TargetHeight = DEFAULT_HEIGHT_FOR_ALWAYS_OPEN;
					image.sprite = oldPlacementImage;
				}
			}));
			TokenPoolController.TimeStampForLastTokenInteraction = Time.time;
		}
	}
}
