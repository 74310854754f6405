/*
 * Handles taps on a two-branch token's condition area. A permitted click forwards the release to
 * the parent token, opens the color picker and starts a counter-rotating glow that also hides the
 * play button. A click anywhere on the canvas while the glow shows closes it and marks the click
 * as consumed. On closing, the condition recorded when the glow opened is compared with the
 * current one to pick a plain fade or a "Fill" animation. The static canvas-click subscription
 * made in Awake is removed in OnDestroy.
 */
using Radiant.Boxes.Condition;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TwoBranchTokenParameterPicker : MonoBehaviour, IPointerClickHandler, IPointerDownHandler
{
    private TwoBranchToken _parent;

    //References so that we don't need to call Find at every update
    public Sprite EmptyGlow;

    private Image _coloredTileImage;

    private Image _glowBackground;

    private Image _clockwiseGlow;

    private Image _counterClockwiseGlow;

    private Animator _glowAnimator;

    public bool ShowingGlow { get; private set; }

    /// <summary>
    /// Set in ShowGlow and compared in HideGlow to detect whether the color picker changed the
    /// condition.
    /// </summary>
    private ConditionType _conditionWhenGlowWasShown;

    /// <summary>
    /// Degrees per second; each frame turns by speed times deltaTime, e.g. 15 × 0.02 = 0.3 degrees.
    /// </summary>
    public float RotationSpeed = 15f;

    private void Awake()
    {
        // The event is static, so this handler must be removed in OnDestroy.
        UIController.OnCanvasClick += UiController_OnCanvasClick;
        _parent = GetComponentInParent<TwoBranchToken>();

        // These child paths must exist under this object, or Find returns null and the
        // GetComponent call throws.
        _clockwiseGlow = gameObject.transform.Find("Glow/Clockwise").GetComponent<Image>();

        _counterClockwiseGlow = gameObject.transform.Find("Glow/CounterClockwise").GetComponent<Image>();

        _glowBackground = gameObject.transform.Find("Glow/Background").GetComponent<Image>();

        _coloredTileImage = gameObject.transform.Find("LockComp/ColoredTileImage").GetComponent<Image>();

        _glowAnimator = GetComponent<Animator>();
    }

    public void Update()
    {
        if (ShowingGlow)
        {
            var angle = RotationSpeed * Time.deltaTime;
            _clockwiseGlow.rectTransform.Rotate(new Vector3(0, 0, angle));
            // The two glow rings turn by the same angle in opposite directions.
            _counterClockwiseGlow.rectTransform.Rotate(new Vector3(0, 0, -angle));
        }
    }

    private void UiController_OnCanvasClick(ref bool wasConsumed)
    {
        if (ShowingGlow)
        {
            HideGlow();
            // The click is marked consumed only when a glow was open, so other canvas clicks pass
            // through.
            wasConsumed = true;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // Presses are forwarded so the parent token reacts as if touched directly.
        _parent.OnPointerDown(eventData);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks are ignored entirely when interaction is disallowed or the token is preassembled,
        // including the forwarded release.
        if (!_parent.AllowInteraction(_parent) || _parent.InteractionType == TokenInteractionType.Preassembled)
            return;

        _parent.OnPointerUp(eventData);

        // A click while the glow is already open does not reopen the picker.
        if (ShowingGlow == false)
        {
            UIController.ShowColorPickerFor(_parent);
            ShowGlow();
        }
    }

    public void Reset()
    {
        _coloredTileImage.enabled = false;
        _glowBackground.sprite = EmptyGlow;
    }

    public void ShowGlow()
    {
        // The guard keeps repeated calls from re-hiding the play button or overwriting the
        // recorded condition.
        if (ShowingGlow == false)
        {
            ShowingGlow = true;
            UIController.HidePlayButton();
            _conditionWhenGlowWasShown = _parent.ConditionType;
            _clockwiseGlow.enabled = _counterClockwiseGlow.enabled = true;
            Sprite backgroundSprite = GetBackgroundSprite(_parent.ConditionType);
            // The background is only shown when a sprite exists for the current condition.
            if (backgroundSprite != null)
            {
                _glowBackground.sprite = backgroundSprite;
                _glowBackground.enabled = true;
            }
            _glowAnimator.SetBool("ShowGlow", true);
        }
    }

    public void HideGlow()
    {
        //Only hide the condition if we're actually showin a glow
        if (ShowingGlow)
        {
            // An unchanged condition just closes the glow; a changed one loads the new background
            // and triggers the fill animation first.
            if (_conditionWhenGlowWasShown == _parent.ConditionType && _glowAnimator != null)
            {
                _glowAnimator.SetBool("ShowGlow", false);
            }
            else
            {
                //Otherwise, we want to get the new condition backgorund, and explode it out from our position, and shrink the existing one down.
                _glowBackground.sprite = GetBackgroundSprite(_parent.ConditionType);
                _glowBackground.enabled = true;
                _glowAnimator.SetTrigger("Fill");
                _glowAnimator.SetBool("ShowGlow", false);
            }
            ShowingGlow = false;
            UIController.ShowPlayButton();
            _clockwiseGlow.enabled = _counterClockwiseGlow.enabled = false;
            _glowBackground.enabled = false;
        }
    }

    public void SwitchToCurrentBackgrounds()
    {
        // The tile image shows the current condition and stays visible after the glow closes.
        _coloredTileImage.sprite = GetBackgroundSprite(_parent.ConditionType);
        _coloredTileImage.enabled = true;
    }

    public static Sprite GetBackgroundSprite(ConditionType type)
    {
        return UIController.ColorPicker.GetSpriteForCondition((type)).ConditionalTokenImage;
    }

    private void OnDestroy()
    {
        UIController.OnCanvasClick -= UiController_OnCanvasClick;
        // Destroying the picker also closes the color picker.
        UIController.HideColorPicker();
    }
}
