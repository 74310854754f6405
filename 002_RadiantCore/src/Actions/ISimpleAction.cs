/*
 * A one-step action that checks a state and maps it to a new one.
 */
namespace Radiant.Core.Actions
{
    public interface ISimpleAction<TState> : IAction<TState> 
    where TState : IGameState
    {
        bool IsValid(TState gamestate);
        TState Perform(TState gamestate);
    }
}
