/*
 * Moves the hero one step by a fixed offset and returns the board that results, pushing a line of
 * movable boxes ahead when one is in the way. Perform checks outcomes in order (off the board,
 * death tile or blocked square, a deadly object, a push, enemy coverage) and stops at the first
 * that ends the move. It then collects stars. Board changes go through copied object dictionaries
 * passed to WithBoardObjects. IsValid is a separate and looser pre-check that looks only at bounds
 * and the object on the target square.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Radiant.Core;

namespace Radiant.Boxes.Action
{
    public sealed class MoveAction : SimpleAction
    {
        /// <summary>
        /// Tells MoveBoxes what the square a pushed box lands on holds, and so whether the chain
        /// goes on.
        /// </summary>
        private enum MoveResult
        {
            IntoEmpty,
            IntoWall,
            GetsDestroyed,
            IntoAnotherMoveable
        }

        private readonly Int32 _xMove;
        private readonly Int32 _yMove;

        /// <summary>
        /// Both offsets default to 0, so a caller that gives only xMove gets a purely horizontal
        /// move.
        /// </summary>
        public MoveAction(String name, ActionType type, Int32 xMove = 0, Int32 yMove = 0)
            : base(name, type)
        {
            _xMove = xMove;
            _yMove = yMove;
        }

        public Int32 XDelta
        {
            get { return _xMove; }
        }

        public Int32 YDelta
        {
            get { return _yMove; }
        }

        /// <summary>
        /// Example: hero at (2,2) moving Forward (0,1) targets (2,3).
        /// </summary>
        public override BoxesGameBoard Perform(BoxesGameBoard gameBoard)
        {
            Location currentCharacterLoc = gameBoard.HeroLocation;
            Location newCharacterLoc = new Location(currentCharacterLoc.X + XDelta, currentCharacterLoc.Y + YDelta);


            // Even off the board, the hero is first placed at the outside location and then the
            // game is ended.
            if (!gameBoard.WithinBoardBounds(newCharacterLoc))
            {
                var newGameState = PlaceCharacter(newCharacterLoc, gameBoard);
                return newGameState.WithGameOver(true);
            }

            var newTile = gameBoard.Tiles[newCharacterLoc];

            if (BoxesGameBoard.IsDeathTile(newTile) || !gameBoard.CanMoveInto(newCharacterLoc))
            {
                var newGameState = PlaceCharacter(newCharacterLoc,gameBoard);
                return newGameState.SetHeroIsKilled();
            }

            // A null entry means the square is empty and needs no push.
            ABoxesBoardObject newBoardObject = gameBoard.BoardObjects[newCharacterLoc];
            switch (newBoardObject)
            {
                case null:
                    break;
                default:
                    // A non-deadly, non-movable object leads to neither branch, and the hero is
                    // still placed on its square below.
                    if ((!newBoardObject.KillsHero) && (newBoardObject.IsMovable) )
                    {
                        //We can move the box into the new location.
                        var newDictionary = MoveBoxes(newCharacterLoc, gameBoard);
                        gameBoard = gameBoard.WithBoardObjects(newDictionary);
                    }
                    else if (newBoardObject.KillsHero)
                    {
                        gameBoard = PlaceCharacter(newCharacterLoc, gameBoard);
                        return gameBoard.SetHeroIsKilled();
                    }
                    break;
            }
            // The hero is placed after any push so that PlaceCharacter's copy already holds the
            // moved boxes.
            gameBoard = PlaceCharacter(newCharacterLoc, gameBoard);
            // Being killed by enemy coverage is checked only once the hero is on the square.
            if (gameBoard.AllEnemyCoveredTiles().Contains(newCharacterLoc))
            {
                return gameBoard.SetHeroIsKilled();
            }
            // The hero only reaches this point when it survives the move.
            gameBoard.CollectStarsOnTile(newCharacterLoc);

            return gameBoard;

        }

        /// <summary>
        /// Copies the objects, removes the entry at the hero's old square and writes the hero at
        /// the new one, which may overwrite an object there.
        /// </summary>
        private BoxesGameBoard PlaceCharacter(Location location, BoxesGameBoard previousState)
        {
            var newDictionary = previousState.BoardObjects.ToDictionary();
            newDictionary.Remove(previousState.HeroLocation);
            newDictionary[location] = BoxesHero.Instance;

            return previousState.WithBoardObjects(newDictionary);
        }

        /// <summary>
        /// Example, moving Right from (0,0) with boxes at (1,0) and (2,0) and (3,0) empty. Step 1
        /// writes box A to (2,0) and carries box B, which is movable there. Step 2 writes B to
        /// (3,0), which is empty, so the loop stops. Then (1,0) is cleared, leaving A at (2,0) and
        /// B at (3,0).
        /// </summary>
        private Dictionary<Location, ABoxesBoardObject> MoveBoxes(Location newCharacterLocation,BoxesGameBoard board)
        {
            //Move All the boxes that are in a col after the first move:
            //Depends on actions only being allowed to move one character.
            var newBoardObjects = board.BoardObjects.ToDictionary();
            Location curLoc = newCharacterLocation;
            ABoxesBoardObject next;
            // current is the object being carried. The first one is the object on the hero's
            // target square.
            ABoxesBoardObject current = newBoardObjects[curLoc];

            MoveResult moveResult;
            do
            {
                curLoc = new Location(curLoc.X + XDelta, curLoc.Y + YDelta);
                // TryGetValue leaves next null when the square is empty or absent, so the carried
                // object becomes null there.
                newBoardObjects.TryGetValue(curLoc, out next);

                newBoardObjects[curLoc] = current;
                current = next;
                // MoveBox reads the original board, not the copy, so it sees what used to sit on
                // curLoc.
                moveResult = MoveBox(curLoc, board);
            } while (moveResult == MoveResult.IntoAnotherMoveable);

            // A destroyed box was still written at curLoc in the loop, so it has to be taken out
            // here.
            if (moveResult == MoveResult.GetsDestroyed)
                newBoardObjects.Remove(curLoc);
            // The target square is emptied for the hero, whom Perform places afterwards.
            newBoardObjects.Remove(newCharacterLocation);

            return newBoardObjects;
        }

        /// <summary>
        /// The bounds check must come first: Tiles is only indexed for locations on the board.
        /// </summary>
        private static MoveResult MoveBox(Location moveLoc, BoxesGameBoard board)
        {
            //Logic here is that the Move is always valid at this point, since the box would have to move into a wall.
            if (!board.WithinBoardBounds(moveLoc))
            {
                return MoveResult.GetsDestroyed;
            }

            if (BoxesGameBoard.IsDeathTile(board.Tiles[moveLoc]))
            {
                return MoveResult.GetsDestroyed;
            }
            if (board.BoardObjects[moveLoc] == null) return MoveResult.IntoEmpty;
            if (board.BoardObjects[moveLoc].IsMovable) return MoveResult.IntoAnotherMoveable;

            return MoveResult.IntoWall;
        }

        /// <summary>
        /// Returns true when the game is not over, the target square is on the board and it is
        /// empty or holds a movable object. Tiles, and what lies beyond a box, are not checked.
        /// </summary>
        public override Boolean IsValid(BoxesGameBoard gamestate)
        {
            if(gamestate.IsGameOver) return false;

            Location currentCharacterLoc = gamestate.HeroLocation;
            Location newCharacterLoc = new Location(currentCharacterLoc.X + XDelta, currentCharacterLoc.Y + YDelta);

            if (!gamestate.WithinBoardBounds(newCharacterLoc))
            {
                return false;
            }

            var newBoardObject = gamestate.BoardObjects[newCharacterLoc];

            return gamestate.WithinBoardBounds(newCharacterLoc) && (newBoardObject == null || newBoardObject.IsMovable);
        }
    }
}
