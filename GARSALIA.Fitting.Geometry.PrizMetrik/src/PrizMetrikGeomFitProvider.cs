/*
 * Adapts the geometry fitting interface to PrizMetrik GD&T features. Each Do...Fit method checks
 * the fit method and converts any nominal shape into PrizMetrik geometry. It then loads and
 * evaluates the points through Run and rebuilds the result in the caller's units. SurfaceOffset
 * supplies the probe-radius correction that sized shapes add to their fitted sizes. Back,
 * LengthBack and Frame turn PrizMetrik numbers into NVector, lengths and NTransform. A false
 * return leaves the out shape null; it means either an unsupported method or a failed evaluation,
 * and the latter is logged at debug level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using PrizMetrik.Geometry;
using PrizMetrik.GdtAnalysis;

namespace GARSALIA.Fitting.Geometry.PrizMetrik
{
    /// <summary>
    /// Fits the shapes GARSALIA.Fitting.Geometry hands off (cone, ellipse, slot, torus, and the circle, cylinder and plane methods it does not
    /// do itself) with PrizMetrik features. Points are converted to PrizMetrik units (mm, radians) and the results back.
    /// The fit runs on the probe centres; the mean radial probe offset is then taken off the size on the measured side
    /// (inward positive normals = measured inside, so the surface lies beyond the centres).
    /// </summary>
    internal class PrizMetrikGeomFitProvider : IGeomFitProvider
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("PrizMetrikGeomFitProvider");

        /// <summary>
        /// Target profile for every conversion into PrizMetrik and source for every conversion
        /// back. It is shared by all calls on this provider and never reassigned.
        /// </summary>
        private readonly PrizMetrikUnitsProfile _prizUnitsProfile = new PrizMetrikUnitsProfile();

        private ProbePointCollection GetProbePoints(IEnumerable<FitPoint> pts, UnitsProfile units)
        {
            var res = new ProbePointCollection();
            foreach (var fp in pts)
            {
                // Only the converted position is passed. The remaining ProbePoint arguments are
                // default vectors, a default point and 0, so the probe radius is applied
                // afterwards through SurfaceOffset.
                res.Add(new ProbePoint(fp.pt.Convert(units, _prizUnitsProfile).GetGeoPoint(), new GeoVector(), new GeoPoint(), new GeoVector(), 0));
            }
            return res;
        }

        /// <summary>Signed amount the surface lies beyond the probe centres, in PrizMetrik units: + measured inside, - outside.</summary>
        private double SurfaceOffset(IEnumerable<FitPoint> pts, bool? inward, UnitsProfile units)
        {
            var list = pts.ToList();
            // Empty input gives 0. Otherwise the mean offsetRadial is converted from the caller's
            // length unit; for example, a 0.02 in mean becomes 0.508 mm.
            double o = list.Count == 0 ? 0 : UnitOfLength.Convert(list.Average(p => p.offsetRadial), units, _prizUnitsProfile);
            // Only an explicit true keeps the sign. False and null both give the negative value,
            // so a shape with no override is treated as measured outside.
            return inward == true ? o : -o;
        }

        private NVector Back(double x, double y, double z, UnitsProfile units) => new NVector(x, y, z).Convert(_prizUnitsProfile, units);

        private double LengthBack(double v, UnitsProfile units) => UnitOfLength.Convert(v, _prizUnitsProfile, units);

        private static NTransform Frame(NVector origin, NUnitVector xAxis, NUnitVector zAxis)
        {
            // Sets the origin and z axis first, then overwrites all three axes so that x follows
            // xAxis and y is zAxis * xAxis.
            var frame = new NTransform(origin, zAxis);
            frame.SetAxes(xAxis, zAxis * xAxis, zAxis);
            return frame;
        }

        private static GdtFitAlgorithm? Algorithm(int method, int leastSquares, int circumscribe, int inscribe, int separation, int highPoint)
        {
            // Compares a fit-method value, cast to int, against the caller's own member for each
            // algorithm, so one mapping serves both the cylinder and circle enums. The high-point
            // method is fitted as plain least squares. A method matching none of them returns
            // null, which callers treat as unsupported.
            if (method == leastSquares || method == highPoint) return GdtFitAlgorithm.LEAST_SQUARES;
            if (method == circumscribe) return GdtFitAlgorithm.MIN_CIRCUMSCRIBED;
            if (method == inscribe) return GdtFitAlgorithm.MAX_INSCRIBED;
            if (method == separation) return GdtFitAlgorithm.MIN_ZONE;
            return null;
        }

        private bool Run(GdtMeasuredFeature feat, IEnumerable<FitPoint> pts, UnitsProfile units, string shape)
        {
            feat.Name = shape;
            feat.SetProbePoints(GetProbePoints(pts, units));
            var msgs = new CommandErrorMessageCollection();
            if (feat.EvaluateWithMsgs(msgs))
            {
                return true;
            }
            // On failure, each collected error string is joined with "; " into one debug line; the
            // shape name serves as both the feature name and the log label.
            logger.Debug($"{shape} fit failed: " + string.Join("; ", msgs.Select(m => m.ErrorString)));
            return false;
        }

        public bool DoPlaneFit(Plane nominalPlane, IEnumerable<FitPoint> pointsToFit, PlaneFitMethod planeFitMethod, UnitsProfile unitsProfile, bool lockPlaneOrientation, out Plane actualPlane)
        {
            actualPlane = null;
            // Only least squares is handled for planes; any other method returns false with a null
            // plane.
            if (planeFitMethod != PlaneFitMethod.LeastSquares)
            {
                return false;
            }
            var feat = new GdtPlane();
            if (nominalPlane != null)
            {
                // Only the origin is unit-converted; the normal is a unit direction and goes
                // across unchanged.
                NVector o = nominalPlane.Frame.GetTranslation().Convert(unitsProfile, _prizUnitsProfile);
                NUnitVector z = nominalPlane.Frame.GetZAxis();
                var geo = new GeoPlane();
                geo.XYZIJK(o.x, o.y, o.z, z.x, z.y, z.z);
                feat.SetNomPlane(geo);
            }
            if (!Run(feat, pointsToFit, unitsProfile, "Plane"))
            {
                return false;
            }
            GeoPlane act = feat.GetActPlane();
            // With lockPlaneOrientation and a nominal, the fitted normal is dropped and the
            // nominal one kept, while the origin still comes from the fit. No probe offset is
            // applied to planes.
            NUnitVector normal = lockPlaneOrientation && nominalPlane != null ? nominalPlane.Frame.GetZAxis() : new NUnitVector(act.I, act.J, act.K);
            NVector origin = Back(act.X, act.Y, act.Z, unitsProfile);
            actualPlane = new Plane(new NTransform(origin, normal));
            return true;
        }

        public bool DoCylinderFit(Cylinder nominalCylinder, bool? inwardPositiveNormalsOverride, IEnumerable<FitPoint> pointsToFit, CylinderFitMethod cylinderFitMethod, UnitsProfile unitsProfile, bool lockCylinderRadius, bool lockCylinderOrientation, out Cylinder actualCylinder)
        {
            actualCylinder = null;
            // Listed once, because SurfaceOffset, Run and the height pass below each enumerate the
            // points.
            var pts = pointsToFit.ToList();
            var alg = Algorithm((int)cylinderFitMethod, (int)CylinderFitMethod.LeastSquares, (int)CylinderFitMethod.MinimumCircumscribe,
                                (int)CylinderFitMethod.MaximumInscribe, (int)CylinderFitMethod.MinimumSeparation, (int)CylinderFitMethod.LeastSquaresHighPoint);
            if (alg == null)
            {
                return false;
            }
            double off = SurfaceOffset(pts, inwardPositiveNormalsOverride, unitsProfile);
            // Fixed orientation is requested only when a nominal exists, since the fixed axis
            // comes from the nominal.
            var feat = new GdtCylinder { FitAlgorithm = alg.Value, FixedOrientation = lockCylinderOrientation && nominalCylinder != null };
            // A nominal that fails ValidateGeometry passes no geometry and no fixed radius.
            if (nominalCylinder != null && nominalCylinder.ValidateGeometry())
            {
                NVector o = nominalCylinder.Frame.GetTranslation().Convert(unitsProfile, _prizUnitsProfile);
                NUnitVector z = nominalCylinder.Frame.GetZAxis();
                double r = UnitOfLength.Convert(nominalCylinder.Radius, unitsProfile, _prizUnitsProfile);
                var geo = new GeoCylinder();
                geo.XYZIJKR(o.x, o.y, o.z, z.x, z.y, z.z, r);
                feat.SetNomCylinder(geo);
                // Example: a 10 mm locked radius measured inside with a 1 mm mean offset fixes the
                // centre radius at 9 mm, and adding the offset back below restores 10 mm.
                if (lockCylinderRadius)
                {
                    // the probe centres lie on the locked radius less the offset
                    feat.FixedRadius = r - off;
                }
            }
            if (!Run(feat, pts, unitsProfile, "Cylinder"))
            {
                return false;
            }
            GeoCylinder act = feat.GetActCylinder();
            var axis = new NUnitVector(act.I, act.J, act.K);
            NVector centre = Back(act.X, act.Y, act.Z, unitsProfile);
            // the axis runs from the lowest to the highest point along it
            var heights = pts.Select(p => axis.Dot(p.pt - centre)).ToList();
            // Heights are in caller units because both the points and the centre are. For example,
            // heights from -3 to 7 put the start 3 units below the centre along the axis and give
            // a Length of 10.
            NVector start = centre + axis * heights.Min();
            // Radius adds the offset back: a 9 mm centre radius becomes 10 mm with off +1 (inside)
            // or 8 mm with off -1 (outside). The normal direction comes from the override, else
            // from the nominal, else false.
            actualCylinder = new Cylinder
            {
                Frame = new NTransform(start, axis),
                Radius = LengthBack(act.R + off, unitsProfile),
                Length = heights.Max() - heights.Min(),
                InwardPositiveNormals = inwardPositiveNormalsOverride ?? nominalCylinder?.InwardPositiveNormals ?? false,
            };
            return true;
        }

        public bool DoCircleFit(Circle nominalCircle, bool? inwardPositiveNormalsOverride, IEnumerable<FitPoint> pointsToFit, CircleFitMethod circleFitMethod, UnitsProfile unitsProfile, bool lockCircleRadius, out Circle actualCircle)
        {
            actualCircle = null;
            var pts = pointsToFit.ToList();
            var alg = Algorithm((int)circleFitMethod, (int)CircleFitMethod.LeastSquares, (int)CircleFitMethod.MinimumCircumscribe,
                                (int)CircleFitMethod.MaximumInscribe, (int)CircleFitMethod.MinimumSeparation, (int)CircleFitMethod.LeastSquaresHighPoint);
            // LeastSquares3D is not among the Algorithm arguments, so it is mapped here after the
            // lookup; without this step it would come back null and be refused.
            if (circleFitMethod == CircleFitMethod.LeastSquares3D)
            {
                alg = GdtFitAlgorithm.LEAST_SQUARES;
            }
            if (alg == null)
            {
                return false;
            }
            double off = SurfaceOffset(pts, inwardPositiveNormalsOverride, unitsProfile);
            var feat = new GdtCircle { FitAlgorithm = alg.Value };
            // Unlike the cylinder, the radius lock needs only a non-null nominal. No nominal
            // centre or normal is passed to PrizMetrik.
            if (lockCircleRadius && nominalCircle != null)
            {
                feat.FixedRadius = UnitOfLength.Convert(nominalCircle.Radius, unitsProfile, _prizUnitsProfile) - off;
            }
            if (!Run(feat, pts, unitsProfile, "Circle"))
            {
                return false;
            }
            GeoCircle act = feat.GetActCircle();
            // The frame takes the fitted centre and normal; the radius gets the same offset
            // correction as the cylinder.
            actualCircle = new Circle
            {
                Frame = new NTransform(Back(act.X, act.Y, act.Z, unitsProfile), new NUnitVector(act.I, act.J, act.K)),
                Radius = LengthBack(act.R + off, unitsProfile),
                InwardPositiveNormals = inwardPositiveNormalsOverride ?? nominalCircle?.InwardPositiveNormals ?? false,
            };
            return true;
        }

        public bool DoEllipseFit(Ellipse nominalEllipse, bool? inwardPositiveNormalsOverride, IEnumerable<FitPoint> pointsToFit, EllipseFitMethod ellipseFitMethod, UnitsProfile unitsProfile, out Ellipse actualEllipse)
        {
            actualEllipse = null;
            var pts = pointsToFit.ToList();
            // Only least squares and its high-point variant are accepted, and no FitAlgorithm is
            // set on the ellipse feature.
            if (ellipseFitMethod != EllipseFitMethod.LeastSquares && ellipseFitMethod != EllipseFitMethod.LeastSquaresHighPoint)
            {
                return false;
            }
            double off = SurfaceOffset(pts, inwardPositiveNormalsOverride, unitsProfile);
            var feat = new GdtEllipse();
            if (nominalEllipse != null)
            {
                NVector o = nominalEllipse.Frame.GetTranslation().Convert(unitsProfile, _prizUnitsProfile);
                NUnitVector z = nominalEllipse.Frame.GetZAxis(), x = nominalEllipse.Frame.GetXAxis();
                var geo = new GeoEllipse();
                // Semi-axes are doubled into full lengths before conversion; for example, a 5 in
                // major semi-axis goes in as 254 mm.
                geo.XYZIJK(o.x, o.y, o.z, z.x, z.y, z.z, x.x, x.y, x.z,
                           UnitOfLength.Convert(nominalEllipse.MajorAxis * 2, unitsProfile, _prizUnitsProfile),
                           UnitOfLength.Convert(nominalEllipse.MinorAxis * 2, unitsProfile, _prizUnitsProfile));
                feat.SetNomEllipse(geo);
            }
            if (!Run(feat, pts, unitsProfile, "Ellipse"))
            {
                return false;
            }
            GeoEllipse act = feat.GetActEllipse();
            // The longitude direction becomes the frame's x axis and the fitted normal its z. Each
            // halved length then gets one offset: a 20 mm fitted length with off 0.5 gives a 10.5
            // mm major semi-axis before conversion back.
            actualEllipse = new Ellipse
            {
                Frame = Frame(Back(act.X, act.Y, act.Z, unitsProfile), new NUnitVector(act.LongitudeI, act.LongitudeJ, act.LongitudeK), new NUnitVector(act.I, act.J, act.K)),
                // PrizMetrik gives full lengths; the ellipse keeps semi-axes
                MajorAxis = LengthBack(act.Length / 2 + off, unitsProfile),
                MinorAxis = LengthBack(act.Width / 2 + off, unitsProfile),
                InwardPositiveNormals = inwardPositiveNormalsOverride ?? nominalEllipse?.InwardPositiveNormals ?? false,
            };
            return true;
        }

        public bool DoSlotFit(Slot nominalSlot, Slot.TypeOfSlot slotType, bool? inwardPositiveNormalsOverride, IEnumerable<FitPoint> pointsToFit, SlotFitMethod slotFitMethod, SlotFitType slotFitType, UnitsProfile unitsProfile, out Slot actualSlot)
        {
            actualSlot = null;
            var pts = pointsToFit.ToList();
            // Only least squares and high point are accepted. The nominal slot never reaches
            // PrizMetrik; it is used only to choose the normal's side below.
            if (slotFitMethod != SlotFitMethod.LeastSquares && slotFitMethod != SlotFitMethod.LeastSquaresHighPoint)
            {
                return false;
            }
            double off = SurfaceOffset(pts, inwardPositiveNormalsOverride, unitsProfile);
            // Square and Open map to their own shapes; any other slot type is fitted as a round
            // slot.
            var feat = new GdtSlot
            {
                Shape = slotType == Slot.TypeOfSlot.Square ? GdtSlot.GdtSlotShape.SQUARE
                      : slotType == Slot.TypeOfSlot.Open ? GdtSlot.GdtSlotShape.OPEN : GdtSlot.GdtSlotShape.ROUND,
            };
            if (!Run(feat, pts, unitsProfile, "Slot"))
            {
                return false;
            }
            GeoClosedSlot act = feat.GetActSlot();
            var normal = new NUnitVector(act.I, act.J, act.K);
            // keep the side of the nominal's plane normal when one is given
            if (nominalSlot != null && nominalSlot.Frame.GetZAxis().Dot(normal) < 0)
            {
                normal.Reverse();
            }
            // Length and width are full sizes, so the offset counts once at each end or side; an 8
            // mm width with off 0.5 becomes 9 mm.
            actualSlot = new Slot
            {
                Frame = Frame(Back(act.X, act.Y, act.Z, unitsProfile), new NUnitVector(act.LongitudeI, act.LongitudeJ, act.LongitudeK), normal),
                Length = LengthBack(act.Length + 2 * off, unitsProfile),
                Width = LengthBack(act.Width + 2 * off, unitsProfile),
                SlotType = slotType,
                InwardPositiveNormals = inwardPositiveNormalsOverride ?? nominalSlot?.InwardPositiveNormals ?? false,
            };
            return true;
        }

        public bool DoConeFit(Cone nominalCone, bool? inwardPositiveNormalsOverride, IEnumerable<FitPoint> pointsToFit, ConeFitMethod coneFitMethod, UnitsProfile unitsProfile, out Cone actualCone)
        {
            actualCone = null;
            var pts = pointsToFit.ToList();
            if (coneFitMethod != ConeFitMethod.LeastSquares && coneFitMethod != ConeFitMethod.LeastSquaresHighPoint)
            {
                return false;
            }
            double off = SurfaceOffset(pts, inwardPositiveNormalsOverride, unitsProfile);
            var feat = new GdtCone();
            // With a valid nominal, the apex, axis and included angle go to PrizMetrik and the fit
            // starts from them. The angle is converted through UnitOfAngle using the two profiles.
            if (nominalCone != null && nominalCone.ValidateGeometry())
            {
                NVector apex = nominalCone.Frame.GetTranslation().Convert(unitsProfile, _prizUnitsProfile);
                NUnitVector z = nominalCone.Frame.GetZAxis();
                var geo = new GeoCone();
                geo.XYZIJKA(apex.x, apex.y, apex.z, z.x, z.y, z.z, UnitOfAngle.Convert(nominalCone.IncludedAngle, unitsProfile, _prizUnitsProfile));
                feat.SetNomCone(geo);
                feat.StartFromNominal = true;
            }
            if (!Run(feat, pts, unitsProfile, "Cone"))
            {
                return false;
            }
            GeoCone act = feat.GetActCone();
            var axis = new NUnitVector(act.I, act.J, act.K);
            // the surface offset by d along the outward normal moves the apex by -d / sin(half angle) along the axis
            double shift = -off / Math.Sin(act.FullAngle / 2);
            // Example: off 0.5 with a 60 degree full angle gives sin 30° = 0.5 and a shift of -1,
            // moving the apex one unit against the axis before conversion back.
            NVector apexBack = Back(act.X + act.I * shift, act.Y + act.J * shift, act.Z + act.K * shift, unitsProfile);
            actualCone = new Cone
            {
                Frame = new NTransform(apexBack, axis),
                IncludedAngle = UnitOfAngle.Convert(act.FullAngle, _prizUnitsProfile, unitsProfile),
                InwardPositiveNormals = inwardPositiveNormalsOverride ?? nominalCone?.InwardPositiveNormals ?? false,
            };
            actualCone.AdjustLengthUsingPoints(pts);
            return true;
        }

        public bool DoTorusFit(Torus nominalTorus, bool? inwardPositiveNormalsOverride, IEnumerable<FitPoint> pointsToFit, TorusFitMethod torusFitMethod, UnitsProfile unitsProfile, out Torus actualTorus)
        {
            actualTorus = null;
            var pts = pointsToFit.ToList();
            if (torusFitMethod != TorusFitMethod.LeastSquares && torusFitMethod != TorusFitMethod.LeastSquaresHighPoint)
            {
                return false;
            }
            double off = SurfaceOffset(pts, inwardPositiveNormalsOverride, unitsProfile);
            var feat = new GdtTorus();
            // The major and minor radii go to PrizMetrik as given; a nominal that fails
            // ValidateGeometry is ignored.
            if (nominalTorus != null && nominalTorus.ValidateGeometry())
            {
                NVector o = nominalTorus.Frame.GetTranslation().Convert(unitsProfile, _prizUnitsProfile);
                NUnitVector z = nominalTorus.Frame.GetZAxis();
                var geo = new GeoTorus();
                geo.XYZIJK(o.x, o.y, o.z, z.x, z.y, z.z, UnitOfLength.Convert(nominalTorus.MajorRadius, unitsProfile, _prizUnitsProfile),
                           UnitOfLength.Convert(nominalTorus.MinorRadius, unitsProfile, _prizUnitsProfile));
                feat.SetNomTorus(geo);
            }
            if (!Run(feat, pts, unitsProfile, "Torus"))
            {
                return false;
            }
            GeoTorus act = feat.GetActTorus();
            // Only the minor radius takes the probe offset. The major radius is the radius of the
            // tube's centre circle, which offsetting the surface along its normal does not move.
            actualTorus = new Torus(new NTransform(Back(act.X, act.Y, act.Z, unitsProfile), new NUnitVector(act.I, act.J, act.K)),
                                    LengthBack(act.MajorRadius, unitsProfile), LengthBack(act.MinorRadius + off, unitsProfile))
            {
                InwardPositiveNormals = inwardPositiveNormalsOverride ?? nominalTorus?.InwardPositiveNormals ?? false,
            };
            return true;
        }
    }
}
