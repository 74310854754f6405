/*
 * Runs its inside branch only when the action's condition holds for the current state, then may
 * continue with the outside branch. The game-over flag and a continue callback can stop the walk
 * early.
 */
using System;
using Radiant.Core.Actions;
using Radiant.Core.Conditon;

namespace Radiant.Core.ActionTree
{
    public sealed class IfActionNode<TState, TIfAction, TActionRoot, TConditional> :
        
        TwoBranchNode<TState, TIfAction, TActionRoot>
        where TState      : IGameState
        where TIfAction   : TActionRoot, IConditionalAction<TState, TConditional>
        where TActionRoot : IAction<TState>
        where TConditional: AConditional<TState>
    {
        public IfActionNode(
            TIfAction action,
            IActionTreeNode<TState, TActionRoot> trueBranch,
            IActionTreeNode<TState, TActionRoot> continueBranch )

            : base (action, trueBranch, continueBranch)
        {
        }

        public override TState Perform(TState gameState, int depth, ContinueChecker<TState> continueCallback)
        {
            // Past MAX_DEPTH (30) the state comes back untouched, which bounds recursion through
            // long or looping chains.
            if (depth > MAX_DEPTH) {
                return gameState;
            }

            // The callback fires on every visit, before the condition is checked. If InsideBranch
            // is null, the condition is never evaluated.
            OnPerform?.Invoke(gameState, Action);
            if (InsideBranch != null) {
                if (Action.CheckCondition(gameState)) {
                    gameState = InsideBranch.Perform(gameState, depth + 1, continueCallback);
                    // A game over inside the branch returns at once, skipping the outside branch.
                    if (gameState.IsGameOver)
                        return gameState;
                }
            }

            // The parameterless Perform passes a callback that always returns true.
            if (OutsideBranch != null && continueCallback(gameState)) {
                return OutsideBranch.Perform(gameState, depth + 1, continueCallback);
            }
            return gameState;
        }
    }
}
