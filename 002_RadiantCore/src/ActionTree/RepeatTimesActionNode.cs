using Radiant.Core.Actions;
using System;

namespace Radiant.Core.ActionTree
{

    /// <summary>
    ///  <c>RepeatTimesActionNode</c> Intended to hold the RepeatTimesAction.
    /// This action says how many times should you repeat what happens inside this Action Tree Node.
    /// </summary>
    /// <typeparam name="TState"> Must implement the IGameState interface </typeparam>
    /// <typeparam name="TRepeatAction"> Extends the IRepeatTimesAction and the TActionRoot</typeparam>
    /// <typeparam name="TActionRoot"> Top level type that is of Iaction </typeparam>
    public sealed class RepeatTimesActionNode<TState, TRepeatAction, TActionRoot> :
        
        TwoBranchNode<TState, TRepeatAction, TActionRoot>
        where TState         : IGameState
        where TRepeatAction  : TActionRoot,  IRepeatTimesAction<TState>
        where TActionRoot    : IAction<TState>
    {
        public RepeatTimesActionNode(
            TRepeatAction repeatTimesAction,
            IActionTreeNode<TState, TActionRoot> continueBranch,
            IActionTreeNode<TState, TActionRoot> doneBranch)

            : base (repeatTimesAction, continueBranch, doneBranch)
        {
        }

        public override TState Perform(TState gameState, int depth, ContinueChecker<TState> continueCallback)
        {
            if (depth > MAX_DEPTH)
                return gameState;

            if (InsideBranch != null) {                
                // A count of zero or less skips the body. With no inside branch nothing repeats
                // and no step is recorded.
                for (int i = 0; i < Action.RepeatCount; i++) {
                    // One step is recorded per iteration, each with the state from before that
                    // pass.
                    OnPerform?.Invoke(gameState, Action);
                    gameState = InsideBranch.Perform(gameState, depth + 1, continueCallback);
                    // Game over stops the remaining passes and skips the done branch.
                    if (gameState.IsGameOver)
                        return gameState;
                }
            }

            // Unlike IfActionNode, the done branch runs without consulting continueCallback.
            if (OutsideBranch != null) {
                return OutsideBranch.Perform(gameState, depth + 1, continueCallback);
            }

            return gameState;
        }
    }
}
