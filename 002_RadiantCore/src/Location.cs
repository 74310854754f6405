/*
 * An immutable grid coordinate with value equality, ordering by X then Y, and a hash built from
 * both. This lets it serve as the key of the board dictionaries.
 */
using System;

namespace Radiant.Core
{
    public class Location : IComparable<Location>, IEquatable<Location>
    {
        private readonly int _x;
        private readonly int _y;

        public int X { get { return _x; } }
        public int Y { get { return _y; } }

        public Location(int x, int y) {
            _x = x;
            _y = y;
        }

        public override string ToString() {
            return string.Format("({0},{1})", _x, _y);
        }

        /// <summary>
        /// Two null references compare equal. A null left side against a non-null right side is
        /// false. Otherwise Equals decides, and it returns false for a null argument.
        /// </summary>
        public static bool operator ==(Location p1, Location p2)
        {
            if(ReferenceEquals(p1, p2))
                return true;

            if (ReferenceEquals(null, p1))
                return false;
            return p1.Equals(p2);
        }

        public static bool operator !=(Location p1, Location p2)
        {
            return !(p1 == p2);
        }

        public static readonly Location Origin = new Location(0, 0);

        /// <summary>
        /// Orders by X first, and by Y only when the X values tie, so (1,9) sorts before (2,0).
        /// </summary>
        public int CompareTo (Location other){
            int ret = _x.CompareTo (other._x);
            if (ret != 0)
                return ret;

            ret = _y.CompareTo (other._y);
            if (ret != 0)
                return ret;

            return 0;
        }

        public bool Equals(Location other) {
            if (ReferenceEquals(this, other))
                return true;
            if (ReferenceEquals(other, null))
                return false;

            if (_x != other._x)
                return false;
            if (_y != other._y)
                return false;
            
            return true;
        }

        public override bool Equals(object obj) {
            return Equals((Location) obj);
        }

        /// <summary>
        /// + binds tighter than &lt;&lt;, so each step computes (hash + n) * 31. For (1,2):
        /// (17+1)*31 = 558, then (558+2)*31 = 17360.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = (hash + X << 5) - (hash + X);
                hash = (hash + Y << 5) - (hash + Y);
                return hash;
            }
        }
    }
}
