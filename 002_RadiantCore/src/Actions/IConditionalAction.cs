/*
 * An action bound to a condition; repeat nodes loop while CheckCondition holds for the state.
 */
using Radiant.Core.Conditon;
namespace Radiant.Core.Actions
{
    public interface IConditionalAction<TState,out TCondition> : IAction<TState>
    where TState : IGameState
    where TCondition : AConditional<TState>
    {
        TCondition Condition {get;}

        bool CheckCondition(TState gameState);
    }
}
