/*
 * Names an action that the tree runs against a state.
 */
namespace Radiant.Core.Actions
{
    public interface IAction<TState>
    {
        string Name { get; }
    }
}
