/*
 * Keeps a board's tiles and board objects in two ReadOnlyAccessor instances keyed by Location,
 * each bounded by the board's width and height. Each of the four constructors builds them from
 * either dictionaries or existing accessors. CanMoveInto combines the base class's bounds check
 * with the movability of any object already on the target tile.
 */
using System;
using Radiant.Core.Board;
using System.Collections.Generic;
using System.Linq;

namespace Radiant.Core
{
    /// <typeparam name="TTile">The type of the tile you want the app be able to use and to find.</typeparam>
    /// <typeparam name="TBoardObject">The type of the game object you want the app to be able to find.</typeparam>
    public abstract class AGameBoard<TTile, TBoardObject> : AGameBoard
        where TBoardObject : ABoardObject
    {
        /// <summary>
        /// Assigned only in the constructors. Lookups at in-bounds locations with nothing stored
        /// return default(TTile) or default(TBoardObject).
        /// </summary>
        private readonly ReadOnlyAccessor<TTile>        _tiles;
        private readonly ReadOnlyAccessor<TBoardObject> _boardObjects;


        public abstract TTile DefaultTile { get; }



        #region Accessors

        public IAccessor<TBoardObject> BoardObjects {
            get { return _boardObjects; }
        }

        public IAccessor<TTile> Tiles {
            get { return _tiles; }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Sealed, so every board uses the same rule. The bounds check runs first, and &amp;&amp;
        /// stops at it, so an outside location never reaches the accessor indexer, which throws
        /// ArgumentOutOfRangeException. An empty tile, or one holding a movable object, can be
        /// entered.
        /// </summary>
        public sealed override bool CanMoveInto(Location location)
        {
            return  WithinBoardBounds(location) && (!(BoardObjects.Contains(location)) || BoardObjects[location].IsMovable);
        }

        #endregion


        #region Constructors

        protected AGameBoard(
            int boardWidth,
            int boardHeight,
            bool gameOver,
            Dictionary<Location, TBoardObject> boardObjects = null,
            Dictionary<Location, TTile>        tiles        = null
        )
            : base(boardWidth, boardHeight, gameOver)
        {
            // The caller's dictionary is wrapped, not copied, so later edits to it show through
            // this board. ReadOnlyAccessor turns a null dictionary into an empty one.
            _boardObjects = new ReadOnlyAccessor<TBoardObject>(boardObjects, boardWidth, boardHeight);
            _tiles = new ReadOnlyAccessor<TTile>(tiles, boardWidth, boardHeight);
        }

        protected AGameBoard(
            int boardWidth,
            int boardHeight,
            bool gameOver,
            IAccessor<TBoardObject> boardObjects,
            Dictionary<Location, TTile> tiles )
            : base(boardWidth, boardHeight, gameOver)
        {
            // Starts empty so a null accessor yields a board with no objects. Otherwise the
            // accessor's ToDictionary supplies the entries; for ReadOnlyAccessor that is a new
            // dictionary.
            Dictionary<Location, TBoardObject> boardObject = new Dictionary<Location, TBoardObject>();
            if(boardObjects != null)
                boardObject = boardObjects.ToDictionary();
            _boardObjects   = new ReadOnlyAccessor<TBoardObject>(boardObject, boardWidth, boardHeight);
            _tiles          = new ReadOnlyAccessor<TTile>(tiles, boardWidth, boardHeight);
        }

        protected AGameBoard( 
            int boardWidth, 
            int boardHeight, 
            bool gameOver, 
            Dictionary<Location, TBoardObject> boardObjects, 
            IAccessor<TTile> tiles )
            : base(boardWidth, boardHeight, gameOver)
        {
            // Same null handling as the previous overload, applied to tiles instead of board
            // objects.
            Dictionary<Location, TTile> tileDic = new Dictionary<Location, TTile>();
            if (tiles != null)
                tileDic = tiles.ToDictionary();
            _boardObjects = new ReadOnlyAccessor<TBoardObject>(boardObjects, boardWidth, boardHeight);
            _tiles        = new ReadOnlyAccessor<TTile>(tileDic, boardWidth, boardHeight);
        }
            
        protected AGameBoard( 
            int boardWidth, 
            int boardHeight, 
            bool gameOver, 
            IAccessor<TBoardObject> boardObjects, 
            IAccessor<TTile> tiles )
            : base(boardWidth, boardHeight, gameOver)
        {
            // Both accessors are flattened to dictionaries, and either may be null, which gives an
            // empty collection.
            Dictionary<Location, TTile> tileDic = new Dictionary<Location, TTile>();
            if (tiles != null)
                tileDic = tiles.ToDictionary();
            Dictionary<Location, TBoardObject> boardObjDic = new Dictionary<Location, TBoardObject>();
            if (boardObjects != null)
                boardObjDic = boardObjects.ToDictionary();
            _boardObjects = new ReadOnlyAccessor<TBoardObject>(boardObjDic, boardWidth, boardHeight);
            _tiles          = new ReadOnlyAccessor<TTile>(tileDic, boardWidth, boardHeight);
        }


        #endregion

    }
}
