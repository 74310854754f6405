/*
 * Builds the movement actions and the action-tree nodes for the Boxes game, each call returning a
 * fresh instance. GetSimpleAction turns the four movement types into MoveAction objects with a
 * one-tile offset, and the Make methods wrap an action in a generic tree node along with its
 * branches for later steps.
 */
using System;
using Radiant.Core.ActionTree;
using Radiant.Core.Actions;

namespace Radiant.Boxes.Action
{
    public static class ActionFactory
    {
        /// <summary>
        /// Forward is +Y, Backward −Y, Left −X and Right +X (its Y defaults to 0). Every other
        /// type, such as If or RepeatTimes, returns null.
        /// </summary>
        public static SimpleAction GetSimpleAction(ActionType actionType)
        {
            switch (actionType)
            {
                case ActionType.Forward:
                    return new MoveAction("Forward", ActionType.Forward, 0, 1);
                case ActionType.Left:
                    return new MoveAction("Left", ActionType.Left, -1, 0);
                case ActionType.Right:
                    return new MoveAction("Right", ActionType.Right, 1);
                case ActionType.Backward:
                    return new MoveAction("Backward", ActionType.Backward, 0, -1);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The node holds whatever GetSimpleAction returns, so only the four movement types give it
        /// an action. A null nextNode is allowed.
        /// </summary>
        public static SimpleActionNode<BoxesGameBoard, SimpleAction, ABoxesAction> MakeSimpleNode(ActionType actionType, IActionTreeNode<BoxesGameBoard, ABoxesAction> nextNode = null)
        {
            var simpleAction = GetSimpleAction(actionType);
            return new SimpleActionNode<BoxesGameBoard, SimpleAction, ABoxesAction>(simpleAction, nextNode);
        }

        /// <summary>
        /// Wraps a new IfAction around the condition. IfAction throws at once on a null condition.
        /// </summary>
        public static IfActionNode<BoxesGameBoard, IfAction, ABoxesAction, BoxesConditional> MakeifNode(BoxesConditional condition, IActionTreeNode<BoxesGameBoard, ABoxesAction> trueBranch = null, IActionTreeNode<BoxesGameBoard, ABoxesAction> continueBranch = null)
        {
            return new IfActionNode<BoxesGameBoard, IfAction, ABoxesAction, BoxesConditional>(
                new IfAction("if", condition), trueBranch, continueBranch);
        }

        /// <summary>
        /// The RepeatUntilAction it builds reports true while the condition is still unmet.
        /// </summary>
        public static RepeatUntilActionNode<BoxesGameBoard, RepeatUntilAction, ABoxesAction, BoxesConditional> MakeRepeatUntilNode(BoxesConditional condition, IActionTreeNode<BoxesGameBoard, ABoxesAction> continueBranch = null, IActionTreeNode<BoxesGameBoard, ABoxesAction> doneBranch = null)
        {
            return new RepeatUntilActionNode<BoxesGameBoard, RepeatUntilAction, ABoxesAction, BoxesConditional>(new RepeatUntilAction("RepeatUntil", condition), continueBranch, doneBranch);
        }
        /// <summary>
        /// The count is checked in RepeatTimesAction, which throws on a negative value.
        /// </summary>
        public static RepeatTimesActionNode<BoxesGameBoard, RepeatTimesAction, ABoxesAction> MakeRepeatTimesNode(int repeatCount, IActionTreeNode<BoxesGameBoard, ABoxesAction> continueBranch = null, IActionTreeNode<BoxesGameBoard, ABoxesAction> doneBranch = null)
        {
            return new RepeatTimesActionNode<BoxesGameBoard, RepeatTimesAction, ABoxesAction>(new RepeatTimesAction("RepeatTimes", repeatCount), continueBranch, doneBranch);
        }
    }
}
