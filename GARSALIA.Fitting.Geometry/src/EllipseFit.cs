/*
 * Fits a planar ellipse through the shared geometry fit provider. Guess runs an unseeded
 * least-squares fit. RunFit seeds from the stored ellipse and zeroes radial offsets during
 * provider calls when IgnoreOffset is set. It refits if the measured-outside state changes,
 * orients the normal toward the desired direction and applies the planar offset consensus. It then
 * derives each point's signed error through probe compensation on the point projected into the
 * ellipse plane. SetParamsFromGeometry seeds the stored ellipse and GetGeometryFromParams copies
 * it out.
 */
using System;
using System.Linq;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using GARSALIA.Optimization;

namespace GARSALIA.Fitting.Geometry
{
    public class EllipseFit : PlanarGeometryFit
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("EllipseFit");

        Ellipse ellipseGeom = new Ellipse();

        protected override bool ValidateGeometry()
        {
            return ellipseGeom.ValidateGeometry();
        }

        public override bool Guess(CancellationTokenSource cancelTokenIn = null)
        {
            // Below three points both Guess and RunFit return false without calling the provider.
            if (points.Count < GetRequiredPointCount())
                return false;
            IGeomFitProvider provider = GARSALIA.Fitting.Geometry.GeomFitProviderInstance.geomFitProvider;


            UnitsProfile unitsProfile = new UnitsProfile();
            Ellipse e;

            if (!provider.DoEllipseFit(null, !MeasuredOutside, points, EllipseFitMethod.LeastSquares,
                unitsProfile, out e))
                return false;
            ellipseGeom.Set(e);

            this.ellipseGeom.InwardPositiveNormals = !MeasuredOutside;
            AutoSetMeasuredOutsideIfNeeded();
            return this.ValidateGeometry();
        }

        public override bool RunFit(CancellationTokenSource cancelTokenIn = null)
        {
            // Cleared first so every early return leaves the fit marked failed.
            FitSuccessful = false;
            if (points.Count < GetRequiredPointCount())
                return false;
            IGeomFitProvider provider = GARSALIA.Fitting.Geometry.GeomFitProviderInstance.geomFitProvider;
            Ellipse buildOn = new Ellipse(this.ellipseGeom) { InwardPositiveNormals = !MeasuredOutside };

            UnitsProfile unitsProfile = new UnitsProfile();
            Ellipse e;
            NUnitVector norm;
            // The offsets are zeroed on the points only for the provider fits and put back after.
            var savedOffsets = IgnoreOffset ? ZeroRadialOffsets() : null;

            // Every exit after offsets are zeroed must call RestoreRadialOffsets, as both the
            // failure return and the path below do.
            FitSuccessful = provider.DoEllipseFit(buildOn, !MeasuredOutside, points, EllipseFitMethod.LeastSquares,
                unitsProfile, out e);
            if (!FitSuccessful)
            {
                RestoreRadialOffsets(savedOffsets);
                return FitSuccessful;
            }
            this.ellipseGeom.Set(e);



            //Check for flipping-----------
            if (AutoSetMeasuredOutsideIfNeeded())
            {
                // When the outside/inside state was changed, the normals flag is updated and the
                // fit rerun seeded with the first result. If that rerun fails, the first ellipse
                // is kept but FitSuccessful is false, so no errors are computed below.
                ellipseGeom.InwardPositiveNormals = !MeasuredOutside;
                FitSuccessful = provider.DoEllipseFit(ellipseGeom, !MeasuredOutside, points, EllipseFitMethod.LeastSquares,
                unitsProfile, out e);
                if (FitSuccessful)
                { ellipseGeom.Set(e); }
            }
            RestoreRadialOffsets(savedOffsets);
            //-----------------------------------

            normal = ellipseGeom.GetDirection();
            // A normal pointing against the desired direction (negative dot product) is flipped,
            // along with the cached normal, so the two stay consistent.
            norm = GetDesiredPlaneDirection(normal);
            if (norm != null)
            {
                double dot = normal.Dot(norm);

                if (dot < 0)
                { //just flip the z, no sense rotating about the z-axis as we can't compute a x-axis deterministically anyways
                    ellipseGeom.Frame.FlipZAxisWhilePreservingXAxis();
                    normal.Reverse();
                }
            }


            if (this.IgnorePlanarOffset == false)
            {
                // A null or zero consensus leaves the frame untouched; otherwise the ellipse is
                // shifted back along its z axis by that amount.
                double? planeOffset = GetOffsetConcensus();
                if (planeOffset != null && planeOffset.Value != 0)
                {
                    ellipseGeom.Frame.ShiftTranslationAlongZAxis(-planeOffset.Value);
                    logger.Debug($"Applied Planar Offset to Ellipse after the fit: {planeOffset}");
                }
            }

            if (FitSuccessful)
            {
                if (!ValidateGeometry())
                {
                    FitSuccessful = false;
                    return false;
                }

                ellipseGeom.InwardPositiveNormals = !MeasuredOutside;
                // Decides whether the compensated distances must have their sign reversed to
                // honour an inward-positive override.
                bool switchErrorSign = ProbeCompDirectionDiffersFromInwardPositiveOverride();

                Plane flattenPlane = null;
                if (true)
                    flattenPlane = ellipseGeom.GetPlane();
                //Get Errors and Stats
                foreach (FitPoint p in points)
                {
                    NVector atConstZ;

                    if (flattenPlane != null)
                        atConstZ = flattenPlane.ProjectPointToPlane(p.pt);
                    else
                        atConstZ = p.pt;

                    // Each point is first projected into the ellipse plane, so out-of-plane
                    // distance never enters its error. The probe offset is zero when offsets are
                    // ignored.
                    p.probeCompInput = new ProbeOffsetCompensationInput
                    {
                        probeCenter = atConstZ,
                        projectionResults = ellipseGeom.ProjectPoint(atConstZ),
                        probeOffset = IgnoreOffset ? 0 : p.offsetRadial
                    };

                    p.probeCompResult = ProbeOffsetHelper.CompensateForProbe(p.probeCompInput);
                    if (switchErrorSign)
                        p.probeCompResult.ReverseSignedDistance();
                    p.error = p.probeCompResult.signedDistance;
                }

                // The override is applied only after the errors were computed under the
                // !MeasuredOutside convention.
                if (InwardPositiveNormalOverride != null)
                    ellipseGeom.InwardPositiveNormals = InwardPositiveNormalOverride.Value;

                ComputeStatistics();
            }
            return FitSuccessful;
        }


        /// <summary>
        /// The data centroid is computed even when the input is not an Ellipse; such input leaves
        /// the stored ellipse unchanged.
        /// </summary>
        public override void SetParamsFromGeometry(GeometryBase geomIn)
        {
            //Findstart point for ellipse must compute the data centroid
            ComputeDataCentroidIfNeeded();
            if (geomIn is Ellipse e)
            {
                ellipseGeom = e.MakeCopy();
            }
        }

        public override void GetGeometryFromParams(out GeometryBase geomOut)
        {
            geomOut = MakeProperGeometryType();
            if (geomOut is Ellipse e)
            {
                e.Set(this.ellipseGeom);
                // The flip affects only the returned copy; the stored ellipse keeps its
                // orientation.
                if (ReverseFinalPlaneNormal)
                {
                    e.Frame.FlipZAxisWhilePreservingXAxis();
                }
            }
        }

        public override GeometryBase MakeProperGeometryType()
        {
            return new Ellipse();
        }

        public override int GetRequiredPointCount()
        {
            return 3;
        }

        /// <summary>
        /// Null when the point cannot be projected. Example: a surface normal with dot −0.8 against
        /// the direction counts as measured inside, and the answer is inverted when
        /// InwardPositiveNormals is set.
        /// </summary>
        public override bool? IsDirectionInward(NVector point, NUnitVector direction)
        {
            PointAndNormal projection = this.ellipseGeom.ProjectPoint(point);
            if (projection == null)
                return null;
            bool measuredInside = projection.normal.Dot(direction) < 0;
            if (ellipseGeom.InwardPositiveNormals)
                return !measuredInside;
            return measuredInside;
        }

        public override void FlipMeasuredOutside(bool fromMOState, bool toMOState)
        {
        }
    }
}
