/*
 * Fits a torus by handing each fit to the shared geometry fit provider, using the least-squares
 * method. Guess asks the provider for a torus with no starting shape. RunFit starts from the
 * current torusGeom and zeroes the radial offsets for the provider calls when IgnoreOffset is set,
 * restoring them afterwards. If the measured side changes, it refits once. It then validates the
 * result and fills per-point probe compensation and errors before computing statistics. torusGeom
 * holds all torus state and is copied into any geometry that is requested.
 */
using System;
using System.Threading;

using GARSALIA.Core;
using GARSALIA.Geometry;

namespace GARSALIA.Fitting.Geometry
{
	public class TorusFit : GeometryFit
    {
	    /// <summary>
	    /// The current fitted torus; Guess and RunFit replace it only with successful provider
	    /// results.
	    /// </summary>
	    private Torus torusGeom = new Torus();
        protected override bool ValidateGeometry()
        {
	        return torusGeom.ValidateGeometry();
        }

        public override bool GuessAndRunFit(CancellationTokenSource cancelTokenIn = null)
        {
            // Guess is skipped, so the fit starts from torusGeom as it stands.
            return RunFit(cancelTokenIn);
        }

        public override bool Guess(CancellationTokenSource cancelTokenIn = null)
        {
            // Fewer than seven points fail at once.
            if (points.Count < GetRequiredPointCount())
                return false;

            var gfp = GeomFitProviderInstance.geomFitProvider;
            var units = new UnitsProfile();

            var success = gfp.DoTorusFit
            (
                null,
				!MeasuredOutside,
				points, 
                TorusFitMethod.LeastSquares,
                units,
                out Torus geom
			);

            if (!success)
                return false;

            torusGeom.Set(geom);
            torusGeom.InwardPositiveNormals = !MeasuredOutside;

            // The return value is ignored, so a side switch here is not followed by a refit,
            // unlike in RunFit.
            AutoSetMeasuredOutsideIfNeeded();
            
            return ValidateGeometry();
        }

        public override bool RunFit(CancellationTokenSource cancelTokenIn = null)
        {
            FitSuccessful = false;

            if (points.Count < GetRequiredPointCount())
                return false;

            var gfp = GeomFitProviderInstance.geomFitProvider;
            // The provider receives a copy of torusGeom, and torusGeom is only set on success, so
            // a failed first fit leaves it unchanged.
            var gOrigin = new Torus(torusGeom) { InwardPositiveNormals = !MeasuredOutside };
            var units = new UnitsProfile();

            //The customer did not apply offset when it made the original measurements (likely the DMIS logic didn't account for
            //the end measure datum).
            //When this condition occurs, ignore the offset in the fit and replace it with tolerance band 0
            // The offsets are zeroed on the points only for the provider fits and put back after.
            var savedOffsets = IgnoreOffset ? ZeroRadialOffsets() : null;

            FitSuccessful = gfp.DoTorusFit(gOrigin, !MeasuredOutside, points, TorusFitMethod.LeastSquares, units, out Torus torus);

            //once we run the algorythm, should verify that the measured way is on the correct side of the torus
            if (!FitSuccessful)
            {
                // Offsets are restored on this exit as well, so points keep their original
                // offsets.
                RestoreRadialOffsets(savedOffsets);
                return FitSuccessful;
            }

            torusGeom.Set(torus);

            if (AutoSetMeasuredOutsideIfNeeded())
            {
                torusGeom.InwardPositiveNormals = !MeasuredOutside;
                // After a side switch, the fit is repeated from the first result with the new
                // inward flag; if that fails, torusGeom keeps the first result and FitSuccessful
                // is false.
                FitSuccessful = gfp.DoTorusFit(torusGeom, !MeasuredOutside, points, TorusFitMethod.LeastSquares, units, out torus);

                if (FitSuccessful)
                    torusGeom.Set(torus);
            }
            RestoreRadialOffsets(savedOffsets);

            if (FitSuccessful)
            {
                if (!ValidateGeometry())
                {
					FitSuccessful = false;
	                return false;
                }

                // The inward flag is reset from MeasuredOutside before the projections; the
                // override is applied only after the errors are computed.
                torusGeom.InwardPositiveNormals = !MeasuredOutside;
                var reverseDirection = ProbeCompDirectionDiffersFromInwardPositiveOverride();
                foreach (var datum in points)
                {
                    datum.probeCompInput = new ProbeOffsetCompensationInput
                    { 
                        probeCenter = datum.pt, 
                        projectionResults = torusGeom.ProjectPoint(datum.pt), 
                        probeOffset = IgnoreOffset ? 0 : datum.offset
                    };
                    datum.probeCompResult = ProbeOffsetHelper.CompensateForProbe(datum.probeCompInput);

                    if (reverseDirection)
                        datum.probeCompResult.ReverseSignedDistance();

                    // Each point's error is the signed distance from probe compensation, reversed
                    // when the compensation direction differs from the override.
                    datum.error = datum.probeCompResult.signedDistance;
                }

                if (InwardPositiveNormalOverride != null)
                    torusGeom.InwardPositiveNormals = InwardPositiveNormalOverride.Value;

                ComputeStatistics();
            }

            return FitSuccessful;
        }

        public override void SetParamsFromGeometry(GeometryBase geomIn)
        {
            ComputeDataCentroidIfNeeded();

            if (geomIn is Torus geometry)
                torusGeom = geometry.MakeCopy();
        }

        public override void GetGeometryFromParams(out GeometryBase geomOut)
        {
            geomOut = MakeProperGeometryType();
            if (geomOut is Torus geometry)
	            geometry.Set(torusGeom);
        }

        public override GeometryBase MakeProperGeometryType()
        {
            return new Torus();
        }

        public override int GetRequiredPointCount()
        {
            // Seven points minimum, checked by both Guess and RunFit.
            return 7;
        }

        public override bool? IsDirectionInward(NVector point, NUnitVector direction)
        {
            var res = torusGeom.ProjectPoint(point);
            if (res == null)
                return null;

            // A direction is inward when it opposes the projected surface normal; the result is
            // inverted when InwardPositiveNormals is set, and is null if the point cannot be
            // projected.
            bool isInward = res.normal.Dot(direction) < 0;

            return torusGeom.InwardPositiveNormals ? !isInward : isInward;
        }

        /// <summary>
        /// Unlike SphereFit, no stored parameter is shifted when the measured side changes.
        /// </summary>
        public override void FlipMeasuredOutside(bool fromMOState, bool toMOState)
        {
	        //no action
        }
    }
}
