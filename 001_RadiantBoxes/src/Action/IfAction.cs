/*
 * A branch action that holds one condition and hands each check straight to it, so it reports
 * whether the condition holds for a given board.
 */
using System;
using Radiant.Core;
using Radiant.Core.Actions;

namespace Radiant.Boxes.Action
{
    public sealed class IfAction : ABoxesAction, IConditionalAction<BoxesGameBoard, BoxesConditional>
    {
        private BoxesConditional _condition;

        public BoxesConditional Condition
        {
            get { return _condition; }
        }

        /// <summary>
        /// A null condition is rejected here, so CheckCondition never has to guard against one.
        /// </summary>
        public IfAction(String name, BoxesConditional condition)
            : base(name, ActionType.If)
        {
            if (condition == null) throw new ArgumentNullException("condition");

            _condition = condition;
        }

        #region IICondition implementation

        public Boolean CheckCondition(BoxesGameBoard gameState)
        {
            return _condition.CheckCondition(gameState);
        }

        #endregion
    }
}
