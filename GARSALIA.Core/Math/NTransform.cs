using System;
using System.Collections.Generic;
using System.Globalization;

namespace GARSALIA.Core
{
    /// <summary>
    /// A rigid frame: rotation R (its columns are the frame's X, Y, Z axes in the parent) and
    /// translation T (the frame origin). It maps local to parent: p' = R p + T.
    /// `a * b` applies b first, then a; `!t` is the inverse. Angles are in degrees; the
    /// NAngleVector form is fixed-axis X, then Y, then Z: R = Rz(rZ) Ry(rY) Rx(rX).
    /// A uniform scale s (1 unless an NScalingTransform sets it) maps p' = s R p + T.
    /// </summary>
    [Serializable]
    public class NTransform
    {
        // Row-major rotation r[row, col] and translation.
        private readonly double[,] r = new double[3, 3] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
        private double tx, ty, tz;
        protected double scale = 1.0;

        // The angles last given to SetRotation while the rotation has not changed since: they are
        // handed back as given (an angle past 90 degrees is not folded into an equal rotation).
        private NAngleVector angles;

        public NTransform() { }

        public NTransform(NTransform t)
        {
            Set(t);
        }

        public NTransform(NVector translation)
        {
            SetTranslation(translation);
        }

        public NTransform(NVector origin, NUnitVector zAxis)
        {
            SetOriginAndZAxis(origin, zAxis);
        }

        public NTransform(double rx, double ry, double rz)
        {
            SetRotation(new NAngleVector(rx, ry, rz));
        }

        public void Set(NTransform t)
        {
            Array.Copy(t.r, r, 9);
            tx = t.tx; ty = t.ty; tz = t.tz;
            scale = t.scale;
            angles = t.angles?.MakeCopy();
        }

        public void Set(double x, double y, double z, double rx, double ry, double rz)
        {
            SetRotation(new NAngleVector(rx, ry, rz));
            SetTranslation(new NVector(x, y, z));
        }

        public NTransform MakeCopy() => new NTransform(this);

        public void SetIdentity()
        {
            SetRotationMatrix(1, 0, 0, 0, 1, 0, 0, 0, 1);
            tx = ty = tz = 0;
            scale = 1.0;
        }

        public double GetScale() => scale;

        protected double this[int row, int col]
        {
            get
            {
                if (row < 3 && col < 3) return scale * r[row, col];
                if (row == 3) return col == 3 ? 1 : 0;
                return row == 0 ? tx : row == 1 ? ty : tz;
            }
        }

        // ---- translation ----
        public NVector GetTranslation() => new NVector(tx, ty, tz);
        public double GetTranslationX() => tx;
        public double GetTranslationY() => ty;
        public double GetTranslationZ() => tz;

        public void SetTranslation(NVector t)
        {
            tx = t.x; ty = t.y; tz = t.z;
        }

        private void SetTranslation(double x, double y, double z)
        {
            tx = x; ty = y; tz = z;
        }

        public void SetTranslationX(double x) => tx = x;
        public void SetTranslationY(double y) => ty = y;
        public void SetTranslationZ(double z) => tz = z;

        /// <summary>Rounds the translation to the nearest multiple of step.</summary>
        public void Quantize(double step)
        {
            SetTranslation(GetTranslation().Quantize(step));
        }

        public void ScaleTranslation(double s)
        {
            tx *= s; ty *= s; tz *= s;
        }

        /// <summary>Moves the origin by d along the frame's own Z axis.</summary>
        public void ShiftTranslationAlongZAxis(double d)
        {
            tx += d * r[0, 2]; ty += d * r[1, 2]; tz += d * r[2, 2];
        }

        // ---- axes ----
        public NUnitVector GetXAxis() => new NUnitVector(r[0, 0], r[1, 0], r[2, 0]);
        public NUnitVector GetYAxis() => new NUnitVector(r[0, 1], r[1, 1], r[2, 1]);
        public NUnitVector GetZAxis() => new NUnitVector(r[0, 2], r[1, 2], r[2, 2]);

        public void GetAxes(out NUnitVector xAxis, out NUnitVector yAxis, out NUnitVector zAxis)
        {
            xAxis = GetXAxis();
            yAxis = GetYAxis();
            zAxis = GetZAxis();
        }

        public NUnitVector GetAxis(NVector.Component c)
        {
            switch (c)
            {
                case NVector.Component.X: return GetXAxis();
                case NVector.Component.Y: return GetYAxis();
                case NVector.Component.Z: return GetZAxis();
                default: throw new ArgumentException("Not an axis: " + c);
            }
        }

        /// <summary>Sets the rotation columns to the given axes (taken as given, assumed orthonormal).</summary>
        public void SetAxes(NVector xAxis, NVector yAxis, NVector zAxis)
        {
            SetRotationMatrix(xAxis.x, yAxis.x, zAxis.x, xAxis.y, yAxis.y, zAxis.y, xAxis.z, yAxis.z, zAxis.z);
        }

        /// <summary>
        /// Origin and Z axis; X is the world X axis made perpendicular to Z (the world Y axis when Z
        /// is nearly along world X).
        /// </summary>
        public void SetOriginAndZAxis(NVector origin, NUnitVector zAxis)
        {
            NVector z = new NVector(zAxis).Normalize();
            NVector seed = System.Math.Abs(z.x) < 0.9 ? new NVector(1, 0, 0) : new NVector(0, 1, 0);
            SetRotationZAxisXAxis(z, seed);
            SetTranslation(origin);
        }

        /// <summary>Z along z; X is x made perpendicular to Z; Y = Z x X. Translation kept.</summary>
        public void SetRotationZAxisXAxis(NVector zAxis, NVector xAxis)
        {
            NVector z = new NVector(zAxis).Normalize();
            NVector x = (xAxis - z * z.Dot(xAxis)).Normalize();
            NVector y = z.Cross(x);
            SetAxes(x, y, z);
        }

        /// <summary>The same from a list of (at least) three points.</summary>
        public void SetOrigPtXAxisPtXYPlanePt(IList<NVector> pts) => SetOrigPtXAxisPtXYPlanePt(pts[0], pts[1], pts[2]);

        /// <summary>X along x; Y is y made perpendicular to X; Z = X x Y. Translation kept.</summary>
        public void SetRotationXAxisYAxis(NVector xAxis, NVector yAxis)
        {
            NVector x = new NVector(xAxis).Normalize();
            NVector y = (yAxis - x * x.Dot(yAxis)).Normalize();
            SetAxes(x, y, x.Cross(y));
        }

        /// <summary>Z along z; Y is y made perpendicular to Z; X = Y x Z. Translation kept.</summary>
        public void SetRotationZAxisYAxis(NVector zAxis, NVector yAxis)
        {
            NVector z = new NVector(zAxis).Normalize();
            NVector y = (yAxis - z * z.Dot(yAxis)).Normalize();
            SetAxes(y.Cross(z), y, z);
        }

        /// <summary>Origin, Z axis, and X axis clocked toward xDir (made perpendicular to Z).</summary>
        public void SetOriginZAxisAndClockX(NVector origin, NVector zAxis, NVector xDir)
        {
            SetRotationZAxisXAxis(zAxis, xDir);
            SetTranslation(origin);
        }

        /// <summary>Origin p0, X toward p1, XY plane through p2 (Y on p2's side).</summary>
        public void SetOrigPtXAxisPtXYPlanePt(NVector p0, NVector p1, NVector p2)
        {
            NVector x = (p1 - p0).Normalize();
            NVector z = x.Cross(p2 - p0).Normalize();
            SetAxes(x, z.Cross(x), z);
            SetTranslation(p0);
        }

        /// <summary>Turns the frame 90 degrees about its own Y axis (new Z = old X, new X = -old Z).</summary>
        public void Flip90DegAboutY()
        {
            Set(this * new NTransform(0, 90, 0));
        }

        /// <summary>Reverses Z keeping X: the frame turns 180 degrees about its own X axis.</summary>
        public void FlipZAxisWhilePreservingXAxis()
        {
            for (int i = 0; i < 3; i++)
            {
                angles = null;
                r[i, 1] = -r[i, 1];
                r[i, 2] = -r[i, 2];
            }
        }

        // ---- rotation ----
        private void SetRotationMatrix(double[,] m)
        {
            Array.Copy(m, r, 9);
            angles = null;
        }

        private void SetRotationMatrix(double r00, double r01, double r02, double r10, double r11, double r12, double r20, double r21, double r22)
        {
            angles = null;
            r[0, 0] = r00; r[0, 1] = r01; r[0, 2] = r02;
            r[1, 0] = r10; r[1, 1] = r11; r[1, 2] = r12;
            r[2, 0] = r20; r[2, 1] = r21; r[2, 2] = r22;
        }

        private static double Rad(double deg) => deg * System.Math.PI / 180.0;
        private static double Deg(double rad) => rad * 180.0 / System.Math.PI;

        private static double[,] RotX(double a)
        {
            double c = System.Math.Cos(Rad(a)), s = System.Math.Sin(Rad(a));
            return new double[,] { { 1, 0, 0 }, { 0, c, -s }, { 0, s, c } };
        }

        private static double[,] RotY(double a)
        {
            double c = System.Math.Cos(Rad(a)), s = System.Math.Sin(Rad(a));
            return new double[,] { { c, 0, s }, { 0, 1, 0 }, { -s, 0, c } };
        }

        private static double[,] RotZ(double a)
        {
            double c = System.Math.Cos(Rad(a)), s = System.Math.Sin(Rad(a));
            return new double[,] { { c, -s, 0 }, { s, c, 0 }, { 0, 0, 1 } };
        }

        private static double[,] Mul(double[,] a, double[,] b)
        {
            var m = new double[3, 3];
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    m[i, j] = a[i, 0] * b[0, j] + a[i, 1] * b[1, j] + a[i, 2] * b[2, j];
            return m;
        }

        /// <summary>Fixed-axis rotation: X by rX, then Y by rY, then Z by rZ (degrees). Translation kept.</summary>
        public void SetRotation(NAngleVector a)
        {
            SetRotationMatrix(Mul(RotZ(a.rZ), Mul(RotY(a.rY), RotX(a.rX))));
            angles = a.MakeCopy();
        }

        /// <summary>Rotation of angle degrees about axis (right hand). Translation kept.</summary>
        public void SetRotation(NUnitVector axis, double angle)
        {
            double c = System.Math.Cos(Rad(angle)), s = System.Math.Sin(Rad(angle)), k = 1 - c;
            double x = axis.x, y = axis.y, z = axis.z;
            SetRotationMatrix(
                c + x * x * k, x * y * k - z * s, x * z * k + y * s,
                y * x * k + z * s, c + y * y * k, y * z * k - x * s,
                z * x * k - y * s, z * y * k + x * s, c + z * z * k);
        }

        /// <summary>
        /// Inverse of SetRotation(NAngleVector): the angles last set when the rotation has not
        /// changed since, else angles with rY in [-90, 90] (at rY = +-90 rX is reported 0).
        /// </summary>
        public NAngleVector GetRotation()
        {
            if (angles != null)
                return angles.MakeCopy();
            double sy = -r[2, 0];
            sy = System.Math.Max(-1.0, System.Math.Min(1.0, sy));
            double ry = System.Math.Asin(sy);
            double rx, rz;
            if (System.Math.Abs(sy) < 1.0 - 1e-12)
            {
                rx = System.Math.Atan2(r[2, 1], r[2, 2]);
                rz = System.Math.Atan2(r[1, 0], r[0, 0]);
            }
            else
            {
                rx = 0;
                rz = System.Math.Atan2(-r[0, 1], r[1, 1]);
            }
            return new NAngleVector(Deg(rx), Deg(ry), Deg(rz));
        }

        /// <summary>Replaces one angle of GetRotation() and rebuilds the rotation; angle in degrees unless inRadians.</summary>
        public void SetRotationComponent(NAngleVector.Component c, double angle, bool inRadians = false)
        {
            NAngleVector a = GetRotation();
            a.SetComponent(c, inRadians ? Deg(angle) : angle);
            SetRotation(a);
        }

        /// <summary>Rotation about the local Z by rZ, then the new Y by rY, then the new X by rX (same matrix as SetRotation).</summary>
        public void SetZYXRotation(NAngleVector a) => SetRotation(a);

        /// <summary>ZXZ Euler angles (degrees): about Z by rX, the new X by rY, the new Z by rZ.</summary>
        public void SetZXZEulerRotation(NAngleVector a)
        {
            SetRotationMatrix(Mul(RotZ(a.rX), Mul(RotX(a.rY), RotZ(a.rZ))));
        }

        /// <summary>Re-orthonormalises the rotation, keeping the Z axis and the X axis's plane.</summary>
        public void Normalize()
        {
            SetRotationZAxisXAxis(new NVector(r[0, 2], r[1, 2], r[2, 2]), new NVector(r[0, 0], r[1, 0], r[2, 0]));
        }

        // ---- mapping ----
        public NVector MultiplyRot(NVector v)
        {
            return new NVector(
                r[0, 0] * v.x + r[0, 1] * v.y + r[0, 2] * v.z,
                r[1, 0] * v.x + r[1, 1] * v.y + r[1, 2] * v.z,
                r[2, 0] * v.x + r[2, 1] * v.y + r[2, 2] * v.z);
        }

        public NPoint MultiplyRot(NPoint p) => (NPoint)MultiplyRot((NVector)p);
        public NUnitVector MultiplyRot(NUnitVector u) => new NUnitVector(MultiplyRot((NVector)u));

        public void MultiplyRot(ref NVector v, out NVector result)
        {
            result = MultiplyRot(v);
        }

        /// <summary>Rotates v into the existing vector result.</summary>
        public void MultiplyRot(NVector v, NVector result)
        {
            result.Set(MultiplyRot(v));
        }

        /// <summary>Sets this rotation to a's rotation times b's; the translation is left as it is.</summary>
        public void MultiplyRot(NTransform a, NTransform b)
        {
            SetRotationMatrix(Mul(a.r, b.r));
        }

        public NVector Multiply(NVector p)
        {
            NVector v = MultiplyRot(p);
            return new NVector(scale * v.x + tx, scale * v.y + ty, scale * v.z + tz);
        }

        /// <summary>Maps p into the existing vector result (no allocation of a new result).</summary>
        public void Multiply(NVector p, NVector result)
        {
            double x = p.x, y = p.y, z = p.z;
            result.Set(
                scale * (r[0, 0] * x + r[0, 1] * y + r[0, 2] * z) + tx,
                scale * (r[1, 0] * x + r[1, 1] * y + r[1, 2] * z) + ty,
                scale * (r[2, 0] * x + r[2, 1] * y + r[2, 2] * z) + tz);
        }

        /// <summary>Sets this transform to a * b (either may be this one).</summary>
        public void Multiply(NTransform a, NTransform b)
        {
            Set(a * b);
        }

        public NTransform Inverse()
        {
            var inv = new NTransform();
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    inv.r[i, j] = r[j, i];
            inv.scale = 1.0 / scale;
            NVector t = inv.MultiplyRot(new NVector(tx, ty, tz));
            inv.SetTranslation(t * -inv.scale);
            return inv;
        }

        public static NTransform operator *(NTransform a, NTransform b)
        {
            var m = new NTransform();
            Array.Copy(Mul(a.r, b.r), m.r, 9);
            m.scale = a.scale * b.scale;
            m.SetTranslation(a.Multiply(b.GetTranslation()));
            return m;
        }

        public static NVector operator *(NTransform t, NVector p) => p is null ? null : t.Multiply(p);
        public static NPoint operator *(NTransform t, NPoint p) => (NPoint)t.Multiply(p);
        public static NPoint? operator *(NTransform t, NPoint? p) => p.HasValue ? (NPoint)t.Multiply(p.Value) : (NPoint?)null;
        public static NFreeVector operator *(NTransform t, NFreeVector v) => v is null ? null : new NFreeVector(t.MultiplyRot(v));
        public static NUnitVector operator *(NTransform t, NUnitVector u) => u is null ? null : t.MultiplyRot(u);
        public static NTransform operator !(NTransform t) => t.Inverse();

        public static bool operator ==(NTransform a, NTransform b)
        {
            if (ReferenceEquals(a, b)) return true;
            if (a is null || b is null) return false;
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    if (a.r[i, j] != b.r[i, j]) return false;
            return a.tx == b.tx && a.ty == b.ty && a.tz == b.tz && a.scale == b.scale;
        }

        public static bool operator !=(NTransform a, NTransform b) => !(a == b);

        public override bool Equals(object obj) => obj is NTransform t && this == t;
        public override int GetHashCode() => tx.GetHashCode() ^ (ty.GetHashCode() * 397) ^ (tz.GetHashCode() * 7919) ^ r[0, 0].GetHashCode();

        /// <summary>
        /// True when the translations differ by at most lengthTol per component and the rotation
        /// entries by at most angleTol (radians; the default is lengthTol).
        /// </summary>
        public bool IsEqualWithinTolerance(NTransform t, double lengthTol = 1e-12, double angleTol = double.NaN)
        {
            if (t is null)
                return false;
            if (double.IsNaN(angleTol))
                angleTol = lengthTol;
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                    if (System.Math.Abs(r[i, j] - t.r[i, j]) > angleTol) return false;
            if (System.Math.Abs(scale - t.scale) > angleTol) return false;
            return GetTranslation().IsEqualWithinTolerance(t.GetTranslation(), lengthTol);
        }

        // ---- arrays ----
        /// <summary>The 4x4 matrix as 16 numbers, row after row.</summary>
        public double[] GetAsRowMajorArray()
        {
            double s = scale;
            return new[] { s * r[0, 0], s * r[0, 1], s * r[0, 2], tx, s * r[1, 0], s * r[1, 1], s * r[1, 2], ty, s * r[2, 0], s * r[2, 1], s * r[2, 2], tz, 0, 0, 0, 1.0 };
        }

        /// <summary>The 4x4 matrix as 16 numbers, column after column (translation in 12..14).</summary>
        public double[] GetAsColMajorArray()
        {
            double s = scale;
            return new[] { s * r[0, 0], s * r[1, 0], s * r[2, 0], 0, s * r[0, 1], s * r[1, 1], s * r[2, 1], 0, s * r[0, 2], s * r[1, 2], s * r[2, 2], 0, tx, ty, tz, 1.0 };
        }

        public double[] ColMajorArrayDoublePrecision() => GetAsColMajorArray();

        public void SetFromRowMajorArray(double[] a)
        {
            SetLinearPart(a[0], a[1], a[2], a[4], a[5], a[6], a[8], a[9], a[10]);
            SetTranslation(a[3], a[7], a[11]);
        }

        public void SetFromColMajorArray(double[] a)
        {
            SetLinearPart(a[0], a[4], a[8], a[1], a[5], a[9], a[2], a[6], a[10]);
            SetTranslation(a[12], a[13], a[14]);
        }

        // A 3x3 block s R: the scale is the length of its first column.
        private void SetLinearPart(double r00, double r01, double r02, double r10, double r11, double r12, double r20, double r21, double r22)
        {
            double s = System.Math.Sqrt(r00 * r00 + r10 * r10 + r20 * r20);
            if (s == 0)
                s = 1.0;
            scale = System.Math.Abs(s - 1.0) < 1e-12 ? 1.0 : s;
            SetRotationMatrix(r00 / s, r01 / s, r02 / s, r10 / s, r11 / s, r12 / s, r20 / s, r21 / s, r22 / s);
        }

        // ---- units, scaling, interpolation ----
        public NTransform Convert(UnitsProfile from, UnitsProfile to)
        {
            var t = MakeCopy();
            t.SetTranslation(GetTranslation().Convert(from, to));
            return t;
        }

        public NScalingTransform ToScalingTransform() => new NScalingTransform(this);

        /// <summary>A copy without the scale (scale 1).</summary>
        public NTransform ToNonScalingTransform()
        {
            var t = new NTransform(this);
            t.scale = 1.0;
            return t;
        }

        public bool IsScaleNotOne() => scale != 1.0;

        public bool IsIdentity(double tol = 1e-12) => IsEqualWithinTolerance(new NTransform(), tol);

        /// <summary>
        /// This motion re-expressed through alt (alt maps the frame the motion is given in to the
        /// wanted one): !alt * this * alt.
        /// </summary>
        public NScalingTransform GetMotionInAltFrameST(NTransform alt) => new NScalingTransform(!alt * this * alt);

        /// <summary>
        /// Interpolates between a (f = 0) and b (f = 1): translation linearly, rotation along the
        /// shortest arc (quaternion slerp).
        /// </summary>
        public static NTransform LERP(NTransform a, NTransform b, double f)
        {
            double[] qa = a.ToQuaternion(), qb = b.ToQuaternion();
            double dot = qa[0] * qb[0] + qa[1] * qb[1] + qa[2] * qb[2] + qa[3] * qb[3];
            if (dot < 0)
            {
                dot = -dot;
                for (int i = 0; i < 4; i++) qb[i] = -qb[i];
            }
            double wa = 1 - f, wb = f;
            if (dot < 0.9995)
            {
                double th = System.Math.Acos(dot), s = System.Math.Sin(th);
                wa = System.Math.Sin((1 - f) * th) / s;
                wb = System.Math.Sin(f * th) / s;
            }
            var q = new double[4];
            for (int i = 0; i < 4; i++) q[i] = wa * qa[i] + wb * qb[i];
            var res = new NTransform();
            res.SetFromQuaternion(q);
            res.SetTranslation(a.GetTranslation() * (1 - f) + b.GetTranslation() * f);
            res.scale = a.scale * (1 - f) + b.scale * f;
            return res;
        }

        // (w, x, y, z)
        private double[] ToQuaternion()
        {
            double w, x, y, z, trace = r[0, 0] + r[1, 1] + r[2, 2];
            if (trace > 0)
            {
                double s = 2 * System.Math.Sqrt(trace + 1);
                w = s / 4; x = (r[2, 1] - r[1, 2]) / s; y = (r[0, 2] - r[2, 0]) / s; z = (r[1, 0] - r[0, 1]) / s;
            }
            else if (r[0, 0] > r[1, 1] && r[0, 0] > r[2, 2])
            {
                double s = 2 * System.Math.Sqrt(1 + r[0, 0] - r[1, 1] - r[2, 2]);
                w = (r[2, 1] - r[1, 2]) / s; x = s / 4; y = (r[0, 1] + r[1, 0]) / s; z = (r[0, 2] + r[2, 0]) / s;
            }
            else if (r[1, 1] > r[2, 2])
            {
                double s = 2 * System.Math.Sqrt(1 + r[1, 1] - r[0, 0] - r[2, 2]);
                w = (r[0, 2] - r[2, 0]) / s; x = (r[0, 1] + r[1, 0]) / s; y = s / 4; z = (r[1, 2] + r[2, 1]) / s;
            }
            else
            {
                double s = 2 * System.Math.Sqrt(1 + r[2, 2] - r[0, 0] - r[1, 1]);
                w = (r[1, 0] - r[0, 1]) / s; x = (r[0, 2] + r[2, 0]) / s; y = (r[1, 2] + r[2, 1]) / s; z = s / 4;
            }
            return new[] { w, x, y, z };
        }

        private void SetFromQuaternion(double[] q)
        {
            double n = System.Math.Sqrt(q[0] * q[0] + q[1] * q[1] + q[2] * q[2] + q[3] * q[3]);
            double w = q[0] / n, x = q[1] / n, y = q[2] / n, z = q[3] / n;
            SetRotationMatrix(
                1 - 2 * (y * y + z * z), 2 * (x * y - w * z), 2 * (x * z + w * y),
                2 * (x * y + w * z), 1 - 2 * (x * x + z * z), 2 * (y * z - w * x),
                2 * (x * z - w * y), 2 * (y * z + w * x), 1 - 2 * (x * x + y * y));
        }

        public override string ToString()
        {
            var a = GetRotation();
            return string.Format(CultureInfo.CurrentCulture, "T({0}, {1}, {2}) R({3}, {4}, {5})", tx, ty, tz, a.rX, a.rY, a.rZ);
        }
    }
}
