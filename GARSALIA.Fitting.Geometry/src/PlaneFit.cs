/*
 * Fits a plane to probe points, with an option to then move the plane through the lowest or
 * highest residual point. The plane is held as a unit normal and a signed distance localD, both
 * relative to the data centroid. For the solver these become three unknowns: localD and the
 * normal's two spherical angles. EvaluateSystem returns one signed residual per point and, on
 * final evaluation, fills per-point probe compensation. Guess seeds the plane from the three
 * farthest-apart points, and GetGeometryFromParams turns the parameters back into a BoundedPlane
 * in world coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Optimization;

namespace GARSALIA.Fitting.Geometry
{
	public class PlaneFit : PlanarGeometryFit
    {
        /// <summary>
        /// LeastSquares keeps the plain fit; the other two shift the fitted plane in RunFit so that
        /// it passes through the point with the smallest or largest residual.
        /// </summary>
        public enum FitType
        {
            LeastSquares = 0,
            LeastSquaresMaxPoint = 1,
            LeastSquaresMinPoint = 2
        }

        public PlaneFit()
        {
            SetMeasuredOutsideAutomatically = false;    // no statistical criterion for selecting on/off value for plane inspections
        }

        public override bool Guess(CancellationTokenSource cancelTokenIn = null)
        {
            ComputeDataCentroidIfNeeded();

            // Fewer than three points cannot define a plane, so the guess fails.
            if (points.Count < GetRequiredPointCount())
                return false;

            int ndxP1, ndxP2, ndxP3;
            // If no three farthest points are found, the guess fails and the parameters are left
            // unchanged.
            if (!NVectorListExtensions.Find3FarthestPoints(points, out ndxP1, out ndxP2, out ndxP3))
                return false;

            var desiredGeom = new Plane();
            // The first point is the origin, the second fixes the X axis and the third fixes the
            // XY plane, so the frame's Z axis is the seed normal.
            desiredGeom.Frame.SetOrigPtXAxisPtXYPlanePt(points[ndxP1].GetNVector(), points[ndxP2].GetNVector(), points[ndxP3].GetNVector());

            var desiredDir = GetDesiredPlaneDirection(desiredGeom.Frame.GetZAxis());
            // A negative dot product means the seed normal points away from the preferred
            // direction, so it is flipped while keeping X.
            if (desiredDir != null && desiredDir.Dot(desiredGeom.Frame.GetZAxis()) < 0)
                desiredGeom.Frame.FlipZAxisWhilePreservingXAxis();

            SetParamsFromGeometry(desiredGeom);

            return true;
        }

        /// <summary>
        /// The minimum number of data points required for the fit to succeed.
        /// </summary>
        public override int GetRequiredPointCount()
        {
            return 3;
        }

        public override bool RunFit(CancellationTokenSource cancelTokenIn = null)
        {
            if (!base.RunFit(cancelTokenIn))
                return false;

            // A plain least-squares fit returns the base result unchanged.
            if (desiredFitType == FitType.LeastSquares)
                return true;

            var reverseNormal = ReverseFinalPlaneNormal;
            // Residuals are read from each point's error, which EvaluateSystem sets to that
            // point's signed distance.
            var pointErrors = points.Select(p => p.error).ToList();

            var minError = pointErrors.Min();
            var maxError = pointErrors.Max();
            var extremeError = (desiredFitType == FitType.LeastSquaresMinPoint) ? minError : maxError;

            // Subtracting the extreme residual from localD lowers every residual by that amount.
            // Example: residuals from -0.02 to 0.05 with MaxPoint lower localD by 0.05, so the max
            // point lands at 0. With a reversed normal, EvaluateSystem negates the residuals, so
            // the sign of the shift flips to give the same result.
            localD -= reverseNormal ? -extremeError : extremeError;
            var e = new double[points.Count];
            // The shifted plane is evaluated again with finalEvaluation set, so errors and probe
            // compensation match it before the statistics are recomputed.
            EvaluateSystem(e, true);
            ComputeStatistics();

            return true;
        }

        public override void SetParamsFromGeometry(GeometryBase geomIn)
        {
            ComputeDataCentroidIfNeeded();

            if (geomIn is Plane geometry)
            {
                normal = geometry.Frame.GetZAxis();
                // localD makes normal·(p - centroid) + localD zero on the plane. Example: normal
                // (0,0,1), plane origin at z=5 and centroid at z=2 give localD = -3.
                localD = -normal.Dot(geometry.Frame.GetTranslation() - DataCentroid);
            }
        }

        public override void GetGeometryFromParams(out GeometryBase geomOut)
        {
            geomOut = MakeProperGeometryType();
            var geometry = geomOut as Plane;
            if (geometry != null)
            {
	            // normal * -localD is the foot of the perpendicular from the centroid to the
	            // plane; adding the centroid back gives a world origin on the plane.
	            var point = normal * -localD;
	            geometry.Frame.SetOriginAndZAxis(point + DataCentroid, normal);

                if (ReverseFinalPlaneNormal)
                    geometry.Frame.FlipZAxisWhilePreservingXAxis();
            }
        }

        public override GeometryBase MakeProperGeometryType()
        {
            // EvaluateSystem and GetBoundingPoints cast the result to BoundedPlane or Plane, so
            // this must stay a BoundedPlane.
            return new BoundedPlane();
        }

        public override void GetSystemSize(out int variablesX, out int equationsRHS)
        {
            // Three unknowns, localD, theta and phi, and one equation per point.
            variablesX = 3;
            equationsRHS = points.Count;
        }

        public override void GetPerturbationValues(double[] dx)
        {
            // A length step for the distance and angle steps for the two spherical angles, in the
            // same index order as GetXFromObject.
            dx[0] = PerturbLength;
            dx[1] = PerturbAngle;
            dx[2] = PerturbAngle;
        }

        public override void GetXFromObject(double[] x)
        {
            // The layout x[0]=localD, x[1]=theta, x[2]=phi must match SetObjectFromX and
            // GetPerturbationValues.
            var local = new NVectorSpheric(normal);
            x[0] = localD;
            x[1] = local.theta;
            x[2] = local.phi;
        }

        public override void SetObjectFromX(double[] x)
        {
            localD = x[0];

            // Rebuilding the normal from angles with radius 1 keeps it unit length after every
            // solver update.
            var estimate = new NVectorSpheric(1.0, x[1], x[2]);
            normal.Set(estimate.GetCartesian());
        }

        public override void EvaluateSystem(double[] rhsResult, bool finalEvaluation = false, CancellationTokenSource cancelToken = null)
        {
            Plane geometry = null;

            if (finalEvaluation)
            {
                // The world plane is built only on final evaluation, so each point can be
                // projected for probe compensation. Each ReverseNormalDirection call below applies
                // on its own.
                geometry = GetGeometryFromParams() as BoundedPlane;

                if (ReverseFinalPlaneNormal)
                    geometry.ReverseNormalDirection();

                if (!MeasuredOnPositiveNormalSide && geometry != null)
                    geometry.ReverseNormalDirection();
            }

            var reverseNormal = ReverseFinalPlaneNormal;

            int ndxRHS = 0;
            foreach (var datum in points)
            {
                var ptNew = datum.pt - DataCentroid;
                // A positive raw residual means the point lies on the normal side of the plane.
                var diff = normal.Dot(ptNew) + localD;

                if (!IgnorePlanarOffset)
                {//only compensate for offset if we've specified. Otherwise there's way too much noise in the fit results.
                    // Example: a point 0.6 above the plane with offset 0.5 measured on the
                    // positive side gives a residual of 0.1.
                    if (MeasuredOnPositiveNormalSide)
                        diff -= datum.offset;
                    else
                        diff += datum.offset;
                }

                // Negating the residual keeps error signs consistent with a reversed reported
                // normal.
                if (reverseNormal)
                    diff = -diff;

                rhsResult[ndxRHS++] = diff;
                datum.error = diff;

                if (finalEvaluation && geometry != null)
                {
                    datum.probeCompInput = new ProbeOffsetCompensationInput
                    {
                        probeCenter = datum.pt,
                        projectionResults = geometry.ProjectPoint(datum.pt),
                        probeOffset = IgnorePlanarOffset ? 0 : datum.offset
                    };
                    datum.probeCompResult = ProbeOffsetHelper.CompensateForProbe(datum.probeCompInput);

                    if (reverseNormal)
                        datum.probeCompResult.ReverseSignedDistance();
                }

                // Cancellation is checked after each point, so an evaluation can stop partway by
                // throwing.
                cancelToken?.Token.ThrowIfCancellationRequested();
            }
        }

        public List<NVector> GetBoundingPoints()
        {
            // Bounding points are set from every data point and returned as XY coordinates in the
            // plane frame.
            var plane = new BoundedPlane(GetGeometryFromParams() as Plane);
            plane.SetBoundingPoints(points.Select(n => n.GetNVector()), true);

            return plane.BoundingXYPointsInPlaneFrame;
        }

        public override double? GetCoverageFactor()
        {
            return CheckCoverage.CheckPlane(GetPoints());
        }

        /// <summary>
        /// Defaults to LeastSquares, since that is the enum's zero value.
        /// </summary>
        public FitType desiredFitType;
		/// <summary>
		/// Plane offset along the normal, relative to DataCentroid; it is only meaningful with the
		/// same centroid that was used when it was set.
		/// </summary>
		private double localD;
    }
}
