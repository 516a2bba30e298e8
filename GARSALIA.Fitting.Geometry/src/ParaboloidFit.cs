/*
 * Fits a paraboloid to measured points using six parameters: the focal point, two spherical angles
 * for the axis direction, and the focal length. Guess derives a starting shape from a sphere fit
 * on copies of the points. The inherited solver then alternates SetObjectFromX with
 * EvaluateSystem, which scores each point by a probe-compensated signed distance to the
 * paraboloid. The focal point is stored relative to DataCentroid and converted back in every
 * method that builds a Paraboloid. MeasuredOutside and InwardPositiveNormalOverride decide the
 * normal orientation used when scoring points and building the final geometry.
 */
using System;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Geometry;
using System.Threading;

namespace GARSALIA.Fitting.Geometry
{
    public class ParaboloidFit : GeometryFit
    {
        private double focalLength;
        private NVector localFocalPoint = new NVector();  // location of dish focal point
        private NUnitVector direction = new NUnitVector();

        public ParaboloidFit()
        {
            EnableDebugTraces = true;
        }

        /// <summary>
        /// A shape is valid only with a positive focal length; Guess returns this check as its
        /// result.
        /// </summary>
        protected override bool ValidateGeometry()
        {
            if (focalLength <= 0)
            {
                return false;
            }

            return true;
        }

        public override void SetParamsFromGeometry(GeometryBase geomIn)
        {
            ComputeDataCentroidIfNeeded();

            if (geomIn is Paraboloid)
            {
                Paraboloid parab = geomIn as Paraboloid;
                this.direction = parab.Frame.GetZAxis();
                // Like the solver parameters, the focal point is held relative to DataCentroid,
                // which is computed just before.
                this.localFocalPoint = parab.Frame.GetTranslation() - this.DataCentroid;
                this.focalLength = parab.FocalLength;
            }
        }

        public override void GetGeometryFromParams(out GeometryBase geomOut)
        {
            geomOut = this.MakeProperGeometryType();

            if (geomOut is Paraboloid)
            {
                Paraboloid parab = geomOut as Paraboloid;

                parab.Frame.SetOriginAndZAxis(this.localFocalPoint + this.DataCentroid, this.direction);
                parab.FocalLength = this.focalLength;

                //this is much easier if transformed into the local coordinate system of the parab defined by the frame
                NTransform worldToObj = !parab.Frame;

                // Takes the largest point height along the axis in the paraboloid's local frame;
                // the appended 0 keeps this from going below zero. Example: heights up to 5 with
                // focal length 2 give a Length of 7, and points all below the focal plane give a
                // Length equal to the focal length.
                double maxLocalZvalue = this.points.Select(fitPoint => (worldToObj * fitPoint.pt).z).Concat(new double[] { 0 }).Max();
                parab.Length = maxLocalZvalue + this.focalLength;

                //note that the paraboloid's MeasuredOutside and InwardPositiveNormals have to be opposite from GeometryFit
                parab.InwardPositiveNormals = !MeasuredOutside;
                
                // When set, the override takes precedence over the value derived from
                // MeasuredOutside.
                if (InwardPositiveNormalOverride != null)
                {
                    parab.InwardPositiveNormals = (bool)InwardPositiveNormalOverride;
                }
            }
        }

        public override GeometryBase MakeProperGeometryType()
        {
            return new Paraboloid();
        }

        public override bool Guess(CancellationTokenSource cancelTokenIn = null)
        {
            this.ComputeDataCentroidIfNeeded();

            // The sphere fit works on copies of the points rather than this fit's own FitPoint
            // objects, and it needs at least its own minimum number of points.
            SphereFit sphereFit = new SphereFit();

            if (points.Count < sphereFit.GetRequiredPointCount())
            {
                return false;
            }

            foreach (FitPoint fp in this.points)
            {
                FitPoint copy = fp.MakeCopy();
                sphereFit.points.Add(copy);
            }

            if (!sphereFit.Guess() || !sphereFit.RunFit())
            {
                return false;
            }

            Sphere sp = (Sphere)sphereFit.GetGeometryFromParams();

            // This is the average of the copied points, which are the same points the data
            // centroid is computed from.
            NVector spCenter = sphereFit.points.Avg();

            //direction points from the data centroid towards the sphere center
            direction = (sp.GetOrigin() - spCenter).ToUnitVector();

            // The starting focal length is one twelfth of the sphere radius; for example, radius
            // 12 gives 1. The focal point then lies that far from the point average, toward the
            // sphere centre.
            focalLength = sp.Radius / 3 / 4;
            localFocalPoint = spCenter + direction * focalLength;
            localFocalPoint -= this.DataCentroid;

            return ValidateGeometry();
        }

        public override int GetRequiredPointCount()
        {
            return 6;
        }

        /// <summary>
        /// Builds a paraboloid from the current parameters and tests the given direction against
        /// the normal at the point's projection; it returns null when the projection fails.
        /// </summary>
        public override bool? IsDirectionInward(NVector point, NUnitVector direction)
        {
            Paraboloid p = new Paraboloid();
            p.Set(localFocalPoint + this.DataCentroid, this.direction, this.focalLength);
            p.InwardPositiveNormals = !MeasuredOutside;
            PointAndNormal proj = p.ProjectPoint(point);

            if (proj == null)
            {
                return null;
            }

            // toCenter is true when the direction opposes the projected normal, and the result is
            // inverted when normals point inward.
            bool toCenter = proj.normal.Dot(direction) < 0;

            //Occasionally people will measure outside of a paraboloid.
            if (p.InwardPositiveNormals)
            {
                //toCenter == true -> !toCenter -> false
                //toCenter == false -> !toCenter -> true
                return !toCenter;
            }
            else
            {
                return toCenter;
            }
        }

        /// <summary>
        /// Overridden to do nothing, so a change of MeasuredOutside state does not alter this fit's
        /// parameters here.
        /// </summary>
        public override void FlipMeasuredOutside(bool fromMOState, bool toMOState)
        {
            //no-op
            return;
        }

        public override void EvaluateSystem(double[] rhsResult, bool finalEvaluation = false, CancellationTokenSource cancelToken = null)
        {
            // find rhs distance function to project point onto paraboloid
            Paraboloid tempParab = new Paraboloid();
            tempParab.Set(localFocalPoint + this.DataCentroid, direction, focalLength);
            tempParab.InwardPositiveNormals = !this.MeasuredOutside;

            // When set, every signed distance is negated after compensation.
            bool reversed = this.ProbeCompDirectionDiffersFromInwardPositiveOverride();

            int ctr = 0;

            foreach (FitPoint pt in this.points)
            {
                pt.probeCompInput = new ProbeOffsetCompensationInput
                {
                    probeCenter = pt.pt,
                    projectionResults = tempParab.ProjectPoint(pt.pt),
                    probeOffset = this.IgnoreOffset ? 0 : pt.offset
                };

                pt.probeCompResult = ProbeOffsetHelper.CompensateForProbe(pt.probeCompInput);

                if (reversed)
                {
                    pt.probeCompResult.ReverseSignedDistance();
                }

                // The residual is the signed distance after probe compensation, so points on
                // opposite sides of the surface pull in opposite directions.
                pt.error = pt.probeCompResult.signedDistance;
                rhsResult[ctr++] = pt.error;

                if (cancelToken != null)
                {
                    cancelToken.Token.ThrowIfCancellationRequested();
                }
            }
        }

        public override void GetPerturbationValues(double[] dx)
        {
            dx[0] = this.PerturbLength;
            dx[1] = this.PerturbLength;
            dx[2] = this.PerturbLength;
            dx[3] = this.PerturbAngle;
            dx[4] = this.PerturbAngle;
            // Step sizes follow the layout of x: lengths for the focal point, angles for the
            // direction, and a length for the focal length.
            dx[5] = this.PerturbLength;
        }

        public override void GetSystemSize(out int variablesX, out int equationsRHS)
        {
            variablesX = 6;
            equationsRHS = this.points.Count;
        }

        public override void GetXFromObject(double[] x)
        {
            NVectorSpheric spheric = new NVectorSpheric(this.direction);
            x[0] = this.localFocalPoint.x;
            x[1] = this.localFocalPoint.y;
            x[2] = this.localFocalPoint.z;
            x[3] = spheric.theta;
            x[4] = spheric.phi;
            x[5] = this.focalLength;
        }

        public override void SetObjectFromX(double[] x)
        {
            this.localFocalPoint.x = x[0];
            this.localFocalPoint.y = x[1];
            this.localFocalPoint.z = x[2];

            // Rebuilding the direction from angles with radius 1.0 keeps it a unit vector.
            NVectorSpheric spheric = new NVectorSpheric(1.0, x[3], x[4]);
            this.direction.Set(spheric.GetCartesian());

            this.focalLength = x[5];
        }
    }
}
