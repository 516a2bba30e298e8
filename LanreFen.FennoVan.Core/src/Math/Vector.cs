using System;
using Newtonsoft.Json;

namespace LanreFen.FennoVan.Core.Math
{
    /// <summary>
    /// A free 3D vector (length not normalised), the difference of two Points.
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class Vector
    {
        [JsonProperty]
        private double _x;

        [JsonProperty]
        private double _y;

        [JsonProperty]
        private double _z;

        public Vector() { }

        public Vector(double x, double y, double z)
        {
            _x = x;
            _y = y;
            _z = z;
        }

        public Vector(Vector v) : this(v._x, v._y, v._z) { }

        /// <summary>
        /// Each access builds a new vector, so changing the result does not affect later uses.
        /// </summary>
        public static Vector Zero => new Vector(0, 0, 0);
        public static Vector UnitX => new Vector(1, 0, 0);
        public static Vector UnitY => new Vector(0, 1, 0);
        public static Vector UnitZ => new Vector(0, 0, 1);

        public double X { get => _x; set => _x = value; }
        public double Y { get => _y; set => _y = value; }
        public double Z { get => _z; set => _z = value; }

        public int Count => 3;
        public double Length => BfMath.Sqrt(LengthSquare);
        public double LengthSquare => _x * _x + _y * _y + _z * _z;
        public bool IsZero => BfMath.IsZero(_x) && BfMath.IsZero(_y) && BfMath.IsZero(_z);

        public double this[int index]
        {
            get
            {
                switch (index)
                {
                    case 0: return _x;
                    case 1: return _y;
                    case 2: return _z;
                    default: throw new IndexOutOfRangeException();
                }
            }
            set
            {
                switch (index)
                {
                    case 0: _x = value; break;
                    case 1: _y = value; break;
                    case 2: _z = value; break;
                    default: throw new IndexOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Right-handed cross product this × b; for example, UnitX × UnitY = UnitZ.
        /// </summary>
        public Vector CrossP(Vector b) => new Vector(_y * b._z - b._y * _z, _z * b._x - b._z * _x, _x * b._y - b._x * _y);

        public Vector CrossP(NormalVector b) => CrossP((Vector)b);

        /// <summary>Rotates this vector about a unit axis by angle (radians, right hand), Rodrigues' formula.</summary>
        public Vector Rotate(NormalVector axis, double angle)
        {
            var k = (Vector)axis;
            double c = BfMath.Cos(angle), s = BfMath.Sin(angle);
            // k * this is a dot product. The axis must have unit length for a pure rotation. For
            // example, UnitX about UnitZ by pi/2 gives UnitY.
            return this * c + k.CrossP(this) * s + k * ((k * this) * (1 - c));
        }

        /// <summary>
        /// Changes this vector in place and returns it; a zero vector gives NaN components.
        /// </summary>
        public Vector Normalize()
        {
            double l = Length;
            _x /= l; _y /= l; _z /= l;
            return this;
        }

        /// <summary>This vector less its component along the unit planeNormal: v - (v.n)n.</summary>
        public Vector ProjectOnPlane(NormalVector planeNormal) => this - (this * planeNormal) * (Vector)planeNormal;

        public Point ToPoint() => new Point(_x, _y, _z);
        public NormalVector ToNormal() => new NormalVector(_x, _y, _z);
        public Vector Clone() => new Vector(this);

        public override string ToString() => $"{_x}, {_y}, {_z}";

        /// <summary>
        /// These conversions build new objects from the components, so no storage is shared.
        /// </summary>
        public static explicit operator Vector(NormalVector n) => new Vector(n.X, n.Y, n.Z);
        public static explicit operator Vector(Point p) => new Vector(p.X, p.Y, p.Z);
        public static explicit operator Point(Vector v) => new Point(v._x, v._y, v._z);

        public static Vector operator +(Vector a, Vector b) => new Vector(a._x + b._x, a._y + b._y, a._z + b._z);
        public static Vector operator -(Vector a, Vector b) => new Vector(a._x - b._x, a._y - b._y, a._z - b._z);
        public static Vector operator -(NormalVector a, Vector b) => (Vector)a - b;
        public static Vector operator +(NormalVector a, Vector b) => (Vector)a + b;
        public static Vector operator +(Vector a, NormalVector b) => a + (Vector)b;
        public static Vector operator -(Vector a, NormalVector b) => a - (Vector)b;
        /// <summary>
        /// Dot product with the components of the normal.
        /// </summary>
        public static double operator *(Vector a, NormalVector b) => a._x * b.X + a._y * b.Y + a._z * b.Z;
        public static Vector operator -(Vector a) => new Vector(-a._x, -a._y, -a._z);
        public static Vector operator *(Vector a, double b) => new Vector(a._x * b, a._y * b, a._z * b);
        public static Vector operator *(double b, Vector a) => a * b;
        public static Vector operator /(Vector a, double b) => new Vector(a._x / b, a._y / b, a._z / b);
        /// <summary>Dot product.</summary>
        public static double operator *(Vector a, Vector b) => a._x * b._x + a._y * b._y + a._z * b._z;
    }
}
