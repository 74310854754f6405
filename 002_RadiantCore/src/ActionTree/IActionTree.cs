/*
 * Declares the action tree. Each node runs its action on a game state and hands the resulting
 * state on, either to one next node or to an inside and an outside branch. The walk stops at a
 * null successor, at game over, or when the continue checker refuses.
 */
using Radiant.Core.Actions;

namespace Radiant.Core.ActionTree
{
    /// <summary>
    /// Returning false stops a node from passing the state on to its successor.
    /// </summary>
    public delegate bool ContinueChecker<TState>(TState gameState) where TState : IGameState;

    public interface IActionTreeNode<TState, TActionRoot>
    where TState : IGameState
    where TActionRoot : IAction<TState>
    {
        TActionRoot Action { get; }

        int Size { get; }

        TState Perform(TState gameState);

        /// <summary>
        /// Depth counts the nodes already walked. The shown nodes return the state unchanged once
        /// depth exceeds MAX_DEPTH.
        /// </summary>
        TState Perform(TState gameState, int depth, ContinueChecker<TState> continueCallback);

        void SetCallBackRecursive(OnPerform<TState, TActionRoot> onPerform);
    }

    public interface ISimpleActionNode<TState, TActionRoot> : IActionTreeNode<TState, TActionRoot>
      where TState : IGameState
      where TActionRoot : IAction<TState>
    {
        IActionTreeNode<TState, TActionRoot> NextNode { get; }
    }

    public interface ITwoBranchNode<TState, TActionRoot> : IActionTreeNode<TState, TActionRoot>
      where TState : IGameState
      where TActionRoot : IAction<TState>
    {
        IActionTreeNode<TState, TActionRoot> InsideBranch { get; }

        IActionTreeNode<TState, TActionRoot> OutsideBranch { get; }
    }

    public delegate void OnPerform<TState, in TAction>(TState state, TAction action)
    where TAction : IAction<TState>
    where TState : IGameState;
}
