using Radiant.Core.Actions;
using Radiant.Core.Conditon;

namespace Radiant.Core.ActionTree
{
    /// <summary>
    /// Contains a conditional action. If the condition fulfills, then perform the action until its 
    /// condition is not fullfilled anymore. 
    /// </summary>
    /// <typeparam name="TState">Type of gamestate.</typeparam>
    /// <typeparam name="TRepeatAction">Type of the action the node holds.</typeparam>
    /// <typeparam name="TActionRoot">Type of the overarching interface of the tree.</typeparam>
    /// <typeparam name="TConditional">Type of condition the Action uses.</typeparam>
    public sealed class RepeatUntilActionNode<TState, TRepeatAction, TActionRoot, TConditional> :
    TwoBranchNode<TState, TRepeatAction, TActionRoot>
    where TState : IGameState, System.IEquatable<TState>
    where TRepeatAction : TActionRoot, IConditionalAction<TState, TConditional>
    where TActionRoot : IAction<TState>
    where TConditional : AConditional<TState>
    {
        public RepeatUntilActionNode(
            TRepeatAction repeatUntilAction,
            IActionTreeNode<TState, TActionRoot> continueBranch,
            IActionTreeNode<TState, TActionRoot> doneBranch) :
                base(repeatUntilAction, continueBranch, doneBranch)
        {
        }

        /// <summary>
        /// Stops at depth 30 and returns the state unchanged, so a deep or cyclic tree ends instead
        /// of overflowing the stack.
        /// </summary>
        public override TState Perform(TState gameState, int depth, ContinueChecker<TState> continueCallback)
        {
            if (depth > MAX_DEPTH) return gameState;

            // Copies the handler once so every notification in this call uses the same delegate.
            var onPerform = OnPerform;

            // Observers are told before any repetition, so they hear of the node even when the
            // condition fails at once.
            onPerform?.Invoke(gameState, Action);

            if (InsideBranch != null)
            {
                int safetycounter = 0;
                // The inner branch is given the loop condition as its continue check, so it stops
                // partway once the condition no longer holds.
                while (Action.CheckCondition(gameState))
                {
                    gameState = InsideBranch.Perform(gameState, depth + 1,
                        gs => Action.CheckCondition(gs));

                    onPerform?.Invoke(gameState, Action);
                    // A finished game returns at once; neither the loop nor the outside branch
                    // runs.
                    if (gameState.IsGameOver) return gameState;

                    safetycounter++;
                    // A 31st pass throws, so a condition that never turns false fails loudly
                    // rather than hanging.
                    if (safetycounter > 30)
                    {
                        throw new System.InvalidOperationException("Endless loop detected.");
                    }

                }
            }

            // The outer branch runs only if the caller's check still allows it, and gets the
            // caller's check, not the loop condition.
            if (OutsideBranch != null && continueCallback(gameState))
            {
                return OutsideBranch.Perform(gameState, depth + 1, continueCallback);
            }

            return gameState;
        }
    }
}
