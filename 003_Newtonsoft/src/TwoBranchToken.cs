/*
 * A draggable program token with an inside slot and an outside slot, which turns into an If or a
 * RepeatUntil node when the program is built. Awake finds the picker, the scaler and both
 * Placement children by fixed paths under "Token/BranchContainer", so the prefab must keep that
 * hierarchy. GetActionTreeNode recurses into whichever tokens sit in the two slots, then wraps
 * both subtrees with the condition chosen through ConditionType. When a drag ends and no condition
 * has been chosen yet, the token glows and asks the UI controller for a colour picker.
 * DeactivateAndReset clears that choice again when the token is recycled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Code.Token;
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Boxes.Condition;
using Radiant.Core.ActionTree;
using UnityEngine;
using UnityEngine.UI;

public class TwoBranchToken : AToken, IConditionalToken
{
    [Header("Backgrounds")] public TokenIcon IfIcon;
    public Image[] SelectionGlowBackgrounds;
    public Sprite[] IfBackgroundSprites;

    [Header("Color")] public Color RepeatTokenDesaturatedColor;
    public Color IfTokenTextShadowColor;
    public Color IfTokenDesaturatedColor;
    protected RepeatScaler _branchScaler;

    private Placement _insideBranchPlacement;
    private Placement _outsideBranchPlacement;
    public Shadow TextShadow;

    public override Color DesaturatedColor
    {
        get
        {
            // Any type other than If gets the repeat colour.
            return TokenType == ActionType.If ? IfTokenDesaturatedColor : RepeatTokenDesaturatedColor;
        }
    }

    public TwoBranchTokenParameterPicker ParameterPicker { get; private set; }
    public ConditionType ConditionType { get; set; }
    /// <summary>
    /// A new condition is fetched from the factory on every read. It reflects ConditionType, which
    /// stays None until a colour is picked.
    /// </summary>
    public BoxesConditional Condition { get { return ConditionalFactory.GetCondition(ConditionType); } }

    protected override void Awake()
    {
        base.Awake();
        _branchScaler = GetComponentInChildren<RepeatScaler>();
        ParameterPicker = GetComponentInChildren<TwoBranchTokenParameterPicker>();
        // Transform.Find returns null when the path is missing, so a renamed child makes the
        // GetComponent call throw here.
        _insideBranchPlacement = transform.Find("Token/BranchContainer/InsideBranchPlacement").GetComponent<Placement>();
        _outsideBranchPlacement = transform.Find("Token/BranchContainer/EndContainer/outsideBranchPlacement").GetComponent<Placement>();
    }

    protected override void DeactivateAndReset()
    {
        // Going back to None makes OnEndDrag offer the colour picker again the next time this
        // token is used.
        ConditionType = ConditionType.None;
        ParameterPicker.Reset();
        _branchScaler.Reset();
        base.DeactivateAndReset();
    }

    /// <summary>
    /// Yields this token first, then the whole inside subtree depth-first, then the outside
    /// subtree. An empty slot is skipped.
    /// </summary>
    public override IEnumerable<AToken> GetAllChildTokens()
    {
        yield return this;
        if (InsideBranchPlacement.TokenInPlacement != null)
        {
            var trueToken = InsideBranchPlacement.TokenInPlacement;
            foreach (var token in trueToken.GetAllChildTokens())
            {
                yield return token;
            }
        }
        if (OutsideBranchPlacement.TokenInPlacement != null)
        {
            var falseToken = OutsideBranchPlacement.TokenInPlacement;
            foreach (var token in falseToken.GetAllChildTokens())
            {
                yield return token;
            }
        }
    }

    public override void AllowInteractionRecursive(Func<AToken, bool> allowInteraction)
    {
        AllowInteraction = allowInteraction;
        if (InsideBranchPlacement.TokenInPlacement)
        {
            InsideBranchPlacement.TokenInPlacement.AllowInteractionRecursive(allowInteraction);
        }
        if (OutsideBranchPlacement.TokenInPlacement)
        {
            OutsideBranchPlacement.TokenInPlacement.AllowInteractionRecursive(allowInteraction);
        }
    }

    /// <summary>
    /// The outside slot, not the inside one, is used as the default placement.
    /// </summary>
    public override IPlacement DefaultPlacement
    {
        get { return _outsideBranchPlacement; }
    }

    public IPlacement InsideBranchPlacement
    {
        get
        {
            return _insideBranchPlacement;
        }
    }
    public IPlacement OutsideBranchPlacement
    {
        get
        {
            return _outsideBranchPlacement;
        }
    }
    public override IEnumerable<IPlacement> Placements
    {
        get
        {
            yield return _outsideBranchPlacement;
            yield return _insideBranchPlacement;
        }
    }

    protected override IEnumerable<IPlacement> GetClosestPlacements()
    {
        // Drops every candidate placement that lies, at any depth, inside the inside branch of an
        // enclosing token of the same type. For example, an If A holds token B in its inside slot.
        // Any placement on B walks up to A, whose inside slot holds B, so that placement is
        // excluded.
        return base.GetClosestPlacements().Where(p => IsNestedInsideTwoBranchToken(p.Parent, p) == false);
    }

    private bool IsNestedInsideTwoBranchToken(AToken token, IPlacement p)
    {
        if (token == null)
        {
            return false;
        }
        var twoBranchToken = token as TwoBranchToken;
        if (twoBranchToken != null)
        {
            // Only matching types block placement, so a RepeatUntil can still go inside an If. A
            // placement in an outside slot does not match, and the walk carries on upward until
            // Parent is null.
            if (twoBranchToken.InsideBranchPlacement == p && twoBranchToken.TokenType == TokenType)
            {
                return true;
            }
        }
        return IsNestedInsideTwoBranchToken(token.Parent, token.InPlacement);
    }

    public void HideGlow()
    {
        ParameterPicker.HideGlow();
    }

    public void ShowGlow()
    {
        ParameterPicker.ShowGlow();
    }

    [Serializable]
    public struct TokenIcon
    {
        public Sprite IconSprite;
        public Image IconComponent;
    }

    public override IActionTreeNode<BoxesGameBoard, ABoxesAction> GetActionTreeNode(Action<ABoxesAction, AToken> registerTokenCallback)
    {
        // A slot with no token leaves its subtree null, and null is what the factory receives for
        // that branch.
        IActionTreeNode<BoxesGameBoard, ABoxesAction> insideBranchActions = null;
        IActionTreeNode<BoxesGameBoard, ABoxesAction> outsideBranchActions = null;
        var tokenToNest = InsideBranchPlacement.TokenInPlacement;
        if (tokenToNest)
        {
            insideBranchActions =
                tokenToNest.GetActionTreeNode(registerTokenCallback);
        }
        tokenToNest = OutsideBranchPlacement.TokenInPlacement;
        if (tokenToNest != null)
        {
            outsideBranchActions = tokenToNest.GetActionTreeNode(registerTokenCallback);
        }
        if (TokenType == ActionType.If)
        {
            var ifNode = ActionFactory.MakeifNode(Condition, insideBranchActions, outsideBranchActions);
            // Child tokens have already registered their actions during the recursion above, so
            // this token's action is registered after theirs.
            registerTokenCallback(ifNode.Action, this);
            return ifNode;
        }
        if (TokenType == ActionType.RepeatUntil)
        {
            var repeatNode = ActionFactory.MakeRepeatUntilNode(Condition, insideBranchActions, outsideBranchActions);
            registerTokenCallback(repeatNode.Action, this);
            return repeatNode;
        }
        // Any other TokenType gives a null node, so the caller gets nothing for this token or its
        // children.
        Debug.LogError("TwoWayToken is not setup correctly, Has to be either 'If' or 'RepeatUntil', Was: " + TokenType);
        return null;
    }

    public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (!AllowedInteraction(eventData))
        {
            return;
        }
        base.OnDrag(eventData);
    }

    public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        if (!AllowedInteraction(eventData))
        {
            return;
        }
        base.OnEndDrag(eventData);
        // The picker only opens for a token that is still active, is not fading out, and has no
        // condition yet.
        if (gameObject.activeSelf && !IsFadingAndDeactivating && ConditionType == ConditionType.None)
        {
            ShowGlow();
            UIController.ShowColorPickerFor(this);
        }
    }

    public override void Setup(ActionType type, TokenInteractionType interactionType)
    {
        base.Setup(type, interactionType);
        // For example, If gives the key "TokenIfText".
        var tokenText = "Token" + type + "Text";
        GetComponentInChildren<Text>().text = Managers.LanguageManager.GetTextValue(tokenText);
        if (type == ActionType.If)
        {
            // ColoredImages takes the If sprites by position, so IfBackgroundSprites needs at
            // least as many entries as ColoredImages or the indexing throws. Other types keep
            // their existing sprites.
            var i = 0;
            IfIcon.IconComponent.sprite = IfIcon.IconSprite;
            TextShadow.effectColor = IfTokenTextShadowColor;

            foreach (var coloredImage in ColoredImages)
            {
                coloredImage.sprite = IfBackgroundSprites[i];
                i++;
            }
        }
    }
    public override void ShowSelectedGlow()
    {
        base.ShowSelectedGlow();
        foreach (var glowBackground in SelectionGlowBackgrounds)
        {
            // The extra selection backgrounds fade in over the shared fade duration. Passing false
            // makes the fade follow the time scale.
            glowBackground.CrossFadeAlpha(1f, TOKEN_SELECTION_GLOW_FADE, false);
        }
    }

    public override void HideSelectedGlow()
    {
        base.HideSelectedGlow();
        foreach (var glowBackground in SelectionGlowBackgrounds)
        {
            // This mirrors ShowSelectedGlow by fading the same backgrounds back to fully
            // transparent.
            glowBackground.CrossFadeAlpha(0f, TOKEN_SELECTION_GLOW_FADE, false);
        }
    }
}
