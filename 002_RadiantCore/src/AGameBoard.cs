using Radiant.Core.Board;

namespace Radiant.Core
{
    /// <summary>
    /// The base of all game boards.  Doesn't use generics.
    /// </summary>
    public abstract class AGameBoard : IGameState
    {
        /// <summary>
        /// Dimensions and the game-over flag are fixed at construction, so a changed board is a new
        /// instance.
        /// </summary>
        protected readonly int     boardWidth;
        protected readonly int     boardHeight;
        protected readonly bool    isGameOver;


        /// <returns>Wether you can move into this tile</returns>
        /// <param name="location">Location trying to move into.</param>
        public abstract bool CanMoveInto(Location location);


        /// <summary>
        /// The sizes are not checked. A zero width or height gives a board where every location is
        /// out of bounds.
        /// </summary>
        protected AGameBoard(int boardWidth, int boardHeight, bool isGameOver)
        {
            this.boardWidth    = boardWidth;
            this.boardHeight   = boardHeight;
            this.isGameOver    = isGameOver;
        }

        public int BoardHeight {
            get { return boardHeight; }
        }
        
        public int BoardWidth {
            get { return boardWidth; }
        }
       
        /// <summary>
        /// The boardWidth has to x starting at 0 going until
        /// less than boardWidth.  The boardHeight has to be
        /// y starting at 0 going until less than boardHeight.
        /// </summary>
        /// <param name="newLoc">New location.</param>
        /// <returns>True if the newLoc(arg0) is in the range of the boardWidth and boardHeight.</returns>
        public bool WithinBoardBounds(Location newLoc)
        {
            // Example for a 5-wide board: x = 4 is inside, while x = 5 and x = -1 are outside.
            if (newLoc.X < 0 || newLoc.Y < 0)
                return false;
            else if (newLoc.X >= boardWidth || newLoc.Y >= boardHeight)
                return false;
            return true;
        }

       
        public bool IsGameOver {
            get { return isGameOver; }
        }
    }    
}
