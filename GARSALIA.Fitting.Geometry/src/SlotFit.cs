using System;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.Fitting.Geometry
{
	/// <summary>
	/// Slot fit handed off to the external geometry fit provider. This class handles guessing,
	/// retrying with the opposite side, planar offset and probe compensation.
	/// </summary>
	public class SlotFit : PlanarGeometryFit
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("SlotFit");
		public Slot slotGeom = new Slot();
        
        protected override bool ValidateGeometry()
        {
	        return slotGeom.ValidateGeometry();
        }

        /// <summary>
        /// The provider builds its own start, so no separate guess is run before the fit.
        /// </summary>
        public override bool GuessAndRunFit(CancellationTokenSource cancelTokenIn = null)
        {
            return RunFit(cancelTokenIn);
        }

        public override bool Guess(CancellationTokenSource cancelTokenIn = null)
        {
            ComputeDataCentroidIfNeeded();

            if (points.Count < GetRequiredPointCount())
                return false;

            var gfp = GeomFitProviderInstance.geomFitProvider;
            var units = new UnitsProfile();

            // A null seed asks the provider to build the slot from the points alone.
            var success =
                gfp.DoSlotFit
                (
	                null,
                    slotGeom.SlotType,
                    !MeasuredOutside,
                    points,
                    SlotFitMethod.LeastSquares,
                    SlotFitType.Slot2D,
                    units,
                    out Slot geom
                );
            
            if (success && geom != null)
            {
	            // A provider success with geometry that fails validation is still treated as a
	            // failure.
	            if (!geom.ValidateGeometry())
		            success = false;
            }

			if (!success || geom == null)
                return false;

            slotGeom.Set(geom);
            slotGeom.InwardPositiveNormals = !MeasuredOutside;

            AutoSetMeasuredOutsideIfNeeded();

            return ValidateGeometry();
        }

        public override bool RunFit(CancellationTokenSource cancelTokenIn = null)
        {
            ComputeDataCentroidIfNeeded();
            FitSuccessful = false;

            if (points.Count < GetRequiredPointCount())
                return false;

            var gfp = GeomFitProviderInstance.geomFitProvider;
            // Fit on a copy, so slotGeom keeps the previous result until a validated slot comes
            // back.
            var geom = new Slot(slotGeom) { InwardPositiveNormals = !MeasuredOutside };
            var units = new UnitsProfile();

            //The customer did not apply offset when it made the original measurements (likely the DMIS logic didn't account for
            //the end measure datum).
            //When this condition occurs, ignore the offset in the fit and replace it with tolerance band 0
            // The offsets are zeroed on the points only for the provider fits and put back after.
            var savedOffsets = IgnoreOffset ? ZeroRadialOffsets() : null;

            FitSuccessful = gfp.DoSlotFit(geom, geom.SlotType, !MeasuredOutside, points, SlotFitMethod.LeastSquares, SlotFitType.Slot2D, units, out var slot);
            if (FitSuccessful)
            {
                if (slot == null || !slot.ValidateGeometry())
                    FitSuccessful = false;
            }

            var auto = false;

            // When allowed, a failed fit is retried once with the measured side flipped. If that
            // retry also fails, the flipped MeasuredOutside stays as it is.
            if (!FitSuccessful)
            {
                if (SetMeasuredOutsideAutomatically)
                {
                    MeasuredOutside = !MeasuredOutside;
                    geom.InwardPositiveNormals = !MeasuredOutside;

                    FitSuccessful = gfp.DoSlotFit(geom, geom.SlotType, !MeasuredOutside, points, SlotFitMethod.LeastSquares, SlotFitType.Slot2D, units, out slot);
                    if (FitSuccessful && slot != null)
                    {
                        if (!slot.ValidateGeometry())
                            FitSuccessful = false;
                    }

                    if (!FitSuccessful || slot == null)
                    {
                        RestoreRadialOffsets(savedOffsets);
                        return false;
                    }

                    auto = true;
                    logger.Info($"Automatically switched in/out offset to avoid slot fit failure. MeasOutside = {MeasuredOutside}");
                }
                else
                {
                    RestoreRadialOffsets(savedOffsets);
                    return FitSuccessful;
                }
            }

            slotGeom.Set(slot);

            //if manual override or automatically flipped, rerun
            if (!auto && AutoSetMeasuredOutsideIfNeeded())
            {
                slotGeom.InwardPositiveNormals = !MeasuredOutside;
                // The first slot was fitted for the other side, so a failed re-fit fails the fit.
                var rerunSuccessful = gfp.DoSlotFit(slotGeom, slotGeom.SlotType, !MeasuredOutside, points, SlotFitMethod.LeastSquares, SlotFitType.Slot2D, units, out slot);
                FitSuccessful = rerunSuccessful && slot != null && slot.ValidateGeometry();
                if (FitSuccessful)
                    slotGeom.Set(slot);
            }
            RestoreRadialOffsets(savedOffsets);

            // Match the slot normal to the requested direction, flipping the frame and the cached
            // normal together.
            normal = slotGeom.GetDirection();
            var desiredDir = GetDesiredPlaneDirection(normal);
            if (desiredDir != null && desiredDir.Dot(normal) < 0)
            {
                slotGeom.Frame.FlipZAxisWhilePreservingXAxis();
                normal.Reverse();
            }

            if (!IgnorePlanarOffset)
            {//if offset compensation has been turned on within the algorithm, remove it.
                //no plane available here just the slot as a whole. through the tool axis is this slot's local z-axis so offset
                //will be an offset in distance from the slot origin to shift the planar origin _along the tooling axis_
                //if we are ignoring the offset, we don't really need to apply compensation, either. The probeCenter
                //calculation is also performed inside GetOffsetConsensus, so don't do the potentially expensive
                //calculation when ignoring the offset
                var concensus = GetOffsetConcensus();
                if (concensus.HasValue)
                {
                    if (concensus != 0.0)
                    {
	                    //Why "-" ? Degrees of freedom!
						//Think of this math as working towards the origin, which is at the UHS site.
						//The UHS site must be negated to offset the final slot origin towards the SHS site.
						//Think of the degrees of freedom as the same though : result is the same for both cases.
                        slotGeom.Frame.ShiftTranslationAlongZAxis(-concensus.Value);
	                    logger.Debug($"Applied Planar Offset to Slot after the fit: {concensus}");
                    }
                }
            }

            if (FitSuccessful)
            {
	            if (!ValidateGeometry())
	            {
		            FitSuccessful = false;
		            return false;
	            }

                slotGeom.InwardPositiveNormals = !MeasuredOutside;
                var reverseDirection = ProbeCompDirectionDiffersFromInwardPositiveOverride();
                var pointOnPlane = slotGeom.GetPlane();

                foreach (var datum in points)
                {
					// Points are projected into the slot plane first, so errors are measured
					// in-plane and height does not count.
					var probeCenter = pointOnPlane == null ? datum.pt : pointOnPlane.ProjectPointToPlane(datum.pt);
                    datum.probeCompInput = new ProbeOffsetCompensationInput
                    {
                        probeCenter = probeCenter,
                        projectionResults = slotGeom.ProjectPoint(probeCenter),
                        probeOffset = IgnoreOffset ? 0 : datum.offsetRadial
                    };
                    datum.probeCompResult = ProbeOffsetHelper.CompensateForProbe(datum.probeCompInput);

                    if (reverseDirection)
                        datum.probeCompResult.ReverseSignedDistance();

                    // Slot errors come from the compensated signed distance, not from solver
                    // residuals.
                    datum.error = datum.probeCompResult.signedDistance;
                }

                // The override only affects the reported geometry. It is applied after the errors
                // are computed with the fit's own convention.
                if (InwardPositiveNormalOverride != null)
                    slotGeom.InwardPositiveNormals = InwardPositiveNormalOverride.Value;

                ComputeStatistics();
            }

            return FitSuccessful;
        }

        public override void SetParamsFromGeometry(GeometryBase geomIn)
        {
            ComputeDataCentroidIfNeeded();

            if (geomIn is Slot geometry)
                slotGeom.Set(geometry);
        }

        public override void GetGeometryFromParams(out GeometryBase geomOut)
        {
            geomOut = MakeProperGeometryType();
            if (geomOut is Slot geometry)
            {
                geometry.Set(slotGeom);

                if (ReverseFinalPlaneNormal)
                    geometry.Frame.FlipZAxisWhilePreservingXAxis();
            }
        }

        public override GeometryBase MakeProperGeometryType()
        {
            return new Slot();
        }

        public override int GetRequiredPointCount()
        {
            return 5;
        }

        /// <summary>
        /// Returns null when the point cannot be projected onto the slot.
        /// </summary>
        public override bool? IsDirectionInward(NVector point, NUnitVector direction)
        {
            var res = slotGeom.ProjectPoint(point);
            if (res == null)
                return null;

            //now res can lie on an end cap, so project probe normal onto the tangent direction of the circular ref
            var isInward = res.normal.Dot(direction) < 0;
            // The sign of the normal depends on the geometry's inward-positive setting, so the
            // answer is inverted when normals point inward.
            return slotGeom.InwardPositiveNormals ? !isInward : isInward;
        }

        public override void FlipMeasuredOutside(bool fromMOState, bool toMOState)
        {
	        //no action
        }
    }
}
