/*
 * Minimal state contract; the tree nodes stop their walk once IsGameOver is true.
 */
namespace Radiant.Core
{
    public interface IGameState
    {
        bool IsGameOver { get; }
    }
}
