/*
 * A token that holds at most one nested token in the single Placement found among its children, so
 * tokens form a chain. Building the action tree, listing tokens and setting interaction all
 * recurse down that chain through the placed token. Awake caches the placement, so it must run
 * before any of those calls. Setup picks the arrow sprite and localized tooltip by action type.
 */
using Radiant.Boxes.Action;
using static Managers;
using Radiant.Boxes;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SimpleToken : AToken {

    private const int BOTTOM_SELECTION_HIGHLIGHT_OFFSET = 15;

    [System.Serializable]
    public struct BackgroundImageInfo
    {
        public Sprite ArrowImage;
        public ActionType ActionType;
    }

    protected Placement _placement;
    private RectTransform _stretchable;
    public Color TokenDesaturatedColor;
    public BackgroundImageInfo[] backgrounds;
    public Image SelectionGlowImageBack;

    public override Color DesaturatedColor
    {
        get { return TokenDesaturatedColor; }
    }

    protected override void Awake()
    {
        base.Awake();
        var child = rectTransform.Find("Stretchable");
        if (child != null)
        {
            _stretchable = child.GetComponent<RectTransform>();
        }
        _placement = GetComponentInChildren<Placement>();
    }

    public override Radiant.Core.ActionTree.IActionTreeNode<BoxesGameBoard, ABoxesAction> GetActionTreeNode(System.Action<ABoxesAction, AToken> registerTokenCallback)
    {
        // The child's subtree is built first, so this node wraps it; an empty placement passes
        // null and yields a leaf node.
        var child = _placement.TokenInPlacement;
        Radiant.Core.ActionTree.IActionTreeNode<BoxesGameBoard, ABoxesAction> childNode = null;
        if (child != null)
        {
            childNode = child.GetActionTreeNode(registerTokenCallback);
        }
        var simpleActionNode = ActionFactory.MakeSimpleNode(TokenType, childNode);
        // Because recursion finishes first, the deepest token is registered before its parents.
        registerTokenCallback(simpleActionNode.Action, this);

        return simpleActionNode;
    }


    /// <summary>
    /// Pre-order walk: A holding B holding C yields A, B, C.
    /// </summary>
    public override IEnumerable<AToken> GetAllChildTokens()
    {
        yield return this;
        if (_placement.TokenInPlacement != null)
        {
            foreach (var token in _placement.TokenInPlacement.GetAllChildTokens())
            {
                yield return token;
            }
        }
    }

    public override IPlacement DefaultPlacement { get { return _placement; } }
    public override IEnumerable<IPlacement> Placements
    {
        get
        {
            yield return _placement;
        }
    }

    public override void AllowInteractionRecursive(System.Func<AToken, bool> allowInteraction)
    {
        AllowInteraction = allowInteraction;
        // The same predicate is handed down, so every token in the chain shares it.
        if (_placement.TokenInPlacement) _placement.TokenInPlacement.AllowInteractionRecursive(allowInteraction);
    }

    public override void Setup(ActionType type, TokenInteractionType interactionType)
    {
        base.Setup(type, interactionType);
        // First throws if backgrounds has no entry for this type.
        var info = backgrounds.First(i => i.ActionType == type);
        Image arrowImg = transform.Find("Stretchable/Arrow").GetComponent<Image>();
        arrowImg.sprite = info.ArrowImage;
        // For a type named X the key becomes "TokenXText".
        var textKey = "Token" + type + "Text";
        var tooltipText = GetComponentInChildren<Text>();
        tooltipText.text = LanguageManager.GetTextValue(textKey);
    }

    public override void ShowSelectedGlow()
    {
        base.ShowSelectedGlow();
        // The back glow fades in alongside the base glow, using scaled time since ignoreTimeScale
        // is false.
        SelectionGlowImageBack.CrossFadeAlpha(1f, TOKEN_SELECTION_GLOW_FADE, false);
    }

    public override void HideSelectedGlow()
    {
        base.HideSelectedGlow();
        SelectionGlowImageBack.CrossFadeAlpha(0f, TOKEN_SELECTION_GLOW_FADE, false);
    }
}
