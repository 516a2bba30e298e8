/*
 * Stores a rotation as a quaternion, with x, y and z as the vector part and w as the scalar part.
 * Json.NET serializes the four private fields. The four-argument and axis-angle constructors,
 * Slerp and the * operator rescale their results to unit length through NormalizeThis. The default
 * constructor, the copy constructor and the property setters skip that step. Rotations are built
 * from an axis and angle, combined with *, blended with Slerp, inverted by negating the vector
 * part, and read back as an angle, a scaled axis, or a Transform.
 */
using Newtonsoft.Json;

namespace LanreFen.FennoVan.Core.Math
{
    [System.Serializable, JsonObject(MemberSerialization.OptIn)]
    public class Quaternion
    {
        [JsonProperty]
        private double _x = 0;

        [JsonProperty]
        private double _y = 0;

        [JsonProperty]
        private double _z = 0;

        [JsonProperty]
        private double _w = 0;

        public Quaternion()
        {
            // Setting W to 1 makes the default instance the identity rotation (0, 0, 0, 1), so no
            // normalization is needed.
            W = 1;
        }

        public Quaternion(double x, double y, double z, double w)
        {
            _x = x;
            _y = y;
            _z = z;
            _w = w;
            // The four components are divided by their Euclidean length. All-zero input gives 0/0
            // and so NaN components.
            NormalizeThis();
        }

        public Quaternion(NormalVector axis, double angle)
        {
            // The half angle is used, so turning angle π about +z gives (0, 0, 1, 0).
            double s = BfMath.Sin(angle / 2);
            X = axis.X * s;
            Y = axis.Y * s;
            Z = axis.Z * s;
            W = BfMath.Cos(angle / 2);
            NormalizeThis();
        }

        public Quaternion(Quaternion copy)
        {
            _x = copy.X;
            _y = copy.Y;
            _z = copy.Z;
            _w = copy.W;
        }

        #region Properties

        public static Quaternion Identity { get { return new Quaternion(0, 0f, 0, 1f); } }

        public double X
        {
            get { return _x; }
            set { _x = value; }
        }

        public double Y
        {
            get { return _y; }
            set { _y = value; }
        }

        public double Z
        {
            get { return _z; }
            set { _z = value; }
        }

        public double W
        {
            get { return _w; }
            set { _w = value; }
        }

        public double Angle
        {
            get
            {
                double length = BfMath.Sqrt(X * X + Y * Y + Z * Z);

                // Atan2 of a non-negative length returns a value in [0, π], so Angle lies in [0,
                // 2π]. The identity gives 0.
                return 2 * BfMath.Atan2(length, W);
            }
        }

        public double Max
        {
            get
            {
                return BfMath.Max(_x, _y, _z, _w);
            }
        }

        public int MaxIndex
        {
            get
            {
                // Returns 1, 2 or 3 for x, y or z and 0 for w, so w counts as index 0. Ties go to
                // the earlier component.
                if (_x >= _y && _x >= _z && _x >= _w)
                {
                    return 1;
                }
                else
                {
                    if (_y >= _z && _y >= _w)
                    {
                        return 2;
                    }
                    else
                    {
                        if (_z >= _w)
                        {
                            return 3;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }
            }
        }

        public double Min
        {
            get
            {
                return BfMath.Min(_x, _y, _z, _w);
            }
        }

        public int MinIndex
        {
            get
            {
                // Uses the same numbering as MaxIndex: 1, 2 or 3 for x, y or z and 0 for w. Ties
                // go to the earlier component.
                if (_x <= _y && _x <= _z && _x <= _w)
                {
                    return 1;
                }
                else
                {
                    if (_y <= _z && _y <= _w)
                    {
                        return 2;
                    }
                    else
                    {
                        if (_z <= _w)
                        {
                            return 3;
                        }
                        else
                        {
                            return 0;
                        }
                    }
                }
            }
        }

        #endregion

        #region Statics

        public static Quaternion Slerp(Quaternion start, Quaternion end, double amount)
        {
            double u, v;
            // This is the 4D dot product, the cosine of the angle between the two quaternions.
            double z = start.W * end.W + start.X * end.X + start.Y * end.Y + start.Z * end.Z;
            // When the inputs are nearly parallel, sin(ang) would be close to zero, so plain
            // linear weights are used instead.
            if (BfMath.Abs(z) > .999999)
            {
                u = 1 - amount;
                // Multiplying by the sign of the dot product flips end when the dot product is
                // negative. Because q and -q are the same rotation, the blend follows the shorter
                // arc.
                v = amount * BfMath.Sign(z);
            }
            else
            {
                double ang = BfMath.Acos(BfMath.Abs(z));
                double isinAng = 1 / BfMath.Sin(ang);
                // These are the standard slerp weights. Amount 0 gives u = 1 and v = 0, which
                // returns start.
                u = BfMath.Sin((1 - amount) * ang) * isinAng;
                v = BfMath.Sin(amount * ang) * isinAng * BfMath.Sign(z);
            }
            // The four-argument constructor normalizes the blended result.
            return new Quaternion(u * start.X + v * end.X, u * start.Y + v * end.Y, u * start.Z + v * end.Z, u * start.W + v * end.W);
        }

        #endregion

        public Quaternion Inverse()
        {
            // Works on a normalized copy and leaves this instance untouched. Negating x, y and z
            // of a unit quaternion gives the reverse rotation.
            Quaternion inverse = new Quaternion(this);
            inverse.NormalizeThis();
            inverse.X *= -1;
            inverse.Y *= -1;
            inverse.Z *= -1;
            return inverse;
        }

        public Transform GetTransform()
        {
            Transform transformation = new Transform();
            transformation.SetRotationQuaternion(this);
            return transformation;
        }

        /// <summary>
        /// Returns the rotation axis scaled by the rotation angle.
        /// </summary>
        public Vector GetScaledAxisAngle()
        {
            Vector vector = new Vector();
            double lengthSq = X * X + Y * Y + Z * Z;
            if (lengthSq > 1.0e-6)
            {
                double length = BfMath.Sqrt(lengthSq);
                // Dividing the angle by the vector-part length means that multiplying x, y and z
                // by fAngle gives unit axis × angle.
                double fAngle = 2 * BfMath.Atan2(length, W) / length;
                if (BfMath.Abs(fAngle) > System.Math.PI)
                {
                    // ChangeSign negates this instance in place, so the caller's quaternion
                    // changes sign before fAngle is recomputed from the negated W.
                    ChangeSign();
                    fAngle = 2 * BfMath.Atan2(length, W) / length;
                }

                vector.X = X * fAngle;
                vector.Y = Y * fAngle;
                vector.Z = Z * fAngle;
            }
            else
            {
                // With a near-zero vector part, the axis is taken as the unit axis of the
                // largest-magnitude component, with X on ties. The identity yields the zero
                // vector, while (0, 0, 0, -1) yields UnitX scaled by 2π.
                vector = Vector.UnitX;
                if (BfMath.Abs(Y) > BfMath.Abs(X) || BfMath.Abs(Z) > BfMath.Abs(X))
                {
                    if (BfMath.Abs(Z) > BfMath.Abs(Y))
                        vector = Vector.UnitZ;
                    else
                        vector = Vector.UnitY;
                }
                vector *= 2 * BfMath.Atan2(BfMath.Sqrt(lengthSq), W);
            }

            return vector;
        }

        /// <summary>
        /// Creates a copy of the specified Quaternion.
        /// </summary>
        /// <returns>Returns a cloned Quaternion.</returns>
        public Quaternion Clone()
        {
            return new Quaternion(this);
        }

        /// <summary>
        /// Changes the sign of the components through negation.
        /// </summary>
        public void ChangeSign()
        {
            _x = -_x;
            _y = -_y;
            _z = -_z;
            _w = -_w;
        }

        private void NormalizeThis()
        {
            double val = BfMath.Sqrt(_x * _x + _y * _y + _z * _z + _w * _w);
            _x /= val;
            _y /= val;
            _z /= val;
            _w /= val;
        }

        /// <summary>
        /// Gets a bool representing whether or not another quaternion is equal to this one.
        /// </summary>
        /// <param name="q2">The Quaternion instance to compare to.</param>
        /// <returns>Returns true if the x, y, z and w components are equal or if the negations thereof are equal.</returns>
        public bool Equals(Quaternion q2)
        {
            // Quaternion declares no == operator, so this line compares references. A null q2
            // fails this test and then throws on q2._x. The third test accepts the negated
            // components, since q and -q are the same rotation.
            if (this == q2) return true;
            else if ((BfMath.Equals(_x, q2._x) & BfMath.Equals(_y, q2._y) & BfMath.Equals(_z, q2._z) & BfMath.Equals(_w, q2._w))) return true;
            else if ((BfMath.Equals(_x, -q2._x) & BfMath.Equals(_y, -q2._y) & BfMath.Equals(_z, -q2._z) & BfMath.Equals(_w, -q2._w))) return true;
            return false;
        }

        /// <summary>
        /// Computes the Hamilton product q·r in that order. It is not commutative, so swapping the
        /// operands gives a different rotation.
        /// </summary>
        public static Quaternion operator *(Quaternion q, Quaternion r)
        {
            // The initializer starts from the default constructor, overwrites all four components,
            // and then the result is normalized.
            Quaternion ret = new Quaternion
            {
                W = r.W * q.W - r.X * q.X - r.Y * q.Y - r.Z * q.Z,
                X = r.W * q.X + r.X * q.W - r.Y * q.Z + r.Z * q.Y,
                Y = r.W * q.Y + r.X * q.Z + r.Y * q.W - r.Z * q.X,
                Z = r.W * q.Z - r.X * q.Y + r.Y * q.X + r.Z * q.W
            };
            ret.NormalizeThis();
            return ret;
        }
    }
}
