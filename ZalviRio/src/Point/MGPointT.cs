namespace ZalviRio.Point
{
    using System;

    /// <summary>
    /// A point of the .NET API: three coordinates of type T (double in practice).
    /// Passed by value; the default value is the origin.
    /// </summary>
    public struct MGPointT<T> : IEquatable<MGPointT<T>> where T : struct
    {
        public T X;
        public T Y;
        public T Z;

        public MGPointT(T x, T y, T z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public MGPointT(MGPointT<T> other)
        {
            X = other.X;
            Y = other.Y;
            Z = other.Z;
        }

        public bool Equals(MGPointT<T> other)
        {
            return X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
        }

        public override bool Equals(object obj)
        {
            return obj is MGPointT<T> p && Equals(p);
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
