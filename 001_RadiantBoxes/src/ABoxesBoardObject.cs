/*
 * Abstract base for Boxes board objects that fixes a type, a movable flag and a hero-killing flag
 * at construction and never changes them. Equality and hashing rest on type and movability only.
 */
using System;
using Radiant.Core.Board;

namespace Radiant.Boxes {
    public abstract class ABoxesBoardObject : ABoardObject, IEquatable<ABoxesBoardObject> {

        #region Instance Variables

        private readonly bool _isMovable;
        private readonly bool _killsHero;
        private readonly BoardObjectType _type;

        #endregion

        protected ABoxesBoardObject(BoardObjectType type, bool isMovable, bool killsHero) {
            _type = type;
            _isMovable = isMovable;
            _killsHero = killsHero;
        }

        #region Properties

        public override bool IsMovable {
            get { return _isMovable; }
        }

        public bool KillsHero {
            get { return _killsHero; }
        }

        public BoardObjectType Type {
            get { return _type; }
        }

        #endregion

        #region IEquatable<ABoxesBoardObject> Members

        public bool Equals(ABoxesBoardObject other) {
            if (this == other) return true;
            if (other == null) return false;
            // KillsHero is not compared, so two objects differing only in that flag count as
            // equal.
            if (_type != other._type) return false;
            if (_isMovable != other._isMovable) return false;
            return true;
        }

        public override bool Equals(object obj) {
            return Equals(obj as ABoxesBoardObject);
        }

        public override int GetHashCode() {
            // The hash uses the type's numeric value, negated for movable objects: value 3 gives
            // -3 if movable and 3 if not, and value 0 gives 0 either way.
            return (int) _type*(_isMovable ? -1 : 1);
        }

        #endregion
    }
}
