using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Radiant.Core.Board
{
    /// <summary>
    /// Either accesses the values with an x, y color row bar like z[1, 2] or with a
    /// a Location object.
    /// </summary>
    /// <typeparam name="T">An object that extends ABoardObject.</typeparam>
    public class ReadOnlyAccessor<T> : IAccessor<T>
    {
        private readonly Dictionary<Location, T> _items;
        private readonly int _boardWidth;
        private readonly int _boardHeight;

        /// <summary>
        /// A null dictionary becomes empty, and a given one is kept by reference rather than
        /// copied.
        /// </summary>
        public ReadOnlyAccessor(Dictionary<Location, T> items, int boardWidth, int boardHeight)
        {
            _boardWidth = boardWidth;
            _boardHeight = boardHeight;
            _items = (items == null) ? new Dictionary<Location, T>() : items;
        }

#region Interface methods

        /// <summary>
        /// The indexers are explicit implementations, reachable only through IAccessor&lt;T&gt;.
        /// Outside the board they throw; an unset in-range cell gives default(T).
        /// </summary>
        T IAccessor<T>.this[int x, int y]
        {
            get {
                if(x < 0 || x >= _boardWidth)
                    throw new ArgumentOutOfRangeException("x", x, "Not with in the bounds of the board");
                if(y < 0 || y >= _boardHeight)
                    throw new ArgumentOutOfRangeException("y", y, "Not with in the bounds of the board");
                T type;
                // A fresh Location finds the entry because Location compares by X and Y.
                if(_items.TryGetValue(new Location(x, y), out type)){
                    return type;
                }
                return default(T);
            }
        }

        T IAccessor<T>.this[Location location] {
            get{
                if (location == null)
                    throw new ArgumentNullException("location");
                return ((IAccessor<T>)this)[location.X, location.Y];
            }
        }

#endregion               

#region IEnumerator methods

        IEnumerator<KeyValuePair<Location, T>> IEnumerable<KeyValuePair<Location, T>>.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }

#endregion


        /// <returns>A newly created dictionary of the board object.</returns>
        public Dictionary<Location, T> ToDictionary()
        {
            // This resolves to the LINQ extension over the key/value pairs and builds a new
            // dictionary on each call.
            return this.ToDictionary(i => i.Key, i => i.Value);
        }

        /// <returns>True if a tile is set at the location.</returns>
        public bool Contains(int x, int y) {
            // There is no bounds check here, so outside the board this simply returns false.
            return _items.ContainsKey(new Location(x, y));
        }

        /// <returns>True if a tile is set at the location.</returns>
        public bool Contains(Location location)
        {
            if (location == null)
                throw new ArgumentNullException ("location");

            return _items.ContainsKey(location);
        }
    }
}
