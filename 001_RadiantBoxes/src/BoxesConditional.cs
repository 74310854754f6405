/*
 * Base for board conditions that uses the ConditionType's name as the condition name. Type can be
 * reassigned later without changing that name.
 */
using Radiant.Boxes.Condition;
using Radiant.Core.Conditon;

namespace Radiant.Boxes
{
    public abstract class BoxesConditional :  AConditional<BoxesGameBoard>
    {
        protected BoxesConditional(ConditionType type, string codeRepresentation) : base(type.ToString(), codeRepresentation)
        {
            Type = type;
        }

        public ConditionType Type { get; set; }
    }
}
