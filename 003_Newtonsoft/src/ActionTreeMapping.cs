using Radiant.Boxes;
using Radiant.Boxes.Action;
using Radiant.Core.ActionTree;

public class TreeNodeMapping<TMapping>
{
    public TreeNodeMapping(ABoxesAction action)
    {
        Action = action;
    }

    public ABoxesAction Action { get; set; }
    public TreeNodeMapping<TMapping> InNode { get; set; }
    public TreeNodeMapping<TMapping> OutNode { get; set; }

    public TMapping Data { get; set; }
}

public static class ActionTreeUtils
{
    /// <summary>
    /// For simple actions the "in" node is the next action in sequence; for RepeatUntil and If it is
    /// the inside branch.
    /// </summary>
    public static IActionTreeNode<BoxesGameBoard, ABoxesAction> InNode(this IActionTreeNode<BoxesGameBoard, ABoxesAction> node)
    {
        switch (node.Action.Type)
        {
            case ActionType.Forward:
            case ActionType.Right:
            case ActionType.Left:
            case ActionType.Backward:
                return (node as ISimpleActionNode<BoxesGameBoard, ABoxesAction>).NextNode;
            case ActionType.RepeatUntil:
            case ActionType.If:
                return (node as ITwoBranchNode<BoxesGameBoard, ABoxesAction>).InsideBranch;
            default:
                return null;
        }
    }

    /// <summary>
    /// Only RepeatUntil and If have an "out" node; every other type returns null.
    /// </summary>
    public static IActionTreeNode<BoxesGameBoard, ABoxesAction> OutNode(this IActionTreeNode<BoxesGameBoard, ABoxesAction> node)
    {
        switch (node.Action.Type)
        {
            case ActionType.RepeatUntil:
            case ActionType.If:
                return (node as ITwoBranchNode<BoxesGameBoard, ABoxesAction>).OutsideBranch;
            default:
                return null;
        }
    }
}
