/*
 * Keeps one shared instance of each fixed board object with a lookup by type, and turns a text
 * layout into a BoxesGameBoard. ParseBoard splits the text into whitespace-separated tiles and
 * treats their count as a square grid. It reads the codes in each tile into placed objects,
 * special tile colours, target locations and a character location. Plain enemies, boxes and the
 * hero on a parsed board are the same shared instances that Get returns, while each line-of-sight
 * enemy is a new object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Radiant.Core;

namespace Radiant.Boxes
{
    public static class BoardFactory
    {
        #region BoardObjects

        public static readonly SimpleBoardObject PlayerTrail =
            new SimpleBoardObject(BoardObjectType.PlayerTrail, false, false);
        public static readonly StaticEnemy StaticEnemy = StaticEnemy.Instance;
        public static readonly MovableBox MovableBox = MovableBox.Instance;
        public static readonly BoxesHero Hero = BoxesHero.Instance;

        /// <summary>
        /// Static fields initialise in the order they appear, so the four fields above are set
        /// before this dictionary reads their Type; moving it above them would dereference a null
        /// field. Only these four instances are registered.
        /// </summary>
        private static readonly Dictionary<BoardObjectType, ABoxesBoardObject> s_boardObjects
            = new Dictionary<BoardObjectType, ABoxesBoardObject>
              {
                  { PlayerTrail.Type, PlayerTrail }, 
                  { MovableBox.Type, MovableBox }, 
                  { StaticEnemy.Type, StaticEnemy }, 
                  {Hero.Type, Hero}
              };

        /// <summary>
        /// Any type not among the four registered ones throws ArgumentOutOfRangeException instead
        /// of returning null.
        /// </summary>
        public static ABoxesBoardObject Get(BoardObjectType type)
        {
            if (s_boardObjects.ContainsKey(type))
            {
                return s_boardObjects[type];
            }

            throw new ArgumentOutOfRangeException(
                "type", type, "The board object " + type + " was not found in BoardFactory");
        }

        #endregion

        #region Boards

        /// <summary>
        /// Each run of non-whitespace is one tile; line breaks carry no meaning, so rows come only
        /// from the tile count.
        /// </summary>
        private static readonly Regex s_lineMatcher = new Regex(@"\s*(?<tile>[^\s]+)", RegexOptions.Compiled);

        public static BoxesGameBoard ParseBoard(string boardStr)
        {
            // Matches are reversed so the last tile in the text comes first, which makes row y = 0
            // the bottom line of the layout.
            List<Match> matches = s_lineMatcher.Matches(boardStr).Cast<Match>().Reverse().ToList();
            // The board is taken to be square: 25 tiles give a 5 x 5 board. Tiles beyond
            // boardSize squared are ignored, so 26 tiles also give 5 x 5.
            int boardSize = (int)Math.Sqrt(matches.Count);

            // Stays null when no tile holds 'V' and is passed to the board that way; with several
            // 'V' tiles the last one read wins.
            Location characterLoc = null;
            var boardObjects = new Dictionary<Location, ABoxesBoardObject>();
            // Written by indexer, so a later colour or death-trap code on the same tile replaces
            // an earlier one, e.g. "YB" ends as BlueTile.
            var specialTiles = new Dictionary<Location, TileType>();
            var playerTargets = new List<Location>();
            // Catches a second 'P' on a different tile; two objects on one tile already fail in
            // Dictionary.Add with ArgumentException, e.g. "P#".
            bool heroCreated = false;

            for (int y = 0; y < boardSize; y++)
            {
                for (int x = 0; x < boardSize; x++)
                {
                    var loc = new Location(x, y);
                    // Because the list is reversed, column x is counted back from the end of the
                    // reversed row. On a 5 x 5 board, tile (x 0, y 0) reads index 4.
                    string tile = matches[(y * boardSize) + (boardSize - 1 - x)].Groups["tile"].Value;

                    // Splits a tile into codes: an enemy with an optional digit and compass
                    // letter, or one single-character code. Characters matching none are skipped,
                    // so "#?" places just a box.
                    IEnumerable<Match> codeMatches = Regex.Matches(tile, @"E([0-9][ESNW])?|\.|X|D|V|\*|Y|B|R|G|P|#").Cast<Match>();
                    IEnumerable<string> objects =
                        codeMatches.Where(value => value.Success).Select(value => value.Value);
                    foreach (string token in objects)
                    {
                        if (token.StartsWith("E"))
                        {
                            // A token such as "E3N" yields a LineOfSightEnemy with count 3 facing
                            // North; the regex admits only a digit and then E, S, N or W, so
                            // int.Parse cannot fail and the None default is always replaced.
                            if (token.Length == 3)
                            {
                                var count = int.Parse(token.Substring(1, 1));
                                var dir = Direction.None;
                                switch (token.Substring(2))
                                {
                                    case "W":
                                        dir = Direction.West;
                                        break;
                                    case "S":
                                        dir = Direction.South;
                                        break;
                                    case "N":
                                        dir = Direction.North;
                                        break;
                                    case "E":
                                        dir = Direction.East;
                                        break;
                                }
                                boardObjects.Add(loc, new LineOfSightEnemy(count, dir));
                            }
                            else
                            {
                                // A bare "E" reuses the shared static enemy.
                                boardObjects.Add(loc, StaticEnemy.Instance);
                            }
                            // The enemy token is fully handled here, so the character switch below
                            // is skipped.
                            continue;
                        }
                        foreach (char c in token)
                        {
                            switch (c)
                            {
                                // '.' and 'X' are accepted but add nothing to the board.
                                case '.':
                                case 'X':
                                    break;
                                case 'D':
                                    specialTiles[loc] = TileType.FallThroughDeathTrapTile;
                                    break;
                                case 'V':
                                    characterLoc = loc;
                                    break;
                                case '*':
                                    // A list, so the same location appears twice if its tile
                                    // repeats '*'.
                                    playerTargets.Add(loc);
                                    break;
                                case 'Y':
                                    specialTiles[loc] = TileType.YellowTile;
                                    break;
                                case 'B':
                                    specialTiles[loc] = TileType.BlueTile;
                                    break;
                                case 'R':
                                    specialTiles[loc] = TileType.RedTile;
                                    break;
                                case 'G':
                                    specialTiles[loc] = TileType.GreenTile;
                                    break;
                                case 'P':
                                    if (heroCreated)
                                    {
                                        throw new InvalidOperationException("Cannot have two player characters on the board.");
                                    }
                                    boardObjects.Add(loc, Hero);
                                    heroCreated = true;
                                    break;
                                case '#':
                                    boardObjects.Add(loc, MovableBox.Instance);
                                    break;
                            }
                        }
                    }
                }
            }

            // Width and height are both boardSize.
            var board = new BoxesGameBoard(boardSize, boardSize, false, false, characterLoc, playerTargets, 0,
                                                        boardObjects, specialTiles);

            return board;
        }
        #endregion
    }
}
