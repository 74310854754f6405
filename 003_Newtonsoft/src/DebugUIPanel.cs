/*
 * Shows a step-by-step debug view of a running simulation: an arrow beside the current token, that
 * token's selection glow, and a true or false marker on two-branch tokens. SetupDebug needs the
 * pointer found in Start. It subscribes to the simulation's step event and locks token
 * interaction, and each step then moves the arrow. Disable and StopDebuging restore interaction,
 * while HideForQuickResults only hides the visuals.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Assets.Code.Token;

public class DebugUIPanel : UIBehaviour
{
    private const float TRUE_FALSE_INDICATOR_FADE_TIME = 0.1f;
    private const float SIDEBAR_SLIDE_IN_TIME = 0.2f;
    private const float BOTTOM_SPACING = 20;
    private const float ARROW_DELAY_SHOW = 0.3f;

    private AToken activeToken;
    private SimulationController _simulationController;
    private RectTransform _debugPointer;
    private Animator _debugPointerAnimator;

    public AnimationClip PointerHideAnimation;
    public Image TrueIndicator, FalseIndicator;

    protected override void Start()
    {
        _debugPointer = transform.Find("OnStartPosition/Pointer").GetComponent<RectTransform>();
        _debugPointerAnimator = _debugPointer.GetComponentInChildren<Animator>();
    }

    public void SetupDebug(SimulationController simulationController)
    {
        _simulationController = simulationController;
        _simulationController.OnSimulationStepToken += SimulationController_OnSimulatoionStep;
        //disable all interactivity
        UIController.OnStartToken.AllowInteractionRecursive(AToken.NotAllowInteractionFunc);

        //move debug arrow to correct position
        if (UIController.OnStartToken.HasTokenAttached)
            _debugPointer.position = new Vector3(_debugPointer.transform.position.x, UIController.OnStartToken.DefaultPlacement.TokenInPlacement.rectTransform.position.y);
    }

    void SimulationController_OnSimulatoionStep(AToken newCurrentToken)
    {
        SetDebugPointerAt(newCurrentToken);
    }

    private void SetDebugPointerAt(AToken token)
    {
        TrueIndicator.CrossFadeAlpha(0, TRUE_FALSE_INDICATOR_FADE_TIME, false);
        FalseIndicator.CrossFadeAlpha(0, TRUE_FALSE_INDICATOR_FADE_TIME, false);
        var currentPosition = _debugPointer.transform.position;
        var newPosition = new Vector3(currentPosition.x, token.rectTransform.position.y);

        // Stopping the running tween first keeps moves from stacking. The delta then moves the
        // arrow only vertically, to the token's height.
        iTween.Stop(_debugPointer.gameObject);
        iTween.MoveBy(_debugPointer.gameObject, newPosition - _debugPointer.position, SIDEBAR_SLIDE_IN_TIME);

        // The old glow is removed before activeToken is replaced, or it would stay lit.
        HideSelectionGlowForPreviousToken();

        token.ShowSelectedGlow();
        activeToken = token;

        var twoBranchToken = token as TwoBranchToken;
        // A failed as-cast yields null, which tests false, so only two-branch tokens get a marker.
        if (twoBranchToken)
        {
            var conditionResult = _simulationController.CheckCurrentCondition();
            // Both markers were faded out above, so only the one matching the current condition
            // result shows, placed on the token's parameter picker.
            var indicator = !conditionResult ? FalseIndicator : TrueIndicator;
            indicator.transform.position = twoBranchToken.ParameterPicker.transform.position;
            indicator.CrossFadeAlpha(1, TRUE_FALSE_INDICATOR_FADE_TIME, false);
        }
    }

    private void HideSelectionGlowForPreviousToken()
    {
        if (activeToken != null)
            activeToken.HideSelectedGlow();
    }

    public void Disable()
    {
        HideSelectionGlowForPreviousToken();
        _debugPointerAnimator.SetBool("Show", false);

        // Also cancels a pending delayed show from Enable, so the arrow cannot pop back after
        // disabling.
        StopAllCoroutines();

        UIController.OnStartToken.AllowInteractionRecursive(AToken.AllowInteractionFunc);
    }

    public void Enable()
    {
        // Shows the arrow after 0.3 s through a coroutine, which Disable can cancel.
        StartCoroutine(Utils.Wait(ARROW_DELAY_SHOW, () => _debugPointerAnimator.SetBool("Show", true)));
    }

    internal void StopDebuging()
    {
        Disable();
        TrueIndicator.CrossFadeAlpha(0, TRUE_FALSE_INDICATOR_FADE_TIME, false);
        FalseIndicator.CrossFadeAlpha(0, TRUE_FALSE_INDICATOR_FADE_TIME, false);
    }

    /// <summary>
    /// Unlike StopDebuging, this leaves token interaction locked, and the markers fade over the
    /// slower 0.2 s.
    /// </summary>
    public void HideForQuickResults()
    {
        HideSelectionGlowForPreviousToken();
        _debugPointerAnimator.SetBool("Show", false);
        TrueIndicator.CrossFadeAlpha(0, SIDEBAR_SLIDE_IN_TIME, false);
        FalseIndicator.CrossFadeAlpha(0, SIDEBAR_SLIDE_IN_TIME, false);
    }
}
