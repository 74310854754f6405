/*
 * An action that exposes how many times it should be repeated.
 */
namespace Radiant.Core.Actions
{
    public interface IRepeatTimesAction<TState> : IAction<TState> 
    where TState : IGameState
    {
        int RepeatCount{get;}
    }
}
