/*
 * Condition that holds when the tile under the hero's current location has the tile type given at
 * construction. Color returns that tile type.
 */
using Radiant.Boxes.Condition;

namespace Radiant.Boxes
{
    public class StandsOnTile : BoxesConditional
    {
        private readonly TileType _tiletype;

        public StandsOnTile(ConditionType type, TileType tiletype, string codeRepresentation) : base(type, codeRepresentation)
        {
            _tiletype = tiletype;
        }

        public TileType Color
        {
            get { return _tiletype; }
        }

        public override bool CheckCondition(BoxesGameBoard gameState)
        {
            return gameState.Tiles[gameState.HeroLocation] == _tiletype;
        }
    }
}
