using System;
using Newtonsoft.Json;

namespace LanreFen.FennoVan.Core.Math
{
    /// <summary>
    /// A rigid 3D transform (rotation and translation) held as a 4x4 homogeneous matrix, row major.
    /// Angles are in radians. Create/Set/Rx/Ry/Rz use the fixed XYZ convention
    /// (R = Rz(rz) * Ry(ry) * Rx(rx)).
    /// </summary>
    [Serializable, JsonObject(MemberSerialization.OptIn)]
    public class Transform
    {
        /// <summary>
        /// Only this array is serialized. Translation sits at indices 3, 7 and 11, and the bottom
        /// row stays 0 0 0 1.
        /// </summary>
        [JsonProperty]
        private double[] _m = { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 };

        public Transform() { }

        public Transform(Transform other)
        {
            // Copy the array so the two transforms never share storage.
            _m = (double[])other._m.Clone();
        }

        /// <summary>
        /// Each access builds a new instance, so a caller may change it freely.
        /// </summary>
        public static Transform Identity => new Transform();

        public double this[int row, int column]
        {
            // The cell is at row * 4 + column; for example, [1, 3] is Y.
            get => _m[row * 4 + column];
            set => _m[row * 4 + column] = value;
        }

        public double X { get => _m[3]; set => _m[3] = value; }
        public double Y { get => _m[7]; set => _m[7] = value; }
        public double Z { get => _m[11]; set => _m[11] = value; }

        public Point Origin
        {
            get => new Point(_m[3], _m[7], _m[11]);
            set { _m[3] = value.X; _m[7] = value.Y; _m[11] = value.Z; }
        }

        /// <summary>The x axis of the frame (first rotation column).</summary>
        public NormalVector Ex => new NormalVector(_m[0], _m[4], _m[8]);
        public NormalVector Ey => new NormalVector(_m[1], _m[5], _m[9]);
        public NormalVector Ez => new NormalVector(_m[2], _m[6], _m[10]);

        public double Rx => BfMath.Atan2(_m[9], _m[10]);
        /// <summary>
        /// The second argument is never negative, so Ry lies in [-pi/2, pi/2]. At ry = +-pi/2 the
        /// split between Rx and Rz is not unique.
        /// </summary>
        public double Ry => BfMath.Atan2(-_m[8], BfMath.Sqrt(_m[0] * _m[0] + _m[4] * _m[4]));
        public double Rz => BfMath.Atan2(_m[4], _m[0]);

        public static Transform Create(double x, double y, double z, double rx, double ry, double rz)
        {
            var t = new Transform();
            t.Set(x, y, z, rx, ry, rz);
            return t;
        }

        /// <summary>Rotation about the fixed axes X, then Y, then Z.</summary>
        public static Transform CreateFromFixedXyz(double rx, double ry, double rz) => Create(0, 0, 0, rx, ry, rz);

        /// <summary>Rotation about the moving axes X, then Y', then Z'' (R = Rx * Ry * Rz).</summary>
        public static Transform CreateFromEulerXyz(double rx, double ry, double rz)
            => RotX(rx) * RotY(ry) * RotZ(rz);

        /// <summary>Modified (Craig) Denavit-Hartenberg link: RotX(alpha) * TransX(a) * RotZ(theta) * TransZ(d).</summary>
        public static Transform CreateFromModifiedDh(double alpha, double a, double d, double theta)
        {
            var t = RotX(alpha);
            // RotX leaves the X axis fixed, so RotX(alpha) * TransX(a) is RotX with translation
            // (a, 0, 0).
            t.X = a;
            return t * RotZ(theta) * Create(0, 0, d, 0, 0, 0);
        }

        public static Transform CreateFromOriginZAxisXAxis(Point origin, NormalVector zAxis, NormalVector xAxis)
        {
            var y = zAxis.CrossP(xAxis);
            // x is rebuilt from y and z, so only the part of xAxis perpendicular to zAxis matters.
            var x = y.CrossP(zAxis);
            return FromAxes(origin, x, y, zAxis);
        }

        public static Transform CreateFromOriginZAxisYAxis(Point origin, NormalVector zAxis, NormalVector yAxis)
        {
            var x = yAxis.CrossP(zAxis);
            // Likewise, only the part of yAxis perpendicular to zAxis matters.
            var y = zAxis.CrossP(x);
            return FromAxes(origin, x, y, zAxis);
        }

        public static Transform CreateFromColumnMajorArray(double[] array)
        {
            var t = new Transform();
            t.SetFromColMajorArray(array);
            return t;
        }

        public void Set(double x, double y, double z, double rx, double ry, double rz)
        {
            double ca = BfMath.Cos(rx), sa = BfMath.Sin(rx);
            double cb = BfMath.Cos(ry), sb = BfMath.Sin(ry);
            double cc = BfMath.Cos(rz), sc = BfMath.Sin(rz);
            // This replaces the whole array, translation included. For example, rz = pi/2 alone
            // gives Ex = (0, 1, 0).
            _m = new[]
            {
                cc * cb, cc * sb * sa - sc * ca, cc * sb * ca + sc * sa, x,
                sc * cb, sc * sb * sa + cc * ca, sc * sb * ca - cc * sa, y,
                -sb, cb * sa, cb * ca, z,
                0, 0, 0, 1
            };
        }

        public void SetIdentity()
        {
            _m = Identity._m;
        }

        /// <summary>
        /// Only the rotation cells are written, so the translation is kept. A unit quaternion is
        /// needed for a pure rotation.
        /// </summary>
        public void SetRotationQuaternion(Quaternion q)
        {
            double x = q.X, y = q.Y, z = q.Z, w = q.W;
            _m[0] = 1 - 2 * (y * y + z * z); _m[1] = 2 * (x * y - z * w); _m[2] = 2 * (x * z + y * w);
            _m[4] = 2 * (x * y + z * w); _m[5] = 1 - 2 * (x * x + z * z); _m[6] = 2 * (y * z - x * w);
            _m[8] = 2 * (x * z - y * w); _m[9] = 2 * (y * z + x * w); _m[10] = 1 - 2 * (x * x + y * y);
        }

        /// <summary>
        /// Reads this transform as a modified DH link (see CreateFromModifiedDh). Fails when it is
        /// not of that form (rotation about a Y axis in between, or an offset outside the link plane).
        /// </summary>
        public bool TryGetDhModified(out double a, out double d, out double alpha, out double theta)
        {
            a = _m[3];
            alpha = BfMath.Atan2(-_m[6], _m[10]);
            theta = BfMath.Atan2(-_m[1], _m[0]);
            double sa = BfMath.Sin(alpha), ca = BfMath.Cos(alpha);
            // For a DH link, m7 = -sin(alpha) d and m11 = cos(alpha) d, so this recovers d. All
            // outputs are set even when false is returned.
            d = -sa * _m[7] + ca * _m[11];
            // For a true link, m2 and cos(alpha) m7 + sin(alpha) m11 are both zero.
            return BfMath.IsZero(_m[2], BfMath.Tolerance) && BfMath.IsZero(ca * _m[7] + sa * _m[11], BfMath.Tolerance);
        }

        /// <summary>
        /// array needs at least 16 entries, with (r, c) at c * 4 + r; entries 12 to 14 become the
        /// translation.
        /// </summary>
        public void SetFromColMajorArray(double[] array)
        {
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    _m[r * 4 + c] = array[c * 4 + r];
        }

        public double[] ColMajorArrayDoublePrecision()
        {
            var result = new double[16];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    result[c * 4 + r] = _m[r * 4 + c];
            return result;
        }

        /// <summary>Inverse of a rigid transform: (R^T, -R^T p).</summary>
        public Transform Inverse()
        {
            // Transposing is valid only for an orthonormal rotation; scaled or sheared matrices
            // give a wrong inverse.
            var t = new Transform();
            for (int r = 0; r < 3; r++)
                for (int c = 0; c < 3; c++)
                    t._m[r * 4 + c] = _m[c * 4 + r];
            for (int r = 0; r < 3; r++)
                t._m[r * 4 + 3] = -(t._m[r * 4] * _m[3] + t._m[r * 4 + 1] * _m[7] + t._m[r * 4 + 2] * _m[11]);
            return t;
        }

        public Transform Clone() => new Transform(this);

        /// <summary>
        /// Angles are printed in radians, with no unit conversion.
        /// </summary>
        public override string ToString() => $"{X}, {Y}, {Z}, {Rx}, {Ry}, {Rz}";

        /// <summary>
        /// Row-major product: for points, b is applied first and then a.
        /// </summary>
        public static Transform operator *(Transform a, Transform b)
        {
            var t = new Transform();
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                {
                    double s = 0;
                    for (int k = 0; k < 4; k++) s += a._m[r * 4 + k] * b._m[k * 4 + c];
                    t._m[r * 4 + c] = s;
                }
            return t;
        }

        public static Point operator *(Transform t, Point p)
        {
            var m = t._m;
            return new Point(m[0] * p.X + m[1] * p.Y + m[2] * p.Z + m[3],
                             m[4] * p.X + m[5] * p.Y + m[6] * p.Z + m[7],
                             m[8] * p.X + m[9] * p.Y + m[10] * p.Z + m[11]);
        }

        /// <summary>Rotates a direction (no translation).</summary>
        public static NormalVector operator *(Transform t, NormalVector v)
        {
            var m = t._m;
            return new NormalVector(m[0] * v.X + m[1] * v.Y + m[2] * v.Z,
                                    m[4] * v.X + m[5] * v.Y + m[6] * v.Z,
                                    m[8] * v.X + m[9] * v.Y + m[10] * v.Z);
        }

        public static Vector operator *(Transform t, Vector v)
        {
            var m = t._m;
            return new Vector(m[0] * v.X + m[1] * v.Y + m[2] * v.Z,
                              m[4] * v.X + m[5] * v.Y + m[6] * v.Z,
                              m[8] * v.X + m[9] * v.Y + m[10] * v.Z);
        }

        private static Transform RotX(double a) => Create(0, 0, 0, a, 0, 0);
        private static Transform RotY(double a) => Create(0, 0, 0, 0, a, 0);
        private static Transform RotZ(double a) => Create(0, 0, 0, 0, 0, a);

        /// <summary>
        /// The axes become the rotation columns as given and are not orthonormalized here.
        /// </summary>
        private static Transform FromAxes(Point origin, NormalVector x, NormalVector y, NormalVector z)
        {
            var t = new Transform();
            t._m = new[]
            {
                x.X, y.X, z.X, origin.X,
                x.Y, y.Y, z.Y, origin.Y,
                x.Z, y.Z, z.Z, origin.Z,
                0, 0, 0, 1
            };
            return t;
        }
    }
}
