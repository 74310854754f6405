/*
 * A fixed, non-draggable start token at the head of a chain: it builds a locked, preassembled
 * chain from parsed action-tree code and turns its attached chain back into an action tree or a
 * tree of placements. Assembly hides the play button and stops spawning, then builds tokens
 * recursively from the pool and hides them. After a delay it hands them to
 * LockedTokenChainManager, whose animation ends by turning both back on. Clicks go through to the
 * play button while a chain is attached, and attach and detach raise static events.
 */
using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Boxes.Parser;
using Radiant.Core.ActionTree;
using Radiant.Core.Actions;

using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OnStartToken : SimpleToken
{

	#region Actions
	/// <summary>
	/// Static, so subscribers hear these from any start token; raised when a token joins the chain
	/// and when a child detaches.
	/// </summary>
	public static event Action OnAttached;
	public static event Action OnDetached;
	#endregion


	[Serializable]
	public struct TokenTreeInfo {
		public string ActionTreeCode;
		public int Level;
	}

    public Transform dragPointForTutorial;

	protected override void Start()
	{
		base.Start();
		TokenType = ActionType.OnStart;
	}

	public bool HasTokenAttached
	{
		// True while this token's own placement holds the first token of the chain.
		get { return _placement.TokenInPlacement != null; }
	}

	#region DragEvents
    /// <summary>
    /// Empty handlers keep the start token from being dragged.
    /// </summary>
    public override void OnDrag(PointerEventData eventData){}
	public override void OnEndDrag(PointerEventData eventData){}
	public override void OnBeginDrag(PointerEventData eventData){}
	#endregion

    /// <summary>
    /// The callback collects each action together with the token that produced it, keyed by
    /// reference so two action objects share a key only when they are the same instance. With
    /// nothing attached, the empty tree is returned.
    /// </summary>
    public BoxesActionTree<AToken> GetActionTree()
    {
        AToken tokenTreeRoot = _placement.TokenInPlacement;
        if (tokenTreeRoot != null)
        {
            var actionToTokenMap = new Dictionary<ABoxesAction, AToken>(BoxesActionReferenceComparer.Instance);

            IActionTreeNode<BoxesGameBoard, ABoxesAction> boardActionTreeRootNode = tokenTreeRoot.GetActionTreeNode((action, token) => {
                actionToTokenMap.Add(action, token);
            });
            return new BoxesActionTree<AToken>(boardActionTreeRootNode, actionToTokenMap);
        }

        return BoxesActionTree<AToken>.Emtpy;
    }

    public override void TokenAttachedToChain()
    {
        UIController.ShowPlayButton();
        if(OnAttached != null) OnAttached();
    }

    public override IEnumerable<AToken> GetAllChildTokens()
    {
        if (_placement.TokenInPlacement)
            return _placement.TokenInPlacement.GetAllChildTokens();
        return Enumerable.Empty<AToken>();
    }

    /// <summary>
    /// Mirrors the action tree as placements: the root holds this token's own placement and each
    /// node holds the placement its action's token sits in. With no chain, a single node holding
    /// DefaultPlacement is returned.
    /// </summary>
    public TreeNodeMapping<IPlacement> GetPlacementTree()
	{
        AToken tokenTreeRoot = _placement.TokenInPlacement;
        if (tokenTreeRoot != null)
        {
            var actionToTokenMap = new Dictionary<ABoxesAction, AToken>(BoxesActionReferenceComparer.Instance);

            IActionTreeNode<BoxesGameBoard, ABoxesAction> boardActionTreeRootNode = tokenTreeRoot.GetActionTreeNode((action, token) =>
            {
                actionToTokenMap.Add(action, token);
            });

            return PlacementNode(actionToTokenMap, boardActionTreeRootNode, _placement);
        }

        return new TreeNodeMapping<IPlacement>(null) { Data = DefaultPlacement };
    }

    /// <summary>
    /// Recursively pairs each action node with the placement its token occupies. A null node ends a
    /// branch with a leaf holding that still-empty placement, so each open end of the chain appears
    /// in the tree. For example, a lone Forward yields a root holding _placement whose InNode leaf
    /// holds the Forward token's DefaultPlacement. If and RepeatUntil recurse into their inside and
    /// outside branches with the matching placements. Every action must be in actionMap from the
    /// same GetActionTreeNode pass; OnStart and unknown types yield null.
    /// </summary>
    private TreeNodeMapping<IPlacement> PlacementNode(Dictionary<ABoxesAction, AToken> actionMap, IActionTreeNode<BoxesGameBoard, ABoxesAction> node, IPlacement placement)
    {
        if (node == null)
        {
            return new TreeNodeMapping<IPlacement>(null) { Data = placement };
        }

        switch (node.Action.Type)
        {
            case ActionType.Forward:
            case ActionType.Left:
            case ActionType.Right:
            case ActionType.Backward:
                return new TreeNodeMapping<IPlacement>(node.Action)
                {
                    Data = placement,
                    InNode = PlacementNode(actionMap, (node as ISimpleActionNode<BoxesGameBoard,ABoxesAction>).NextNode, actionMap[node.Action].DefaultPlacement)
                };
            case ActionType.If:
            case ActionType.RepeatUntil:
                return new TreeNodeMapping<IPlacement>(node.Action)
                {
                    Data = placement,
                    InNode = PlacementNode(actionMap, (node as ITwoBranchNode<BoxesGameBoard,ABoxesAction>).InsideBranch, ((actionMap[node.Action] as TwoBranchToken).InsideBranchPlacement)),
                    OutNode = PlacementNode(actionMap, (node as ITwoBranchNode<BoxesGameBoard,ABoxesAction>).OutsideBranch, ((actionMap[node.Action] as TwoBranchToken).OutsideBranchPlacement))
                };
            case ActionType.OnStart:
            default:
                return null;
        }
    }

    /// <summary>
    /// Hides the play button only when the first slot is now empty; the detach event is raised in
    /// either case.
    /// </summary>
    public override void OnChildDetach(AToken detachedToken, int depth)
    {
        if(_placement.TokenInPlacement == null)
        {
            UIController.HidePlayButton();
        }
        if(OnDetached != null) OnDetached();
    }

    public override void OnPointerClick(PointerEventData eventData)
    {
        if (!AllowedInteraction(eventData)) {
            return;
        }

        // With a chain attached, the click is forwarded to the play button if that button is
        // enabled; the button is looked up by tag on each click.
        if ( _placement.TokenInPlacement != null)
        {
            Button playButton = GameObject.FindGameObjectWithTag("PlayButton").GetComponent<Button>();
            if (playButton.enabled)
            {
                playButton.OnPointerClick(eventData);
				TokenTouchSound.Play();
            }
        }
    }
	
	public override void OnPointerDown(PointerEventData eventData)
	{
		// Do nothing
	}

	/// <summary>
	/// Parses the code, builds its tokens under this token's placement and returns the parsed
	/// tree's Size. The tokens returned by GetAllChildTokens are hidden at once and revealed by the
	/// fall-in animation that starts after DELAY_BEFOR_TOKEN_LOCKS_ANIMATE_IN seconds.
	/// </summary>
	public int AssembleTokenTree(string actionTreeCode)
	{
        var actionTreeRoot = BoxesParser.ParseTree(actionTreeCode);

        UIController.HidePlayButton();
        UIController.ToolBox.AllowTokenSpawning = false;

        AToken tokenTreeRootToken = ConstructNode(actionTreeRoot, _placement);

        foreach (AToken child in tokenTreeRootToken.GetAllChildTokens())
        {
            child.gameObject.SetActive(false);
        }

        StartCoroutine(Utils.Wait(LockedTokenChainManager.DELAY_BEFOR_TOKEN_LOCKS_ANIMATE_IN, () => LockedTokenChainManager.SetupLockTokenAnimation(tokenTreeRootToken)));

		// ConstructNode left the end of the default chain closed to attaching; the first empty
		// placement found by following DefaultPlacement links is reopened here so the player can
		// extend the chain.
		IPlacement firstAvailablePlacement = Placement.LastDefaultPlacement(this);
		firstAvailablePlacement.AllowTokensToAttach = true;
		TokenPoolController.TimeStampForLastTokenInteraction = Time.time;

        return actionTreeRoot.Size;
    }

    /// <summary>
    /// Builds a token for the node into the given placement, and its children below it. A null node
    /// marks the end of a branch, and that empty placement is locked against attaching unless it is
    /// always open. Returns the built token, or null for an end, OnStart or unknown types.
    /// </summary>
    private AToken ConstructNode(IActionTreeNode<BoxesGameBoard,ABoxesAction> node, IPlacement placement)
    {
        if (node == null)
        {
            if(!placement.IsAlwaysOpen)
            {
                placement.AllowTokensToAttach = false;
            }
            return null;
        }

        switch (node.Action.Type)
        {
            case ActionType.Forward:
            case ActionType.Left:
            case ActionType.Right:
            case ActionType.Backward:
                return ConstructSimpleToken(node as ISimpleActionNode<BoxesGameBoard, ABoxesAction>, placement);
            case ActionType.If:
            case ActionType.RepeatUntil:
                return ConstructTwoBranchToken(node as ITwoBranchNode<BoxesGameBoard, ABoxesAction>, placement);
            case ActionType.OnStart:
            default:
                return null;
        }
    }

    /// <summary>
    /// Takes a pooled token for the action type and attaches it, then builds the next node into its
    /// default placement, so a straight chain is built depth-first from the top.
    /// </summary>
    private AToken ConstructSimpleToken(ISimpleActionNode<BoxesGameBoard, ABoxesAction> simpleNode, IPlacement placement)
    {
        var simpleToken = TokenPoolController.GetToken<SimpleToken>(simpleNode.Action.Type);
        simpleToken.gameObject.SetActive(true);
        AttachTokenToPlacement(simpleNode.Action.Type, placement, simpleToken);
        ConstructNode(simpleNode.NextNode, simpleToken.DefaultPlacement);
        return simpleToken;
    }

    /// <summary>
    /// Reads the action as a conditional to copy its condition type onto the token, then builds the
    /// inside branch before the outside branch.
    /// </summary>
    private AToken ConstructTwoBranchToken(ITwoBranchNode<BoxesGameBoard, ABoxesAction> twoBranchNode, IPlacement placement)
    {
        var twoBranchToken = TokenPoolController.GetToken<TwoBranchToken>(twoBranchNode.Action.Type);
        twoBranchToken.gameObject.SetActive(true);
        AttachTokenToPlacement(twoBranchNode.Action.Type, placement, twoBranchToken);
        var conditionalAction = twoBranchNode.Action as IConditionalAction<BoxesGameBoard,BoxesConditional>;
        twoBranchToken.ConditionType = conditionalAction.Condition.Type;
        twoBranchToken.ParameterPicker.SwitchToCurrentBackgrounds();

        ConstructNode(twoBranchNode.InsideBranch, twoBranchToken.InsideBranchPlacement);
        ConstructNode(twoBranchNode.OutsideBranch, twoBranchToken.OutsideBranchPlacement);
        return twoBranchToken;
    }

    /// <summary>
    /// Attaching is allowed only for the duration of this call, because ClosePlacement does nothing
    /// while attaching is off. The placement is snapped closed and then locked so nothing else can
    /// be dropped there, and the token's scale is reset to one after reparenting.
    /// </summary>
    private static void AttachTokenToPlacement(ActionType tokenType, IPlacement placement, AToken token)
    {
        token.Setup(tokenType, TokenInteractionType.Preassembled);
        placement.AllowTokensToAttach = true;
        placement.AttachChild(token);
        placement.ClosePlacement(true);
        placement.AllowTokensToAttach = false;
        token.rectTransform.localScale = Vector3.one;
    }

    /// <summary>
    /// Equality by identity, so the action-to-token maps hold each action object as its own key.
    /// </summary>
    private class BoxesActionReferenceComparer : IEqualityComparer<ABoxesAction>
    {
        public static readonly BoxesActionReferenceComparer Instance = new BoxesActionReferenceComparer();
        private BoxesActionReferenceComparer() { }

        public bool Equals(ABoxesAction x, ABoxesAction y)
        {
            return object.ReferenceEquals(x, y);
        }

        public int GetHashCode(ABoxesAction obj)
        {
            return obj.GetHashCode();
        }
    }

    public override void ShowSelectedGlow()
    {
		// leave blank, otherwise it replaces lock dimmer
    }

    public override void HideSelectedGlow()
    {
		// leave blank, otherwise it replaces lock dimmer
    }

    public override void Setup(ActionType type, TokenInteractionType interactionType)
    {
		// leave blank
    }
}
