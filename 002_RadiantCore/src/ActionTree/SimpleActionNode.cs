/*
 * Runs one simple action, reports the new state to the registered callback, and forwards that
 * state down a chain of next nodes. The chain ends at a null next node, at game over, at the depth
 * limit, or when the continue checker refuses.
 */
using Radiant.Core.Actions;

namespace Radiant.Core.ActionTree
{
    public sealed class SimpleActionNode<TState, TSimpleAction, TActionRoot> :
    AActionTreeNode<TState, TSimpleAction, TActionRoot>, ISimpleActionNode<TState, TActionRoot>
      where TState : IGameState
      where TSimpleAction : TActionRoot, ISimpleAction<TState>
      where TActionRoot : IAction<TState>
    {
        public SimpleActionNode(TSimpleAction action, IActionTreeNode<TState, TActionRoot> nextNode)
            : base(action)
        {
            if (action == null) throw new System.ArgumentNullException("action");

            NextNode = nextNode;
        }

        public IActionTreeNode<TState, TActionRoot> NextNode
        {
            get;
            private set;
        }

        public override int Size
        {
            get
            {
                // Counts this node plus the rest of the chain. For example, three chained nodes
                // give 3.
                return 1 + (NextNode == null ? 0 : NextNode.Size);
            }
        }

        public override TState Perform(TState gameState, int depth, ContinueChecker<TState> continueCallback)
        {
            if (depth > MAX_DEPTH) return gameState;
            if (gameState.IsGameOver) return gameState;

            // The action receives the incoming state, while the callback and the next node see
            // only the result.
            var newState = Action.Perform(gameState);
            var onPerform = OnPerform;
            if (onPerform != null)
            {
                onPerform(newState, Action);
            }

            if (newState.IsGameOver) return newState;

            // The checker judges the new state, so it can only stop the successor and never this
            // node's own action.
            if (NextNode == null || !continueCallback(newState))
            {
                return newState;
            }

            return NextNode.Perform(newState, depth + 1, continueCallback);
        }

        public override string ToString()
        {
            return Action.Name;
        }

        public override void SetCallBackRecursive(OnPerform<TState, TActionRoot> onPerform)
        {
            base.SetCallBackRecursive(onPerform);

            if (NextNode != null) NextNode.SetCallBackRecursive(onPerform);
        }
    }
}
