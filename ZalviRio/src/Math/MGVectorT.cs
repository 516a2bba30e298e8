namespace ZalviRio.Math
{
    using System;

    /// <summary>
    /// A direction of the .NET API: three components of type T (double in practice).
    /// Passed by value; the default value is the zero vector.
    /// </summary>
    public struct MGVectorT<T> : IEquatable<MGVectorT<T>> where T : struct
    {
        public T X;
        public T Y;
        public T Z;

        public MGVectorT(T x, T y, T z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public MGVectorT(MGVectorT<T> other)
        {
            X = other.X;
            Y = other.Y;
            Z = other.Z;
        }

        public bool Equals(MGVectorT<T> other)
        {
            return X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
        }

        public override bool Equals(object obj)
        {
            return obj is MGVectorT<T> v && Equals(v);
        }

        public override int GetHashCode()
        {
            return (X.GetHashCode() * 397 ^ Y.GetHashCode()) * 397 ^ Z.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("({0}, {1}, {2})", X, Y, Z);
        }
    }
}
