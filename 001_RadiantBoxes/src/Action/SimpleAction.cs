/*
 * Abstract action that subclasses complete by supplying Perform, which returns a board, and
 * IsValid, which tests one.
 */
namespace Radiant.Boxes.Action
{
	using Radiant.Core.Actions;

	public abstract class SimpleAction : ABoxesAction, ISimpleAction<BoxesGameBoard>
	{
		public abstract BoxesGameBoard Perform(BoxesGameBoard gamestate);

		public abstract bool IsValid(BoxesGameBoard gamestate);

		protected SimpleAction(string name, ActionType type)
			: base(name, type)
		{
		}
	}
}
