/*
 * Serializable tessellation settings with value equality. Chord height ratio and angle tolerance
 * are clamped into fixed ranges on every set, while maximum triangle edge length is stored as
 * given. Equality, hashing and the == and != operators all compare the three stored numbers, so
 * two instances built from different inputs that clamp to the same values are equal.
 */
using System;

namespace GARSALIA.CAD
{

    [Serializable]
    public class CADTessellationParams : IEquatable<CADTessellationParams> 
    {
        #region Properties
        private double _chordHeightRatio;
        public double ChordHeightRatio
        { 
            get { return _chordHeightRatio;}
            set
            {
                // Clamped into 50..10000, so 20 is stored as 50 and 25000 as 10000. A NaN fails
                // both comparisons and is stored unchanged.
                if (value < 50)
                {
                    _chordHeightRatio = 50;
                }
                else if (value > 10000)
                {
                    _chordHeightRatio = 10000;
                }
                else
                {
                    _chordHeightRatio = value;
                }
            }
        }

        private double _angleToleranceDeg;
        public double AngleToleranceDeg
        { 
            get { return _angleToleranceDeg; }
            set
            {
                // Clamped into 10..40 degrees, so 5 becomes 10 and 60 becomes 40.
                if (value < 10)
                {
                    _angleToleranceDeg = 10;
                }
                else if (value > 40)
                {
                    _angleToleranceDeg = 40;
                }
                else
                {
                    _angleToleranceDeg = value;
                }
            }
        }


        /// <summary>
        /// should be CAD file (model) units
        /// </summary>
        private double _maxTriangleEdgeLength;
        public double MaxTriangleEdgeLength
        { 
            get { return _maxTriangleEdgeLength;}
            set {_maxTriangleEdgeLength = value; }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Construction goes through the setters, so these defaults already lie inside the clamp
        /// ranges; the zero edge length is stored as given.
        /// </summary>
        public CADTessellationParams()
        {
            ChordHeightRatio = 2000;
            AngleToleranceDeg = 40;
            MaxTriangleEdgeLength = 0;
        }
       

        public CADTessellationParams(CADTessellationParams rhs)
        {
            ChordHeightRatio = rhs.ChordHeightRatio;
            AngleToleranceDeg = rhs.AngleToleranceDeg;
            MaxTriangleEdgeLength = rhs.MaxTriangleEdgeLength;
        }

        #endregion Constructors

        public bool Equals(CADTessellationParams other)
        {
            if (Object.ReferenceEquals(other, null))
            {
                return false;
            }

            if (Object.ReferenceEquals(this, other))
            {
                return true;
            }

            // double.Equals treats two NaNs as equal, which keeps equality consistent with the
            // hash code below.
            return _angleToleranceDeg.Equals(other._angleToleranceDeg) &&
                   _chordHeightRatio.Equals(other._chordHeightRatio) &&
                   MaxTriangleEdgeLength.Equals(other.MaxTriangleEdgeLength);
        }

        public override bool Equals(Object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (Object.ReferenceEquals(this, obj))
            {
                return true;
            }

            // This exact type check means an instance of a derived class never equals a base
            // instance.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return Equals((CADTessellationParams)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = _angleToleranceDeg.GetHashCode();
                // Each field's hash is folded in by multiplying by 397 and XOR-ing; unchecked lets
                // the multiplication wrap instead of throwing.
                hashCode = (hashCode * 397) ^ _chordHeightRatio.GetHashCode();
                hashCode = (hashCode * 397) ^ MaxTriangleEdgeLength.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(CADTessellationParams left, CADTessellationParams right)
        {
            // object.Equals handles null on either side before calling the override, so two null
            // references compare equal.
            return object.Equals(left, right);
        }

        public static bool operator !=(CADTessellationParams left, CADTessellationParams right)
        {
            return !object.Equals(left, right);
        }
    }
}
