/*
 * Finds the nearest point on an ellipse, and the curve normal there, for a point in space. The
 * ellipse lies in the frame XY plane with semi-axes MajorAxis along X and MinorAxis along Y.
 * ProjectPoint maps the point by !Frame into frame coordinates and passes its x and y to
 * ClosestPoint. ClosestPoint folds the problem into the first quadrant with the longer semi-axis
 * first, and uses Bisect to solve the general case. The in-plane result is then mapped back
 * through Frame. The remaining overrides extend the GeometryBase hooks for copying, scaling,
 * quantizing, validation and comparison with the two semi-axes.
 */
using System;
using GARSALIA.Core;

namespace GARSALIA.Geometry
{
    /// <summary>
    /// An ellipse centred on the frame origin in the frame XY plane. MajorAxis and MinorAxis are
    /// the semi-axes along frame X and Y. Projection is onto the curve (in the plane); the normal
    /// is the in-plane outward normal of the curve.
    /// </summary>
    [Serializable]
    public class Ellipse : GeometryBase, IPlanar, IDirection, IPointReducible
    {
        /// <summary>
        /// Nothing keeps this larger than MinorAxis; ClosestPoint swaps the axes when MinorAxis is
        /// the longer one.
        /// </summary>
        public double MajorAxis { get; set; }
        public double MinorAxis { get; set; }

        public Ellipse()
        {
        }

        public Ellipse(NTransform frame, double majorAxis, double minorAxis) : base(frame)
        {
            MajorAxis = majorAxis;
            MinorAxis = minorAxis;
        }

        public Ellipse(Ellipse source) : base(source)
        {
            // A null source leaves both semi-axes at zero, which makes ValidateGeometry false and
            // ProjectPoint return null.
            MajorAxis = source?.MajorAxis ?? 0.0;
            MinorAxis = source?.MinorAxis ?? 0.0;
        }

        public new Ellipse MakeCopy()
        {
            return (Ellipse)MakeCopyOfThis();
        }

        public override void Set(GeometryBase source)
        {
            base.Set(source);
            // The semi-axes are copied only from another Ellipse; other shapes pass on just the
            // frame, name and normal convention.
            if (source is Ellipse e)
            {
                MajorAxis = e.MajorAxis;
                MinorAxis = e.MinorAxis;
            }
        }

        public NVector GetReduciblePoint()
        {
            return GetOrigin();
        }

        public void ReverseNormalDirection()
        {
            Frame.FlipZAxisWhilePreservingXAxis();
        }

        public Plane GetPlane()
        {
            return new Plane(Frame.MakeCopy());
        }

        public override PointAndNormal ProjectPoint(NVector measuredPt)
        {
            // Written as !(x > 0) so that NaN semi-axes are rejected along with zero and negative
            // ones.
            if (!(MajorAxis > 0) || !(MinorAxis > 0)) return null;
            var local = !Frame * measuredPt;
            ClosestPoint(MajorAxis, MinorAxis, local.x, local.y, out double x, out double y);
            double a2 = MajorAxis * MajorAxis, b2 = MinorAxis * MinorAxis;
            var pt = Frame * new NVector(x, y, 0.0);
            // The components (x/a², y/b²) are proportional to the gradient of x²/a² + y²/b², so
            // they point outward; at the vertex (a, 0) this is +X.
            var n = Frame * new NUnitVector(x / a2, y / b2, 0.0);
            return new PointAndNormal(pt, Oriented(n));
        }

        /// <summary>Closest point of the ellipse (semi-axes a along x, b along y) to (px, py).</summary>
        internal static void ClosestPoint(double a, double b, double px, double py, out double x, out double y)
        {
            // Works on |px|, |py| with e0 >= e1; the swap and the signs are undone at the end.
            bool swap = b > a;
            double e0 = swap ? b : a, e1 = swap ? a : b;
            double y0 = Math.Abs(swap ? py : px), y1 = Math.Abs(swap ? px : py);
            double x0, x1;
            if (y1 > 0)
            {
                if (y0 > 0)
                {
                    double z0 = y0 / e0, z1 = y1 / e1;
                    // g > 0 means the point is outside the ellipse, g < 0 inside, and g == 0 means
                    // it is already on the curve.
                    double g = z0 * z0 + z1 * z1 - 1;
                    if (g != 0)
                    {
                        double r0 = (e0 / e1) * (e0 / e1);
                        double s = Bisect(r0, z0, z1, g);
                        x0 = r0 * y0 / (s + r0);
                        x1 = y1 / (s + 1);
                    }
                    else
                    {
                        x0 = y0;
                        x1 = y1;
                    }
                }
                else
                {
                    // The point is on the minor-axis line away from the centre, and the nearest
                    // point is the co-vertex (0, e1).
                    x0 = 0;
                    x1 = e1;
                }
            }
            else
            {
                // The point is on the major-axis line. Example with a = 2, b = 1 and point (1, 0):
                // numer0 = 2 and denom0 = 3, so xde0 = 2/3, x0 = 4/3 and x1 = √5/3 ≈ 0.745. Beyond
                // numer0 >= denom0 the vertex (e0, 0) is nearest.
                double numer0 = e0 * y0, denom0 = e0 * e0 - e1 * e1;
                if (numer0 < denom0)
                {
                    double xde0 = numer0 / denom0;
                    x0 = e0 * xde0;
                    x1 = e1 * Math.Sqrt(1 - xde0 * xde0);
                }
                else
                {
                    x0 = e0;
                    x1 = 0;
                }
            }
            double sx = swap ? x1 : x0, sy = swap ? x0 : x1;
            // When py is 0, the positive y result is kept, so the upper of two equally near points
            // is returned.
            x = px < 0 ? -sx : sx;
            y = py < 0 ? -sy : sy;
        }

        private static double Bisect(double r0, double z0, double z1, double g)
        {
            // Halves the bracket [s0, s1] on the sign of g, which falls as s grows. Stops when the
            // midpoint equals an end (no more precision), when g is exactly zero, or after 200
            // steps.
            double n0 = r0 * z0;
            double s0 = z1 - 1;
            double s1 = g < 0 ? 0 : Math.Sqrt(n0 * n0 + z1 * z1) - 1;
            double s = 0;
            for (int i = 0; i < 200; i++)
            {
                s = (s0 + s1) / 2;
                if (s == s0 || s == s1) break;
                double q0 = n0 / (s + r0), q1 = z1 / (s + 1);
                g = q0 * q0 + q1 * q1 - 1;
                if (g > 0) s0 = s;
                else if (g < 0) s1 = s;
                else break;
            }
            return s;
        }

        /// <summary>
        /// Returns MajorAxis even when MinorAxis is the larger one.
        /// </summary>
        public override double? GetSize()
        {
            return MajorAxis;
        }

        public override bool ValidateGeometry()
        {
            return base.ValidateGeometry() && MajorAxis > 0 && MinorAxis > 0;
        }

        protected override void QuantizeSizes(double step)
        {
            MajorAxis = Q(MajorAxis, step);
            MinorAxis = Q(MinorAxis, step);
        }

        public override void ScaleLength(double s)
        {
            base.ScaleLength(s);
            MajorAxis *= s;
            MinorAxis *= s;
        }

        public override bool IsEqualWithinTolerance(GeometryBase geom, double linearTolerance = 1E-14, double angleToleranceDeg = 1E-14,
                                                    bool treatOppositeDirectionAsEqual = false)
        {
            return geom is Ellipse e && Near(MajorAxis, e.MajorAxis, linearTolerance) && Near(MinorAxis, e.MinorAxis, linearTolerance) &&
                   base.IsEqualWithinTolerance(geom, linearTolerance, angleToleranceDeg, treatOppositeDirectionAsEqual);
        }

        public override void SetWithRandomData()
        {
            base.SetWithRandomData();
            MinorAxis = RandomSize();
            // MajorAxis is always greater than MinorAxis; each RandomSize is between 0.5 and 5.5.
            MajorAxis = MinorAxis + RandomSize();
        }
    }
}
