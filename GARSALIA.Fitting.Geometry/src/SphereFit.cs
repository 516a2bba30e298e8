/*
 * Fits a sphere to probe points by least squares on centre and radius, with an option to hold the
 * radius fixed. The centre is stored relative to the data centroid and, together with the radius,
 * forms the solver vector. EvaluateSystem turns each point into a radial error after applying the
 * probe offset and sign conventions, and on final evaluation it also fills per-point probe
 * compensation. Guess seeds the sphere from four farthest points, or else from the centroid and
 * the farthest point. When the seed is invalid and automatic side selection is on, Guess can
 * toggle the measured side.
 */
using System;
using System.Linq;
using System.Threading;

using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.Fitting.Geometry
{
	public class SphereFit : GeometryFit
    {
        /// <summary>
        /// Must stay positive for ValidateGeometry; LockRadius and FlipMeasuredOutside overwrite it
        /// directly.
        /// </summary>
        private double radius;
        /// <summary>
        /// Centre offset from DataCentroid; GetGeometryFromParams adds the centroid back.
        /// </summary>
        private NVector localOrigin = new NVector();

        /// <summary>
        /// When set, the radius is fixed: the solver has three unknowns, and x[3] is neither read
        /// nor written.
        /// </summary>
        public double? LockRadius { get; set; } = null;

        protected override bool ValidateGeometry()
        {
	        return radius > 0;
        }

        public override bool Guess(CancellationTokenSource cancelTokenIn = null)
        {
            ComputeDataCentroidIfNeeded();

            if (points.Count < GetRequiredPointCount())
                return false;

            Sphere geom = null;
            string warning = null;
            // First seed: a sphere through the four mutually farthest points. The returned warning
            // is not used.
            if (points.FindFarthestPoints(4, out var pointsIn) && SphereFactory.MakeSphere(pointsIn[0], pointsIn[1], pointsIn[2], pointsIn[3], out geom, out warning))
                SetParamsFromGeometry(geom);

            if (geom == null)
            {//first method failed, do secondary
                // Fallback: only the radius is set here, as the distance from the point average to
                // the farthest point; localOrigin keeps its current value.
                var centroid = points.Avg();
                if (!points.FindFarthestPoint(centroid, out var farthestPoint))
                    return false;
                radius = centroid.Distance(points[farthestPoint].GetNVector());
            }

            // A locked radius replaces whichever seed radius was found.
            if (LockRadius.HasValue)
	            radius = LockRadius.Value;

            AutoSetMeasuredOutsideIfNeeded();
            // A radius that is not positive marks the seed as invalid. With automatic side
            // selection, the radius is shifted by FlipMeasuredOutside, which receives the old and
            // new states explicitly, and then the flag is toggled.
            if (!ValidateGeometry() && SetMeasuredOutsideAutomatically)
            {
	            FlipMeasuredOutside(MeasuredOutside, !MeasuredOutside);
				MeasuredOutside = !MeasuredOutside;
            }

            return ValidateGeometry();
        }

        /// <summary>
        /// The minimum number of data points required for the fit to succeed.
        /// </summary>
        public override int GetRequiredPointCount()
        {
            return 4;
        }

        public override void SetParamsFromGeometry(GeometryBase geomIn)
        {
            ComputeDataCentroidIfNeeded();

            if (geomIn is Sphere geometry)
            {
                localOrigin = geometry.Frame.GetTranslation() - DataCentroid;
                radius = geometry.Radius;
            }
        }

        public override void GetGeometryFromParams(out GeometryBase geomOut)
        {
            geomOut = MakeProperGeometryType();
            if (geomOut is Sphere geometry)
            {
	            geometry.Frame.SetTranslation(localOrigin + DataCentroid);
                geometry.Radius = radius;
                geometry.InwardPositiveNormals = !MeasuredOutside;

                if (InwardPositiveNormalOverride != null)
                    geometry.InwardPositiveNormals = InwardPositiveNormalOverride.Value;
            }
        }

        public override GeometryBase MakeProperGeometryType()
        {
            return new Sphere();
        }

        public override void EvaluateSystem(double[] rhsResult, bool finalEvaluation = false, CancellationTokenSource cancelToken = null)
        {
            Sphere geometry = null;

            if (finalEvaluation)
            {
                geometry = GetGeometryFromParams() as Sphere;
                if (geometry != null)
                    geometry.InwardPositiveNormals = !MeasuredOutside;
            }

            var reverseDirection = ProbeCompDirectionDiffersFromInwardPositiveOverride();

            var ndxRHS = 0;
            foreach (var datum in points)
            {
	            var ptNew = datum.pt - DataCentroid;
                // Example: a point 10.2 from the centre of a sphere with radius 10 gives a raw
                // residual of 0.2.
                var diff = ptNew.Distance(localOrigin) - radius;

                if (!IgnoreOffset)
                {
	                // Measured outside, the offset is subtracted, so distance 10.5, radius 10 and
	                // offset 0.5 give 0; measured inside, the offset is added.
	                if (MeasuredOutside)
		                diff -= datum.offset;
	                else
		                diff += datum.offset;
                }

                //the rest of this chunk and the CG code depend on a positive diff = inward being the convention.
                //this differs from MF convention, so we flip it here depending on the part.
                if (!MeasuredOutside)
                    diff = -diff;

                //if we are overriding the inward/outward direction, flip sign on error
                if (reverseDirection)
                    diff = -diff;

                rhsResult[ndxRHS++] = diff;
                datum.error = diff;

                if (finalEvaluation && geometry != null)
                {
                    datum.probeCompInput = new ProbeOffsetCompensationInput
                    { 
                        probeCenter = datum.pt,
                        projectionResults = geometry.ProjectPoint(datum.pt), 
                        probeOffset = IgnoreOffset ? 0 : datum.offsetRadial
                    };
                    datum.probeCompResult = ProbeOffsetHelper.CompensateForProbe(datum.probeCompInput);

                    if (reverseDirection)
                        datum.probeCompResult.ReverseSignedDistance();
                }

                cancelToken?.Token.ThrowIfCancellationRequested();
            }
        }

        public override void GetPerturbationValues(double[] dx)
        {
            dx[0] = PerturbLength;
            dx[1] = PerturbLength;
            dx[2] = PerturbLength;

            // The lock is applied to the radius here too, so it is enforced whenever perturbation
            // values are requested; without a lock, dx[3] gets a length step.
            if (LockRadius.HasValue)
                radius = LockRadius.Value;
            else
                dx[3] = PerturbLength;
        }

        public override void GetXFromObject(double[] x)
        {
            // Indices 0 to 2 hold the centre and index 3 the radius, matching SetObjectFromX and
            // GetPerturbationValues.
            x[0] = localOrigin.x;
            x[1] = localOrigin.y;
            x[2] = localOrigin.z;

            if (!LockRadius.HasValue)
                x[3] = radius;
        }

        public override void SetObjectFromX(double[] x)
        {
            localOrigin.x = x[0];
            localOrigin.y = x[1];
            localOrigin.z = x[2];

            if (!LockRadius.HasValue)
                radius = x[3];
        }

        public override void GetSystemSize(out int variablesX, out int equationsRHS)
        {
            // Arrays sized from this must match the indices used above: three with a locked
            // radius, four otherwise.
            variablesX = LockRadius.HasValue ? 3 : 4;
            equationsRHS = points.Count;
        }

        public override bool? IsDirectionInward(NVector point, NUnitVector direction)
        {
            // A direction counts as inward when it opposes the outward radial from the world
            // centre to the point, meaning a negative dot product. InwardPositiveNormals is not
            // consulted here.
            var radial = new NUnitVector(point - (localOrigin + DataCentroid));
            return (direction.Dot(radial) < 0);
        }

        public override void FlipMeasuredOutside(bool fromMOState, bool toMOState)
        {
	        // Nothing changes when the state stays the same, or when there is no consensus offset
	        // or it is zero.
	        if (fromMOState == toMOState)
		        return;

	        var concensus = GetOffsetConcensus();
	        if (!concensus.HasValue || concensus.Value == 0)
		        return;

	        // Example: offset 0.5 moving to measured outside gives a diff of -1, so radius 10
	        // becomes 9; moving inside it becomes 11.
	        var diff = concensus.Value * 2; //double the offset to prevent algo from matching to existing data (otherwise no change will be made)
            if (toMOState)
	            diff = -diff;   
	        radius += diff;
        }

        public override double? GetCoverageFactor()
        {
            return CheckCoverage.CheckSphere(GetPoints());
        }
    }
}
