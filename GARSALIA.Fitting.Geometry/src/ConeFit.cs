/*
 * Fits a cone to measured points entirely through the provider's least-squares cone fit, keeping
 * the result in one shared Cone. Guess runs an unhinted provider fit to seed that cone. RunFit
 * refits using the seeded cone as a hint, optionally refits after the measurement side is
 * auto-set, then fills per-point compensated errors and statistics.
 */
using System;
using System.Linq;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Optimization;
using GARSALIA.Logging;


using System.Collections.Concurrent;


namespace GARSALIA.Fitting.Geometry
{
    public class ConeFit : GeometryFit
    {
        /// <summary>
        /// Holds the cone read and written by guess, fit, geometry export and direction tests.
        /// </summary>
        public Cone coneGeom = new Cone();

        public ConeFit()
        {
        }

        protected override bool ValidateGeometry()
        {
            return coneGeom.ValidateGeometry();
        }

        /// <summary>
        /// At least 6 points are required. The guess is itself a provider fit with no hint, so it
        /// can fail where the later fit would.
        /// </summary>
        public override bool Guess(CancellationTokenSource cancelTokenIn = null)
        {
            if (points.Count < GetRequiredPointCount())
            {
                return false;
            }

            IGeomFitProvider provider = GeomFitProviderInstance.geomFitProvider;

            UnitsProfile convertUnits = new UnitsProfile();

            Cone outputGeom;
            if (!provider.DoConeFit(null, !MeasuredOutside, points, ConeFitMethod.LeastSquares, convertUnits, out outputGeom))
            {
                return false;
            }
            coneGeom.Set(outputGeom);
            // The normal convention follows the measurement side: measuring outside makes it
            // outward-positive.
            coneGeom.InwardPositiveNormals = !this.MeasuredOutside;

            AutoSetMeasuredOutsideIfNeeded();
            return ValidateGeometry();
        }

        public override bool RunFit(CancellationTokenSource cancelTokenIn = null)
        {
            // The flag is cleared first, so an early return for too few points reports failure.
            FitSuccessful = false;

            if (points.Count < GetRequiredPointCount())
            {
                return false;
            }

            IGeomFitProvider provider = GeomFitProviderInstance.geomFitProvider;

            // Default the InwardPositiveNormal per the input option(s)
            var hint = new Cone(coneGeom);
            // The hint is a copy, so setting its normal convention leaves coneGeom unchanged until
            // the fit succeeds.
            hint.InwardPositiveNormals = !MeasuredOutside;

            UnitsProfile convertUnits = new UnitsProfile();
            // The offsets are zeroed on the points only for the provider fits and put back after.
            var savedOffsets = IgnoreOffset ? ZeroRadialOffsets() : null;
            Cone outputGeom;
            // When IgnoreOffset is set, the points' radial offsets are zero for this call and the
            // refit. They are restored before the return below and again after the refit.
            FitSuccessful = provider.DoConeFit(hint,
                                               !MeasuredOutside,
                                               points,
                                               ConeFitMethod.LeastSquares,
                                               convertUnits,
                                               out outputGeom);
            if (FitSuccessful == false)
            {
                RestoreRadialOffsets(savedOffsets);
                return FitSuccessful;
            }
            coneGeom.Set(outputGeom);

            // A refit only happens when the side was auto-set. The current cone is used as its
            // hint, and a failed refit leaves the first result in place.
            if (AutoSetMeasuredOutsideIfNeeded())
            {
                coneGeom.InwardPositiveNormals = !this.MeasuredOutside;
                FitSuccessful = provider.DoConeFit(coneGeom,
                                                   !MeasuredOutside,
                                                   points,
                                                   ConeFitMethod.LeastSquares,
                                                   convertUnits,
                                                   out outputGeom);
                if (FitSuccessful == true)
                {
                    coneGeom.Set(outputGeom);
                }
            }
            RestoreRadialOffsets(savedOffsets);

            if (FitSuccessful == true)
            {
                if (!ValidateGeometry())
                {
                    FitSuccessful = false;
                    return false;
                }

                // The convention is set from the final measurement side before projections, since
                // compensation reads the cone's normals.
                coneGeom.InwardPositiveNormals = !MeasuredOutside;

                bool d_compNormal = ProbeCompDirectionDiffersFromInwardPositiveOverride();
                foreach (FitPoint pt in points)
                {
                    // Compensation uses the point's offset value, not offsetRadial, and zero when
                    // offsets are ignored.
                    pt.probeCompInput = new ProbeOffsetCompensationInput()
                    {
                        probeCenter = pt.pt,
                        projectionResults = coneGeom.ProjectPoint(pt.pt),
                        probeOffset = IgnoreOffset ? 0.0 : pt.offset,
                    };
                    pt.probeCompResult = ProbeOffsetHelper.CompensateForProbe(pt.probeCompInput);
                    if (d_compNormal == true)
                    {
                        pt.probeCompResult.ReverseSignedDistance();
                    }
                    pt.error = pt.probeCompResult.signedDistance;
                }

                // The override replaces the convention only after the errors are computed, so it
                // affects the reported cone, not the residuals.
                if (InwardPositiveNormalOverride != null)
                {
                    coneGeom.InwardPositiveNormals = InwardPositiveNormalOverride.Value;
                }
                ComputeStatistics();
            }
            return FitSuccessful;
        }

        public override void SetParamsFromGeometry(GeometryBase geomIn)
        {
            ComputeDataCentroidIfNeeded();

            Cone local = geomIn as Cone;
            if (local != null)
            {
                coneGeom.Set(local);
            }
        }

        public override void GetGeometryFromParams(out GeometryBase geomOut)
        {
            geomOut = MakeProperGeometryType();
            Cone local = geomOut as Cone;
            if (local != null)
            {
                local.Set(coneGeom);
                if (points.Count > 0)
                {
                    // The exported cone's length is adjusted to the current points whenever any
                    // exist.
                    local.AdjustLengthUsingPoints(points);
                }
            }
        }

        public override GeometryBase MakeProperGeometryType()
        {
            return new Cone();
        }

        public override int GetRequiredPointCount()
        {
            return 6;
        }

        /// <summary>
        /// Returns null when the point cannot be projected onto the cone. Otherwise the answer
        /// depends on the normal convention: with inward-positive normals a non-negative dot counts
        /// as inward, and otherwise a negative dot does.
        /// </summary>
        public override bool? IsDirectionInward(NVector point, NUnitVector direction)
        {
            PointAndNormal results = coneGeom.ProjectPoint(point);
            if (results == null)
            {
                return null;
            }
            bool dirOutward = results.normal.Dot(direction) < 0;
            // If positive is inward...
            if (coneGeom.InwardPositiveNormals)
            {
                return !dirOutward;
            }
            // If positive is outward
            return dirOutward;
        }

        /// <summary>
        /// Switching sides leaves the cone parameters unchanged. Unlike circles, no radius
        /// correction is made here.
        /// </summary>
        public override void FlipMeasuredOutside(bool fromMOState, bool toMOState)
        {
            // Intentionally left blank.
        }
    }
}
