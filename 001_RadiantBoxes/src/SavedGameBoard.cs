/*
 * Serializable snapshot of a BoxesGameBoard, built only from arrays and small classes with plain
 * fields. The board constructor splits board objects into line-of-sight enemies, which keep their
 * vision settings, and all other objects, which keep only their type. ToGameBoard reverses this,
 * rebuilding plain objects through BoardFactory and enemies as new instances. The defaults keep
 * every array non-null, so an empty snapshot still converts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Radiant.Core;

namespace Radiant.Boxes
{
    [Serializable]
    public class SavedGameBoard
    {
        public Loc[] StarsLocations;
        public int CollectedStars;
        public int Width;
        public int Height;
        public bool IsGameOver;

        public SavedBoardObject[] SimpleBoardObjects;
        public SavedLineOfSightEnemy[] LineOfSightEnemies;
        public SavedTile[] Tiles;

        /// <summary>
        /// Vision settings of a line-of-sight enemy, stored next to its location in
        /// SavedLineOfSightEnemy.
        /// </summary>
        [Serializable]
        public class LoSEnemy
        {
            public Direction VisionDirection;
            public int VisionLength;
        }

        [Serializable]
        public class SavedLineOfSightEnemy
        {
            public Loc Location;
            public LoSEnemy Item;
        }

        //the following classes are used because we can't serialize  dictionaries nor KeyValuePairs (cause those can't have a default constructor)

        [Serializable]
        public class SavedBoardObject
        {
            public Loc Location;
            public BoardObjectType Item;
        }

        [Serializable]
        public class SavedTile
        {
            public Loc Location;
            public TileType Item;
        }

        [Serializable]
        public class Loc
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// Empty arrays instead of nulls, so ToGameBoard can run its Select and ToDictionary calls
        /// on a default snapshot and gets a zero by zero board.
        /// </summary>
        public SavedGameBoard()
        {
            SimpleBoardObjects = new SavedBoardObject[0];
            LineOfSightEnemies = new SavedLineOfSightEnemy[0];
            StarsLocations = new Loc[0];
            CollectedStars = 0;
            Tiles = new SavedTile[0];
            Width = 0;
            Height = 0;
            IsGameOver = false;
        }

        public SavedGameBoard(BoxesGameBoard gamestate)
            : this()
        {
            // A null board leaves the defaults above in place.
            if (gamestate == null) return;

            // A missing star list is stored as an empty array.
            StarsLocations = gamestate.StarsLocations != null ? gamestate.StarsLocations.Select(i => new Loc(){X = i.X, Y = i.Y}).ToArray() : new Loc[0];
            CollectedStars = gamestate.CollectedStars;
            IsGameOver = gamestate.IsGameOver;
            Width = gamestate.BoardWidth;
            Height = gamestate.BoardHeight;

            var tmpLoSEnemies = new List<SavedLineOfSightEnemy>();
            var tmpSimpleBoardObjs = new List<SavedBoardObject>();
            // Example: a LineOfSightEnemy at (2,3) and a MovableBox at (0,0) give one
            // LineOfSightEnemies entry holding the direction and length, and one
            // SimpleBoardObjects entry holding only the MovableBox type.
            foreach (var boardObject in gamestate.BoardObjects)
            {
                if (boardObject.Value is LineOfSightEnemy)
                {
                    tmpLoSEnemies.Add(new SavedLineOfSightEnemy(){
                        Location = new Loc(){X = boardObject.Key.X, Y = boardObject.Key.Y},
                        Item = new LoSEnemy()
                                   {
                                       VisionDirection = ((LineOfSightEnemy) boardObject.Value).LookInDirection,
                                       VisionLength = ((LineOfSightEnemy) boardObject.Value).VisionLength
                                   }});
                }
                else
                {
                    tmpSimpleBoardObjs.Add(new SavedBoardObject() {Location = new Loc(){X = boardObject.Key.X, Y =  boardObject.Key.Y}, Item = boardObject.Value.Type});
                }
            }

            var tmpTiles = new List<SavedTile>();
            foreach (var tile in gamestate.Tiles)
            {
                tmpTiles.Add(new SavedTile(){Location = new Loc(){X = tile.Key.X, Y = tile.Key.Y}, Item = tile.Value});
            }

            SimpleBoardObjects = tmpSimpleBoardObjs.ToArray();
            LineOfSightEnemies = tmpLoSEnemies.ToArray();
            Tiles = tmpTiles.ToArray();
        }

        public BoxesGameBoard ToGameBoard()
        {
             return new BoxesGameBoard(Width, Height, IsGameOver, false, null,
                StarsLocations.Select(i => new Location(i.X, i.Y)).ToList(),
                CollectedStars,
                SimpleBoardObjects.ToDictionary(i => new Location(i.Location.X, i.Location.Y), j => BoardFactory.Get(j.Item))
                    .Concat(LineOfSightEnemies.ToDictionary(i => new Location(i.Location.X, i.Location.Y), j => (ABoxesBoardObject) new LineOfSightEnemy(j.Item.VisionLength, j.Item.VisionDirection))).ToDictionary(i => i.Key, i => i.Value),
                Tiles.ToDictionary(i => new Location(i.Location.X, i.Location.Y), j => j.Item));
        }
    }
}
