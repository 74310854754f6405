/*
 * A loop action that stores how many times to repeat. It accepts zero and refuses negative counts
 * when constructed.
 */
using System;
using Radiant.Core.Actions;

namespace Radiant.Boxes.Action
{
    public sealed class RepeatTimesAction : ABoxesAction, IRepeatTimesAction<BoxesGameBoard>
    {
        private readonly Int32 _repeatCount;

        public RepeatTimesAction(String name, Int32 repeatCount) : base(name, ActionType.RepeatTimes)
        {
            if (repeatCount < 0) throw new ArgumentOutOfRangeException("repeatCount", "The repeat count cannot be a negative number.");
            _repeatCount = repeatCount;
        }

        public Int32 RepeatCount { get { return _repeatCount; } }
    }
}
