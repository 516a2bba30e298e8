using System;

namespace GARSALIA.Core
{
    /// <summary>
    /// A direction of length one. The constructors normalise; a zero input gives (0,0,1).
    /// `a * b` is the (normalised) cross product. Angles are in degrees.
    /// </summary>
    [Serializable]
    public class NUnitVector : NVector
    {
        public NUnitVector() : base(0, 0, 1) { }

        public NUnitVector(double x, double y, double z)
        {
            Set(x, y, z);
        }

        public NUnitVector(NVector v) : this(v.x, v.y, v.z) { }

        public new NUnitVector MakeCopy() => new NUnitVector(x, y, z);

        public new void Set(double x, double y, double z)
        {
            base.Set(x, y, z);
            Normalize();
        }

        public new void Set(NVector v) => Set(v.x, v.y, v.z);

        public new NUnitVector Normalize()
        {
            if (Length() > 0)
                base.Normalize();
            else
                base.Set(0, 0, 1);
            return this;
        }

        public new NUnitVector Reverse()
        {
            base.Reverse();
            return this;
        }

        public NUnitVector GetReverse() => new NUnitVector(-x, -y, -z);

        /// <summary>Reverses this direction if it points away from v (negative dot product). Returns true if reversed.</summary>
        public bool ReverseToMatchDirection(NVector v)
        {
            if (Dot(v) < 0)
            {
                Reverse();
                return true;
            }
            return false;
        }

        /// <summary>Sets this direction to the normalised a x b and returns it.</summary>
        public new NUnitVector Cross(NVector a, NVector b)
        {
            Set(CrossOf(a, b));
            return this;
        }

        public NUnitVector CrossProduct(NVector a, NVector b) => Cross(a, b);

        public static NUnitVector operator *(NUnitVector a, NUnitVector b) => new NUnitVector(CrossOf(a, b));
        public static NUnitVector operator -(NUnitVector a) => a.GetReverse();

        public static implicit operator NFreeVector(NUnitVector u) => u is null ? null : new NFreeVector(u.x, u.y, u.z);
    }
}
