/*
 * Base for box-game actions that stores a name and an action type and bases equality and hashing
 * on that pair, so two distinct instances with the same name and type compare equal.
 */
namespace Radiant.Boxes.Action
{
	using System;
	using Radiant.Core.Actions;

	public abstract class ABoxesAction : IAction<BoxesGameBoard>, IEquatable<ABoxesAction>
	{
		private readonly ActionType _type;
		private readonly string _name;

		protected ABoxesAction(string name, ActionType type)
		{
			_type = type;
			_name = name;
		}

		public ActionType Type
		{
			get { return _type; }
		}

		public string Name
		{
			get { return _name; }
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as ABoxesAction);
		}

		/// <summary>
		/// Checks reference identity first; a null argument, including a non-action passed through
		/// Equals(object), returns false.
		/// </summary>
		public bool Equals(ABoxesAction other)
		{
			if (this == other) return true;
			else if (other == null) return false;
			else if (_type != other._type) return false;
			else if (_name != other._name) return false;
			else return true;
		}

		public override int GetHashCode()
		{
			return _type.GetHashCode() ^ _name.GetHashCode();
		}
	}
}
