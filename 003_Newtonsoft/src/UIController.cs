/*
 * Serves as a scene-wide hub for the code-building UI. The first instance's Awake fixes the aspect
 * ratio and the phone or tablet form factor, finds scene objects by name, tag and type, and
 * exposes them through static properties that the static methods use. Canvas clicks go to
 * OnCanvasClick subscribers before they reach the environment, and Play runs its checks before it
 * starts the simulation. Awake must have run before any static method is called.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Radiant.Boxes.Action;
using Radiant.Boxes.Condition;
using Assets.Code.Token;
using System.Collections;

public class UIController : MonoBehaviour
{
	/// <summary>
	/// The screen diagonal, in inches, below which the device counts as a phone.
	/// </summary>
	private const int MAX_PHONE_SCREEN_SIZE = 7;

	public static event OnCanvasClickCallback OnCanvasClick;
	/// <summary>
	/// All handlers share one ref flag, and if any of them sets it to true, CanvasClicked does not
	/// pass the click on to the environment.
	/// </summary>
	public delegate void OnCanvasClickCallback(ref bool wasConsumed);

	/// <summary>
	/// Set only by the first Awake to run; OnDestroy clears it only when that same instance is
	/// destroyed.
	/// </summary>
	private static UIController _instance = null;
	private static UIController Instance
	{
		get
		{
			return _instance;
		}
	}
	#region Public Properties

	public static FormFactor CurrentFormFactor { get; set; }
	public static AspectRatio AspectRatio { get; private set; }
	public static ToolBoxController ToolBox { get; private set; }
	public static OnStartToken OnStartToken { get; private set; }
	public static RectTransform CodeCanvas { get; private set; }
	public static Animator TopLeftCornerAnimator { get; private set; }
	public static DebugUIPanel DebugPanel { get; private set; }
	public static TrashBin TrashBin { get; private set; }
	public static AgnosticTutorialController AgnosticTutorialController { get; set; }
    /// <summary>
    /// Only Phone and Tablet have entries, so reading this while CurrentFormFactor holds any other
    /// value throws KeyNotFoundException.
    /// </summary>
    public static Vector3 TokenScale { get { return TokenScales[CurrentFormFactor]; } }
    public static Vector3 TokenScaleWhileDragging { get { return TokenScalesWhileDragging[CurrentFormFactor]; } }
    public static ColorPicker ColorPicker { get; private set; }
	public static bool AllowCanvasClicks { get; set; }
	public static Rect CanvasScreenRect { get; private set; }
	public static bool IsResultShowing { get; private set; }
	
	//HUD references
	public Animator StopButtonContainer;
	public Animator SettingsButtonAnimator;
	public Animator PlayButtonAnimator;
	public GameObject CanvasTouchInput;

	public QuickResultContainer QuickResults;
    public static CameraController CameraController;
    /// <summary>
    /// Tokens are drawn larger on phones and larger still while being dragged: 1.2 at rest and 1.4
    /// while dragging on a phone, against 1 and 1.2 on a tablet.
    /// </summary>
    private static readonly Dictionary<FormFactor, Vector3> TokenScales = new Dictionary<FormFactor, Vector3>() {
		{ FormFactor.Phone,  new Vector3(1.2f,1.2f,1.2f) },
		{ FormFactor.Tablet, new Vector3(1,1,1) },
	};
	private static readonly Dictionary<FormFactor, Vector3> TokenScalesWhileDragging = new Dictionary<FormFactor, Vector3>() {
		{ FormFactor.Phone,  new Vector3(1.4f,1.4f,1.4f) },
		{ FormFactor.Tablet, new Vector3(1.2f,1.2f,1.2f) },
	};
	/// <summary>
	/// This is an Inspector override; leaving it at DEBUG makes Awake measure the screen instead.
	/// </summary>
	[SerializeField]
	public FormFactor SelectedFormFactor;
	#endregion
	
	#region Unity

	private void Awake()
	{	
		// A second UIController returns here without touching any static state, so the first one
		// stays in charge.
		if (_instance != null)
		{
			return;
		}

		// Set the aspect ratio
		if(Camera.main != null)
		{
		    // The aspect is width over height: 16:9 gives 1.78, which is at least 1.5 and picks
		    // RATIO_1_5, while 4:3 gives 1.33 and picks RATIO_4_3.
		    AspectRatio = ((Camera.main.aspect >= 1.5f) 
		                            ? AspectRatio.RATIO_1_5
		                            : AspectRatio.RATIO_4_3);
		}
		else
		{
			Debug.LogWarning("Main camera is not set! Could not find the aspect ratio.");
		}

		// Calculate the form factor of the device
		if(CurrentFormFactor == FormFactor.DEBUG)
		{
			if (SelectedFormFactor == FormFactor.DEBUG)
			{
				// The pixel diagonal divided by the dpi gives inches: 1080 by 1920 at 400 dpi is
				// about 2203 pixels, or 5.5 inches, so the device is a Phone. If Screen.dpi is 0,
				// the float division gives infinity and the device counts as a Tablet.
				int widthSquared = Screen.width * Screen.width;
				int heightSquared = Screen.height * Screen.height;

				float diagonalSizeInInch = Mathf.Sqrt(widthSquared + heightSquared) / Screen.dpi;

				if (diagonalSizeInInch < MAX_PHONE_SCREEN_SIZE)
				{
					CurrentFormFactor = FormFactor.Phone;
				}
				else
				{
					CurrentFormFactor = FormFactor.Tablet;
				}
			}
			else
			{
				CurrentFormFactor = SelectedFormFactor;
			}
		}

		var rect = (RectTransform)transform;
		rect.gameObject.SetActive(true);
		// This must be set before the HidePlayButton call at the end, which reaches the animator
		// through Instance.
		_instance = this;

		AllowCanvasClicks = true;
		CodeCanvas = GameObject.Find("OnStartPosition").transform as RectTransform;

		CameraController = GameObject.FindWithTag("CameraController").GetComponent<CameraController>();
		TopLeftCornerAnimator = transform.Find("TopLeftCorner").GetComponent<Animator>();
		CanvasScreenRect = GetComponent<Canvas>().pixelRect;
		ColorPicker = GameObject.FindWithTag("ColorPicker").GetComponent<ColorPicker>();
		DebugPanel = GameObject.FindWithTag("DebugUIPanel").GetComponent<DebugUIPanel>();
		ToolBox = GameObject.FindWithTag("ToolBoxManager").GetComponent<ToolBoxController>();
		TrashBin = GameObject.FindWithTag("TrashBin").GetComponent<TrashBin>();

		AgnosticTutorialController = FindObjectOfType<AgnosticTutorialController>();

		HidePlayButton();
	}

	private void OnDestroy()
	{
		// Only the instance that Awake registered clears the shared static references, so
		// destroying a duplicate leaves them intact.
		if (this != _instance)
		{
			return;
		}

		CodeCanvas = null;
		CameraController = null;
		ColorPicker = null;
		DebugPanel = null;
		ToolBox = null;
		OnStartToken = null;
		CodeCanvas = null;
		TopLeftCornerAnimator = null;
		TrashBin = null;
		AgnosticTutorialController = null;

		_instance = null;
	}


	#endregion

	#region Actions

	/// <summary>
	/// The click is ignored entirely while AllowCanvasClicks is false; otherwise subscribers get
	/// the first chance to consume it.
	/// </summary>
	public static void CanvasClicked(Vector2 position, float touchPressure)
	{
		if (AllowCanvasClicks == false)
		{
			return;
		}
		var wasConsumed = false;
		if(OnCanvasClick != null)
		{
			OnCanvasClick(ref wasConsumed);
		}
		//Interact with environment
		if(wasConsumed == false)
		{
			EnvironmentController.ClickInteraction(position, touchPressure);
		}
		
	}
	public static void CanvasDrag(PointerEventData eventData)
	{
		CameraController.CanvasDragCamera(eventData.delta);
	}

	public static void CanvasStopDrag()
	{
		CameraController.StopDrag();
	}
    /// <summary>
    /// Returns the HUD to editing mode: it shows the corner, settings and play controls, stops and
    /// disables debugging, and re-enables the canvas touch input.
    /// </summary>
    public static void DisplayCodeView()
	{
		ToolBox.HideDebugFill();
		TopLeftCornerAnimator.SetBool("Show", true);
		Instance.StopButtonContainer.SetBool("UserWon", false);
		Instance.StopButtonContainer.SetBool("StopOnScreen", false);
		Instance.SettingsButtonAnimator.SetBool("OnScreen", true);
		DebugPanel.Disable();
		ShowPlayButton();
		DebugPanel.StopDebuging();
		Instance.CanvasTouchInput.SetActive(true);
    }

    public static void HideCodeView()
    {
        ToolBox.ShowDebugFill();
		Instance.CanvasTouchInput.SetActive(false);
		Instance.StopButtonContainer.SetBool("StopOnScreen", true);
		Instance.SettingsButtonAnimator.SetBool("OnScreen", false);
		HidePlayButton();
    }
    public static void PlaceOnStartOnCodeCanvas()
    {
        // The OnStart token is taken from the pool only once and then reused, so later calls just
        // move it back into place.
        if (OnStartToken == null)
        {
            OnStartToken = TokenPoolController.GetToken<OnStartToken>(ActionType.OnStart);
			OnStartToken.gameObject.SetActive(true);
        }
        Transform onStartPosition = GameObject.Find("OnStartPosition").transform;
        OnStartToken.transform.position = onStartPosition.position;
        OnStartToken.transform.SetParent(onStartPosition, true);
        // The scale is set after parenting, so it is local to the new parent and uses the form
        // factor's token scale.
        OnStartToken.transform.localScale = TokenScale;
    }

	public static void ShowPlayButton()
	{
		Instance.PlayButtonAnimator.SetBool("OnScreen", true);
	}

	public static void HidePlayButton()
	{
		Instance.PlayButtonAnimator.SetBool("OnScreen", false);
	}

	/// <summary>
	/// Each check below can end the call early, so the simulation starts only when no token is
	/// being dragged, no open placement is empty, and every two-branch token under OnStartToken has
	/// a colour.
	/// </summary>
	public static void PlayButtonPressed()
	{
		// Don't proceed if there are any dragged tokens around
		if (TokenPoolController.AllTokens.Any(i => i.BeingDragged))
		{
			return;
		}

		foreach (var token in TokenPoolController.AllTokens)
		{
			token.HideSelectedGlow();
		}

		// Show empty condition indicator if there are empty conditions
		var firstEmptyConditionablePlacement = TokenPoolController.AllPlacements
			.Where(p => p.RectTransform.gameObject.activeInHierarchy && p.IsAlwaysOpen && p.TokenInPlacement == null)
			.FirstOrDefault();

		// Only the first empty always-open placement in an active hierarchy is flagged, and the
		// run stops there.
		if (firstEmptyConditionablePlacement != null)
		{
			firstEmptyConditionablePlacement.IndicateEmpty();
			return;
		}
		
		// Requires PlaceOnStartOnCodeCanvas to have created OnStartToken; if it is null, this line
		// throws NullReferenceException.
		var allTokens = OnStartToken.GetAllChildTokens();
		var allTokensWithPossibleColorCondition = allTokens.Select(token => new { token = token, twoBranchToken = token as TwoBranchToken });
		// Two-branch tokens with no colour chosen yet (ConditionType.None) are selected.
		var allEmptyColorConditionTokens = allTokensWithPossibleColorCondition.Where(a => a.twoBranchToken != null && a.twoBranchToken.ConditionType == ConditionType.None);
		// The query is lazy, so it is evaluated once by Any and again when the colour picker
		// enumerates it.
		var allTokensMissingColorCondition = allEmptyColorConditionTokens.Select(a => a.twoBranchToken);

		if (allTokensMissingColorCondition.Any())
		{
			FillMissingColorConditions(allTokensMissingColorCondition);
		}
		else
		{
			GameController.StartSimulation(OnStartToken.GetActionTree());
		}
	}

	public static void ShowResults(int numberOfStars)
	{
		IsResultShowing = true;
		Instance.StopButtonContainer.SetBool("UserWon", true);
		ResultContainer.NumberOfStars = numberOfStars;
		ResultContainer.CurrentEnvironmentType = EnvironmentController.CurrentEnvironment;
		
		// Three stars hides the portrait, the corner and the toolbox, then loads the results scene
		// after 1.5 seconds. Any other count shows the quick results and hides the debug panel for
		// them.
		if (numberOfStars == 3)
		{
			HiroPortraitController.HidePortrait();
			TopLeftCornerAnimator.SetBool("Show", false);
			ToolBox.HideToolbox();
            Instance.Wait(1.5f, () =>
            {
                SceneController.LoadResults();
            });                        
		}
		else
		{
			Instance.QuickResults.Show();
			DebugPanel.HideForQuickResults();
		}
	}
	#endregion

	#region Views

	public static void StartDebug(SimulationController sim)
	{
		DebugPanel.SetupDebug(sim);
	}	

	public static void FillMissingColorConditions(IEnumerable<TwoBranchToken> tokensMissingColorCondition)
	{
		ColorPicker.FillMissingColorConditions(tokensMissingColorCondition);
	}

	/// <summary>
	/// Removes the glow from the previously selected token, then shows the picker, hides the play
	/// button and selects the new token.
	/// </summary>
	public static void ShowColorPickerFor(IConditionalToken token)
	{
		if (ColorPicker.SelectedToken != null)
		{
			ColorPicker.SelectedToken.HideGlow();
		}
		ColorPicker.Show();
		HidePlayButton();
		ColorPicker.SelectedToken = token;
	}

	public static void HideColorPicker()
	{
		if(ColorPicker != null)
			ColorPicker.Hide();
	}

	public static void SetupToolbox(Dictionary<ActionType, int> toolboxInfo)
	{
		ToolBox.Setup(toolboxInfo);
	}
	#endregion	
}
