/*
 * Hands out one shared StandsOnTile instance for each ConditionType, so every call for a given
 * type returns the same object.
 */
using System.Collections.Generic;

namespace Radiant.Boxes.Condition
{
    public static class ConditionalFactory
    {
        /// <summary>
        /// Throws KeyNotFoundException for any value missing from the table, such as an integer
        /// cast to ConditionType.
        /// </summary>
        public static BoxesConditional GetCondition(ConditionType conditionType)
        {
            return s_conditions[conditionType];
        }
        public static readonly StandsOnTile OnBlue = new StandsOnTile(ConditionType.OnBlueTile, TileType.BlueTile, "OnBlue");
        public static readonly StandsOnTile OnGreen = new StandsOnTile(ConditionType.OnGreenTile, TileType.GreenTile, "OnGreen");
        public static readonly StandsOnTile OnRed = new StandsOnTile(ConditionType.OnRedTile, TileType.RedTile, "OnRed");
        public static readonly StandsOnTile OnYellow = new StandsOnTile(ConditionType.OnYellowTile, TileType.YellowTile, "OnYellow");
        /// <summary>
        /// ConditionType.None checks for the white tile.
        /// </summary>
        public static readonly StandsOnTile OnNone = new StandsOnTile(ConditionType.None, TileType.WhiteTile, "OnNone");

        /// <summary>
        /// Static fields are initialised in textual order. This table must stay below the fields
        /// above, or it would capture nulls.
        /// </summary>
        private static readonly Dictionary<ConditionType, BoxesConditional> s_conditions = new Dictionary<ConditionType, BoxesConditional>
        {
            {ConditionType.None, OnNone},
            {ConditionType.OnBlueTile, OnBlue},
            {ConditionType.OnGreenTile, OnGreen},
            {ConditionType.OnRedTile, OnRed},
            {ConditionType.OnYellowTile, OnYellow}
        };
    }
}
