/*
 * Wraps an action tree over BoxesGameBoard: it checks whether running the tree on a board ends in
 * a winning state, and renders the tree either as indented multi-line code or as one compact line.
 * Both renderers recurse over the same four node shapes: a simple action with a next node, and
 * three two-branch nodes (repeat-times, repeat-until, if) with an inside and an outside branch.
 * The generic subclass adds a map from actions to caller-chosen tokens, and that map is never
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Radiant.Boxes.Action;
using Radiant.Core;
using Radiant.Core.ActionTree;

namespace Radiant.Boxes
{
    public class BoxesActionTree : ActionTree<BoxesGameBoard, ABoxesAction>
    {
        public BoxesActionTree(IActionTreeNode<BoxesGameBoard, ABoxesAction> root) : base(root)
        {
        }

        public BoxesActionTree(ActionTree<BoxesGameBoard, ABoxesAction> actionTree) : this(actionTree.Root)
        {
        }

        public bool IsCorrectSolution(BoxesGameBoard gameBoard)
        {
            if (gameBoard == null) throw new System.ArgumentNullException("gameState");

            // Only the last result of Perform matters here. LastOrDefault gives null for an empty
            // sequence, and the next check reports that as unsolved instead of throwing.
            var result = Perform(gameBoard).LastOrDefault();

            if (result == null) //not a complete action tree.. or anything else gone wrong
                return false;

            return InVictoryState(result.GameBoard);
        }

        /// <summary>
        /// All of these must hold: the hero is alive and inside the board, and stands on the
        /// victory location when the board has one. When the board lists any stars, at least one
        /// must be collected. Example: with two stars, CollectedStars 1 passes and 0 fails; with no
        /// stars, any count passes.
        /// </summary>
        public static bool InVictoryState(BoxesGameBoard gameBoard)
        {
            return !gameBoard.HeroKilled 
                && gameBoard.WithinBoardBounds(gameBoard.HeroLocation)
                && (gameBoard.VictoryLocation == null || (gameBoard.HeroLocation == gameBoard.VictoryLocation))
                && (gameBoard.StarsLocations.Count == 0 || gameBoard.CollectedStars > 0);
        }

        protected override string DisplayTreeNode(IActionTreeNode<BoxesGameBoard, ABoxesAction> node, int indent)
        {
            if (node == null) return "";

            // Each cast below is tried in this order, and a node matching none of them falls
            // through to the unknown-node text.
            var simpleActionNode = node as SimpleActionNode<BoxesGameBoard, SimpleAction, ABoxesAction>;
            var repeatTimesNode =
                node as TwoBranchNode<BoxesGameBoard, RepeatTimesAction, ABoxesAction>;
            var repeatUntilNode =
                node as TwoBranchNode<BoxesGameBoard, RepeatUntilAction, ABoxesAction>;
            var ifNode =
                node as TwoBranchNode<BoxesGameBoard, IfAction, ABoxesAction>;

            // Builds a string of indent spaces, so indent 4 gives four spaces. Since every piece
            // is a space, the reversed concatenation order does not matter.
            var levelIndent = Enumerable.Repeat(" ", indent).Aggregate("", (str, i) => i + str);

            if (simpleActionNode != null)
            {
                // A simple action's successor keeps the same indent and goes on a new line only
                // when it renders to something. The last action in a chain therefore ends without
                // a trailing newline.
                var inside = DisplayTreeNode(simpleActionNode.NextNode, indent);
                return levelIndent + node.Action.Name + "();" + (!string.IsNullOrEmpty(inside) ? "\n" + inside : "");
            }
            else if (repeatTimesNode != null)
            {
                // Both branches are indented four more than this node. The verbatim literal below
                // keeps its line breaks and leading spaces, so the output is name and count, then
                // the braced inside branch, then the outside branch.
                var insideBrach = DisplayTreeNode(repeatTimesNode.InsideBranch, indent + 4);
                var outsideBrach = DisplayTreeNode(repeatTimesNode.OutsideBranch, indent + 4);
                var repeatTimes = repeatTimesNode.Action.RepeatCount;
                return $@"{levelIndent}{repeatTimesNode.Action.Name} ({repeatTimes})
        {levelIndent}{{
        {insideBrach}
        {levelIndent}}}
        {outsideBrach}";
            }
            else if (repeatUntilNode != null)
            {
                var insideBrach = DisplayTreeNode(repeatUntilNode.InsideBranch, indent + 4);
                var outsideBrach = DisplayTreeNode(repeatUntilNode.OutsideBranch, indent + 4);
                var condition = repeatUntilNode.Action.Condition.CodeRepresentation;
                return $@"{levelIndent}{repeatUntilNode.Action.Name} ({condition})
        {levelIndent}{{
        {insideBrach}
        {levelIndent}}}
        {outsideBrach}";
            }
            else if (ifNode != null)
            {
                var insideBrach = DisplayTreeNode(ifNode.InsideBranch, indent + 4);
                var outsideBrach = DisplayTreeNode(ifNode.OutsideBranch, indent + 4);
                return string.Format(@"{0}{1} ({2})
        {0}{{
        {3}
        {0}}}
        {4}", levelIndent, ifNode.Action.Name, ifNode.Action.Condition.CodeRepresentation,
                    insideBrach, outsideBrach);
            }
            else
            {
                // An unknown node still prints its action name, but with no indentation and
                // without visiting any children.
                return "Unknown ActionNode (" + node.Action.Name + ")";
            }
        }

        /// <summary>
        /// Uses the same traversal as DisplayTreeNode but on one line. Simple actions are joined by
        /// single spaces, and branch nodes print as Name(arg){inside}outside with no separator. For
        /// actions named Repeat, Move and Jump, a repeat of 3 around Move followed by Jump gives
        /// Repeat(3){Move}Jump.
        /// </summary>
        protected override string DisplayCompactActionTree(IActionTreeNode<BoxesGameBoard, ABoxesAction> node)
        {
            if (node == null) return "";

            var simpleActionNode = node as SimpleActionNode<BoxesGameBoard, SimpleAction, ABoxesAction>;
            var repeatTimesNode = node as TwoBranchNode<BoxesGameBoard, RepeatTimesAction, ABoxesAction>;
            var repeatUntilNode = node as TwoBranchNode<BoxesGameBoard, RepeatUntilAction, ABoxesAction>;
            var ifNode = node as TwoBranchNode<BoxesGameBoard, IfAction, ABoxesAction>;

            if (simpleActionNode != null)
            {
                var inside = DisplayCompactActionTree(simpleActionNode.NextNode);
                return node.Action.Name + (!String.IsNullOrEmpty(inside) ? " " + inside : "");
            }
            else if (repeatTimesNode != null)
            {
                var insideBrach = DisplayCompactActionTree(repeatTimesNode.InsideBranch);
                var outsideBrach = DisplayCompactActionTree(repeatTimesNode.OutsideBranch);
                var repeatTimes = repeatTimesNode.Action.RepeatCount;
                return string.Format(@"{0}({1}){{{2}}}{3}", repeatTimesNode.Action.Name, repeatTimes, insideBrach,
                    outsideBrach);
            }
            else if (repeatUntilNode != null)
            {
                var insideBrach = DisplayCompactActionTree(repeatUntilNode.InsideBranch);
                var outsideBrach = DisplayCompactActionTree(repeatUntilNode.OutsideBranch);
                // The indented form prints the condition's CodeRepresentation, while this compact
                // form prints its Name.
                var condition = repeatUntilNode.Action.Condition.Name;
                return string.Format(@"{0}({1}){{{2}}}{3}", repeatUntilNode.Action.Name, condition, insideBrach,
                    outsideBrach);
            }
            else if (ifNode != null)
            {
                return string.Format(@"{0}({1}){{{2}}}{3}", ifNode.Action.Name, ifNode.Action.Condition.Name,
                    DisplayCompactActionTree(ifNode.InsideBranch), DisplayCompactActionTree(ifNode.OutsideBranch));
            }
            else
            {
                return "Unknown ActionNode (" + node.Action.Name + ")";
            }
        }
    }

    public sealed class BoxesActionTree<TToken> : BoxesActionTree
    {
        /// <summary>
        /// Shared instance with no root and an empty token map.
        /// </summary>
        public static readonly BoxesActionTree<TToken> Emtpy = new BoxesActionTree<TToken>(null, null);

        public Dictionary<ABoxesAction, TToken> ActionToTokenMap { get; private set; }

        public BoxesActionTree(IActionTreeNode<BoxesGameBoard, ABoxesAction> root,
            Dictionary<ABoxesAction, TToken> actionToTokenMap) : base(root)
        {
            // A null map is replaced by an empty one, so readers of ActionToTokenMap never need a
            // null check.
            ActionToTokenMap = actionToTokenMap ?? new Dictionary<ABoxesAction, TToken>();
        }

        public BoxesActionTree(IActionTreeNode<BoxesGameBoard, ABoxesAction> root) : this(root, null)
        {
        }
    }
}
