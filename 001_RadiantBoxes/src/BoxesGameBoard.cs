/*
 * Holds the state of one Boxes puzzle board on top of the generic board base: tiles, board
 * objects, the hero, the victory location and the stars still on the board or already collected.
 * The constructors copy the star list and find the hero by scanning the objects. The With* and
 * SetHeroIsKilled methods build new boards instead of changing this one, and each new board finds
 * its hero again from its own objects. CollectStarsOnTile is the only method here that changes an
 * existing board. The enemy-coverage methods work out which tiles enemies watch, ToString draws
 * the board as text, and the equality members compare boards by value.
 */
using System;
using Radiant.Core;

using System.Collections.Generic;
using System.Linq;
using System.Text;
using Radiant.Core.Board;

namespace Radiant.Boxes
{
    /// <summary>
    /// Game board for the Boxes puzzle, with tiles of type TileType and objects derived from
    /// ABoxesBoardObject. Equality is by value, so two separately built boards with the same
    /// contents compare equal.
    /// </summary>
    public class BoxesGameBoard : AGameBoard<BoxesGameBoard, TileType, ABoxesBoardObject>,
        IEquatable<BoxesGameBoard>
    {
        #region Fields

        /// <summary>
        /// Set once in the constructor from whether any board object has the PlayerCharacter type.
        /// It is not a separate input.
        /// </summary>
        private readonly bool _containsHero;
        /// <summary>
        /// Key of the first PlayerCharacter object found. If there is no hero it keeps the default
        /// value of Location.
        /// </summary>
        private readonly Location _heroLocation;
        private readonly bool _heroKilled;
        private readonly Location _victoryLocation;
        /// <summary>
        /// A private copy of the caller's list, so that CollectStarsOnTile removing entries never
        /// changes the caller's list or another board's list.
        /// </summary>
        private readonly List<Location> _starsLocations;

        #endregion

        #region Initialization

        /// <summary>
        /// The four full constructors differ only in whether the objects and tiles arrive as a
        /// Dictionary or an IAccessor. Each one runs the same body after the base constructor has
        /// stored the objects.
        /// </summary>
        public BoxesGameBoard(int boardWidth,
            int boardHeight,
            bool isGameOver,
            bool heroKilled,
            Location victoryLocation,
            List<Location> starsLocations,
            int collectedStars,
            Dictionary<Location, ABoxesBoardObject> boardObjects,
            IAccessor<TileType> tiles)
            : base(boardWidth, boardHeight, isGameOver, boardObjects, tiles)
        {
            this._victoryLocation = victoryLocation;
            // A null list becomes empty, so the star methods can loop without null checks. ToList
            // copies the list, so each board owns its own stars.
            this._starsLocations = starsLocations != null ? starsLocations.ToList() : new List<Location>();
            this._collectedStars = collectedStars;
            this._heroKilled = heroKilled;
            // The BoardObjects filled in by the base constructor are used here. The hero is never
            // passed in and is always worked out from the objects.
            this._containsHero = BoardObjects.Any(i => i.Value.Type == BoardObjectType.PlayerCharacter);
            if (this.ContainsHero)
                this._heroLocation = BoardObjects.FirstOrDefault(i => i.Value.Type == BoardObjectType.PlayerCharacter).Key;
        }

        public BoxesGameBoard(int boardWidth,
            int boardHeight,
            bool isGameOver,
            bool heroKilled,
            Location victoryLocation,
            List<Location> starsLocations,
            int collectedStars,
            IAccessor<ABoxesBoardObject> boardObjects,
            Dictionary<Location, TileType> tiles)
            : base(boardWidth, boardHeight, isGameOver, boardObjects, tiles)
        {
            this._victoryLocation = victoryLocation;
            this._starsLocations = starsLocations != null ? starsLocations.ToList() : new List<Location>();
            this._collectedStars = collectedStars;
            this._heroKilled = heroKilled;
            this._containsHero = BoardObjects.Any(i => i.Value.Type == BoardObjectType.PlayerCharacter);
            if (this.ContainsHero)
                this._heroLocation = BoardObjects.FirstOrDefault(i => i.Value.Type == BoardObjectType.PlayerCharacter).Key;
        }

        public BoxesGameBoard(int boardWidth,
            int boardHeight,
            bool isGameOver,
            bool heroKilled,
            Location victoryLocation,
            List<Location> starsLocations,
            int collectedStars,
            IAccessor<ABoxesBoardObject> boardObjects,
            IAccessor<TileType> tiles)
            : base(boardWidth, boardHeight, isGameOver, boardObjects, tiles)
        {
            this._victoryLocation = victoryLocation;
            this._starsLocations = starsLocations != null ? starsLocations.ToList() : new List<Location>();
            this._collectedStars = collectedStars;
            this._heroKilled = heroKilled;
            this._containsHero = BoardObjects.Any(i => i.Value.Type == BoardObjectType.PlayerCharacter);
            if (this.ContainsHero)
                this._heroLocation = BoardObjects.FirstOrDefault(i => i.Value.Type == BoardObjectType.PlayerCharacter).Key;
        }

        /// <summary>
        /// Both collections are optional. The empty-board constructor calls this overload with both
        /// left null.
        /// </summary>
        public BoxesGameBoard(int boardWidth,
            int boardHeight,
            bool isGameOver,
            bool heroKilled,
            Location victoryLocation,
            List<Location> starsLocations,
            int collectedStars,
            Dictionary<Location, ABoxesBoardObject> boardObjects = null,
            Dictionary<Location, TileType> tiles = null)
            : base(boardWidth, boardHeight, isGameOver, boardObjects, tiles)
        {
            this._victoryLocation = victoryLocation;
            this._starsLocations = starsLocations != null ? starsLocations.ToList() : new List<Location>();
            this._collectedStars = collectedStars;
            this._heroKilled = heroKilled;
            this._containsHero = BoardObjects.Any(i => i.Value.Type == BoardObjectType.PlayerCharacter);
            if (this.ContainsHero)
                this._heroLocation = BoardObjects.FirstOrDefault(i => i.Value.Type == BoardObjectType.PlayerCharacter).Key;
        }

        /// <summary>
        /// An empty board: no hero, victory location, stars or objects, and default tiles.
        /// </summary>
        public BoxesGameBoard(int boardWidth, int boardHeight)
            : this(boardWidth, boardHeight, false, false, null, null, 0)
        {
        }

        /// <summary>
        /// Builds a 0 by 0 board by calling the empty-board constructor.
        /// </summary>
        public BoxesGameBoard() : this(0, 0)
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The only field besides the star list that can change after construction;
        /// CollectStarsOnTile increments it.
        /// </summary>
        private int _collectedStars;
        public int CollectedStars { get { return _collectedStars; } }

        public Location HeroLocation
        {
            get { return _heroLocation; }
        }

        public bool ContainsHero
        {
            get { return _containsHero; }
        }

        public bool HeroKilled
        {
            get
            {
                return _heroKilled;
            }
        }

        public Location VictoryLocation
        {
            get { return _victoryLocation; }
        }

        public List<Location> StarsLocations
        {
            get { return _starsLocations; }
        }

        /// <summary>
        /// The tile the base board uses where none is given. ToString draws it as ".".
        /// </summary>
        public override TileType DefaultTile
        {
            get { return TileType.WhiteTile; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The edge tile counts as deadly as well as both kinds of trap, so moving off the playable
        /// area into an edge kills the hero.
        /// </summary>
        public static bool IsDeathTile(TileType nextTile)
        {
            return nextTile == TileType.FallThroughDeathTrapTile ||
            nextTile == TileType.CollisionDeathTrapTile ||
            nextTile == TileType.EdgeTile;
        }

        /// <summary>
        /// Gathers every tile an enemy threatens: each Enemy's own square plus, for a
        /// LineOfSightEnemy, the tiles it can see. Duplicates merge because the result is a set.
        /// The set is rebuilt from the current objects on every call.
        /// </summary>
        public HashSet<Location> AllEnemyCoveredTiles()
        {
            var enemies = BoardObjects
                .Where(boardObject => boardObject.Value is Enemy)
                .Select(boardObject => new { Location = boardObject.Key, Enemy = boardObject.Value as Enemy });

            HashSet<Location> coveredTileLocations = new HashSet<Location>();

            foreach (var enemyLocation in enemies)
            {
                coveredTileLocations.Add(enemyLocation.Location);

                // Any other Enemy covers only the square it stands on.
                if (enemyLocation.Enemy is LineOfSightEnemy)
                {
                    var lineOfSightEnemy = enemyLocation.Enemy as LineOfSightEnemy;
                    // An enemy with no positive vision length covers only its own square.
                    if (lineOfSightEnemy.VisionLength <= 0)
                    {
                        continue;
                    }

                    coveredTileLocations.UnionWith(AllEnemyCoveredTiles(lineOfSightEnemy, enemyLocation.Location));
                }
            }

            return coveredTileLocations;
        }

        /// <summary>
        /// Walks outward from the enemy one tile at a time in the direction it faces, up to
        /// VisionLength tiles. North increases Y and East increases X. The enemy's own square is
        /// not included.
        /// </summary>
        public HashSet<Location> AllEnemyCoveredTiles(LineOfSightEnemy enemy, Location enemyLocation)
        {
            HashSet<Location> coveredLocations = new HashSet<Location>();
            Direction enemyDir = enemy.LookInDirection;

            for (int i = 1; i <= enemy.VisionLength; ++i)
            {
                // This starting value is used only when the direction matches none of the four
                // cases.
                Location tileLocation = Location.Origin;
                switch (enemyDir)
                {
                    case Direction.North:
                        {
                            tileLocation = new Location(enemyLocation.X, enemyLocation.Y + i);
                            break;
                        }
                    case Direction.South:
                        {
                            tileLocation = new Location(enemyLocation.X, enemyLocation.Y - i);
                            break;
                        }
                    case Direction.West:
                        {
                            tileLocation = new Location(enemyLocation.X - i, enemyLocation.Y);
                            break;
                        }
                    case Direction.East:
                        {
                            tileLocation = new Location(enemyLocation.X + i, enemyLocation.Y);
                            break;
                        }
                    default:
                        {
                            break;
                        }
                }

                //if the vision extends outside the board, then just stop the loop.
                if (!this.WithinBoardBounds(tileLocation))
                {
                    break;
                }

                //This location contains an object.  Add it and then break out of the
                //loop since the vision has been stopped.  Explicitly do not add
                //player trails as something that would cover enemy vision.
                if (this.BoardObjects.Contains(tileLocation) && this.BoardObjects[tileLocation].Type != BoardObjectType.PlayerTrail)
                {
                    coveredLocations.Add(tileLocation);
                    break;
                }

                coveredLocations.Add(tileLocation);
            }

            return coveredLocations;
        }

        /// <summary>
        /// Rebuilds the full coverage set on every call, so a caller checking many tiles may prefer
        /// to call AllEnemyCoveredTiles once.
        /// </summary>
        public bool IsTileCoveredByEnemy(Location location)
        {
            return AllEnemyCoveredTiles().Contains(location);
        }

        /// <summary>
        /// Compares coordinates one by one. The list may hold the same location more than once, and
        /// each copy is counted, so the result can be greater than 1.
        /// </summary>
        public int GetStarsInLocation(Location location)
        {
            int starsFound = 0;
            foreach (var starLocation in StarsLocations)
            {
                if (starLocation.X == location.X &&
                    starLocation.Y == location.Y)
                {
                    ++starsFound;
                }
            }
            return starsFound;
        }

        /// <summary>
        /// Changes this board in place rather than returning a new one: each matching star is
        /// removed and adds 1 to CollectedStars. The matches are collected first because removing
        /// items from a list while a foreach walks it throws.
        /// </summary>
        public void CollectStarsOnTile(Location location)
        {
            List<int> locationsToRemove = new List<int>();
            int index = 0;

            foreach (var starLocation in StarsLocations)
            {
                if (starLocation.X == location.X && starLocation.Y == location.Y)
                {
                    locationsToRemove.Add(index);
                    _collectedStars++;
                }
                ++index;
            }
            // Indices are removed from the highest down so that earlier removals do not shift the
            // later ones. For example, matches at indices 1 and 3: removing 3 first leaves index 1
            // still pointing at the right star.
            for (index = locationsToRemove.Count - 1; index >= 0; --index)
            {
                _starsLocations.RemoveAt(locationsToRemove[index]);
            }
        }

        #endregion

        #region Equality Methods

        /// <summary>
        /// Returns a new board with the objects replaced. The hero flags and location are worked
        /// out again from the new objects, so moving the hero object moves HeroLocation.
        /// </summary>
        public override BoxesGameBoard WithBoardObjects(Dictionary<Location, ABoxesBoardObject> boardObjects)
        {
            return new BoxesGameBoard(this.BoardWidth,
                this.BoardHeight,
                this.IsGameOver,
                this.HeroKilled,
                this.VictoryLocation,
                this.StarsLocations,
                this.CollectedStars,
                boardObjects,
                this.Tiles);
        }

        /// <summary>
        /// Returns this same instance when the flag is unchanged, avoiding a copy of the whole
        /// board.
        /// </summary>
        public override BoxesGameBoard WithGameOver(bool isGameOver)
        {
            if (isGameOver == this.IsGameOver)
            {
                return this;
            }

            return new BoxesGameBoard(this.BoardWidth,
                this.BoardHeight,
                isGameOver,
                this.HeroKilled,
                this.VictoryLocation,
                this.StarsLocations,
                this.CollectedStars,
                this.BoardObjects,
                this.Tiles);
        }

        /// <summary>
        /// Always builds a new board with both IsGameOver and HeroKilled set to true, even if they
        /// were already set.
        /// </summary>
        public BoxesGameBoard SetHeroIsKilled()
        {
            return new BoxesGameBoard(this.BoardWidth,
                this.BoardHeight,
                true, //set game over as well.
                true, //here's where we actually set HeroKilled
                this.VictoryLocation,
                this.StarsLocations,
                this.CollectedStars,
                this.BoardObjects,
                this.Tiles);
        }

        /// <summary>
        /// Returns a new board with the tiles replaced and every other value carried over.
        /// </summary>
        public override BoxesGameBoard WithTiles(Dictionary<Location, TileType> tiles)
        {
            return new BoxesGameBoard(this.BoardWidth,
                this.BoardHeight,
                this.IsGameOver,
                this.HeroKilled,
                this.VictoryLocation,
                this.StarsLocations,
                this.CollectedStars,
                this.BoardObjects,
                tiles);
        }

        /// <summary>
        /// Anything that is not a BoxesGameBoard becomes null, and the typed Equals returns false
        /// for null.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as BoxesGameBoard);
        }

        /// <summary>
        /// Checks the cheap scalar values first and the collections last, returning false at the
        /// first difference. Stars, tiles and objects are compared with Utils.ListEqual.
        /// </summary>
        public bool Equals(BoxesGameBoard other)
        {
            if (ReferenceEquals(this, other)) return true;
            if (ReferenceEquals(other, null)) return false;
            if (this.IsGameOver != other.IsGameOver) return false;
            if (this.BoardHeight != other.BoardHeight) return false;
            if (this.BoardWidth != other.BoardWidth) return false;
            if (this.CollectedStars != other.CollectedStars) return false;
            if (this.VictoryLocation != other.VictoryLocation) return false;
            if (!Utils.ListEqual(this.StarsLocations, other.StarsLocations)) return false;
            if (!Utils.ListEqual(this.Tiles, other.Tiles)) return false;
            if (!Utils.ListEqual(this.BoardObjects, other.BoardObjects)) return false;

            return true;
        }

        /// <summary>
        /// Combines the values with XOR. CollectedStars is shifted by one before mixing. Tiles and
        /// objects are folded with XOR from a starting value of 0, so their order does not change
        /// the hash.
        /// </summary>
        public override int GetHashCode()
        {
            return this.IsGameOver.GetHashCode() ^
                this.BoardHeight.GetHashCode() ^
                this.BoardWidth.GetHashCode() ^
                ((this.CollectedStars + 1) ^ this.VictoryLocation.GetHashCode() ^
                    this.Tiles.Aggregate(0, (i, j) => i.GetHashCode() ^ j.GetHashCode()) ^
                    this.BoardObjects.Aggregate(0, (i, j) => i.GetHashCode() ^ j.GetHashCode()));
        }

        #endregion

        #region Debug Logging

        /// <summary>
        /// Draws the board as text, one line per row, starting from the top row (Y = BoardHeight -
        /// 1) so that North appears up. Each cell is a tile symbol followed by "&amp;" markers for
        /// what sits on it, and cells are separated by spaces.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();

            for (int i = BoardHeight - 1; i >= 0; --i)
            {
                for (int j = 0; j < BoardWidth; ++j)
                {
                    string tile = ".";
                    // Tiles and BoardObjects are indexed as [x, y]: j is the column and i is the
                    // row.
                    if (Tiles[j, i] != TileType.WhiteTile)
                    {
                        switch (Tiles[j, i])
                        {
                            case TileType.GreenTile:
                                {
                                    tile = "G";
                                    break;
                                }
                            case TileType.BlueTile:
                                {
                                    tile = "B";
                                    break;
                                }
                            case TileType.RedTile:
                                {
                                    tile = "R";
                                    break;
                                }
                            // Edge tiles print as a blank, so the board's border shows as empty
                            // space.
                            case TileType.EdgeTile:
                                {
                                    tile = " ";
                                    break;
                                }
                            // Both kinds of death trap print as "D", so the text does not tell
                            // them apart.
                            case TileType.FallThroughDeathTrapTile:
                                {
                                    tile = "D";
                                    break;
                                }
                            case TileType.CollisionDeathTrapTile:
                                {
                                    tile = "D";
                                    break;
                                }
                            case TileType.YellowTile:
                                {
                                    tile = "Y";
                                    break;
                                }
                            default:
                                {
                                    break;
                                }
                        }
                    }
                    // Only movable boxes and static enemies get a marker. Any other object leaves
                    // just the tile symbol.
                    if (BoardObjects[j, i] != null)
                    {
                        switch (BoardObjects[j, i].Type)
                        {
                            case BoardObjectType.MovableBox:
                                {
                                    tile += "&#";
                                    break;
                                }
                            case BoardObjectType.StaticEnemy:
                                {
                                    tile += "&E";
                                    break;
                                }
                            default:
                                {
                                    break;
                                }
                        }
                    }
                    if (VictoryLocation != null && VictoryLocation.X == j && VictoryLocation.Y == i)
                    {
                        tile += "&V";
                    }
                    if (HeroLocation != null && HeroLocation.X == j && HeroLocation.Y == i)
                    {
                        tile += "&P";
                    }
                    // Every star at this cell adds its own "&*", so a cell with two stars shows
                    // the marker twice.
                    foreach (var location in StarsLocations)
                    {
                        if (location.X == j && location.Y == i)
                        {
                            tile += "&*";
                        }
                    }
                    // Example: a green tile holding a box with the hero on it prints as "G&#&P ".
                    builder.Append(tile + " ");
                }
                builder.AppendLine();
            }

            return builder.ToString();
        }

        #endregion
    }
}
