using Radiant.Core.Board;
using System.Collections.Generic;

namespace Radiant.Core
{
    /// <summary>
    /// This is the base methods for the game board object.  It adds a template so you can
    /// it to the object specific features instaed of passing it around like AGameBoard&lt;TTile, TBoardObject&gt;.
    /// </summary>
    /// <typeparam name="TGameBoard">The type of the concreted AGameBoard&lt;T, T, T&gt;.</typeparam>
    /// <typeparam name="TTile">The type of the tile you want the app be able to use and to find.</typeparam>
    /// <typeparam name="TBoardObject">The type of the game object you want the app to be able to find.</typeparam>
    public abstract class AGameBoard<TGameBoard, TTile, TBoardObject> :
        AGameBoard<TTile, TBoardObject>
        where TGameBoard : AGameBoard<TTile, TBoardObject>
        where TBoardObject : ABoardObject
    {
        #region Methods

        /// <returns>A copy of the TGameBoard with or without the gameOver flag.</returns>
        /// <param name="gameOver">A flag you want the copy to have.</param>        
        public abstract TGameBoard WithGameOver(bool gameOver);

        /// <returns>A copy of the TGameBoard with or without the isGameOver flag and new or deleted boardObjects.</returns>
        /// <param name="boardObjects">Objects that the copy copy will contain and replace the new boardObjects of the copy</param>        
        public abstract TGameBoard WithBoardObjects(Dictionary<Location, TBoardObject> boardObjects);

        /// <returns>A copy of the TGameBoard with or without the isGameOver flag and new or deleted boardObjects.</returns>
        /// <param name="boardObjects">Tiles that the copy copy will contain and replace the new boardObjects of the copy</param>  
        public abstract TGameBoard WithTiles(Dictionary<Location, TTile> boardObjects);

        #endregion

        #region Constructors

        /// <summary>
        /// These constructors only forward to the base class, so the null handling described there
        /// applies unchanged. Calling with only width, height and flag picks this overload through
        /// its defaults.
        /// </summary>
        protected AGameBoard(
            int boardWidth,
            int boardHeight,
            bool gameOver,
            Dictionary<Location, TBoardObject> boardObjects = null,
            Dictionary<Location, TTile> tiles = null
        )
            : base(boardWidth, boardHeight, gameOver, boardObjects, tiles)
        {
        }

        /// <summary>
        /// Passing an untyped null for both collections matches all four overloads and does not
        /// compile. Cast the null or omit the arguments.
        /// </summary>
        protected AGameBoard(
            int boardWidth,
            int boardHeight,
            bool gameOver,
            IAccessor<TBoardObject> boardObjects,
            Dictionary<Location, TTile> tiles)
            : base(boardWidth, boardHeight, gameOver, boardObjects, tiles)
        {
        }

        protected AGameBoard(
            int boardWidth,
            int boardHeight,
            bool gameOver,
            Dictionary<Location, TBoardObject> boardObjects,
            IAccessor<TTile> tiles)
            : base(boardWidth, boardHeight, gameOver, boardObjects, tiles)
        {
        }

        /// <summary>
        /// Either accessor may be null; the base turns it into an empty dictionary.
        /// </summary>
        protected AGameBoard(
            int boardWidth,
            int boardHeight,
            bool gameOver,
            IAccessor<TBoardObject> boardObjects,
            IAccessor<TTile> tiles)
            : base(boardWidth, boardHeight, gameOver, boardObjects, tiles)
        {
        }

        #endregion
    }    
}
