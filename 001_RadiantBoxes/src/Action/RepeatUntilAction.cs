using System;
using Radiant.Core.Actions;

namespace Radiant.Boxes.Action
{
    /// <summary>
    /// A loop action whose CheckCondition reports the opposite of its stored condition.
    /// </summary>
    public sealed class RepeatUntilAction : ABoxesAction, IConditionalAction<BoxesGameBoard, BoxesConditional>
    {
        private readonly BoxesConditional _condition;

        public RepeatUntilAction(String name, BoxesConditional condition) : base(name, ActionType.RepeatUntil)
        {
            if (condition == null) throw new ArgumentNullException("repeatWhileFalse");

            _condition = condition;
        }

        public BoxesConditional Condition { get { return _condition; } }

        #region IConditionalAction<GameState> implementation

        /// <summary>
        /// True means keep repeating: it returns true while the condition is unmet and false once
        /// it holds.
        /// </summary>
        public Boolean CheckCondition(BoxesGameBoard gameState)
        {
            if (_condition.CheckCondition(gameState))
            {
                return false;
            }
            return true;
        }

        #endregion
    }
}
