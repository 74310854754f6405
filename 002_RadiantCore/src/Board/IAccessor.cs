/*
 * Read-only lookup of values on board locations, addressable by a Location or by x and y, and
 * enumerable as pairs.
 */
using System.Collections.Generic;

namespace Radiant.Core.Board
{
    public interface IAccessor<T> : IEnumerable<KeyValuePair<Location, T>>
    {
        T this[Location location] { get; }

        T this[int x, int y] { get; }

        bool Contains(int x, int y);

        bool Contains(Location location);

        Dictionary<Location,T> ToDictionary();
    }
}
