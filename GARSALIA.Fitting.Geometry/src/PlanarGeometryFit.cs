/*
 * Base class for fits of planar features that adds a chosen orientation for the resulting plane
 * normal. One of three setters chooses how the desired direction is found: from probing or
 * approach data, from a point on the positive side, or from an explicit vector. The last setter
 * called decides the mode, and the constructor starts in probing mode pointing toward the probe.
 * After the base fit succeeds, RunFit compares the fitted normal with the desired direction and
 * reverses the normal if they point apart.
 */
using System;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using System.Threading;

namespace GARSALIA.Fitting.Geometry
{
    public abstract class PlanarGeometryFit : GeometryFit
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(PlanarGeometryFit));

        private enum PlaneDirectionModes
        { 
            ProbingDirection,
            PointOnPositiveSide,
            DesiredDirection
        }

        private PlaneDirectionModes planeDirectionMode;
        private bool towardProbe;

        private NUnitVector desiredPlaneDirection;
        private NVector desiredPlaneDirectionPtOnPos;

        public void SetDesiredPlaneDirectionFromProbingOrApproachDirection(bool towardProbe = true)
        {
            this.planeDirectionMode = PlaneDirectionModes.ProbingDirection;
            this.towardProbe = towardProbe;
        }


        public void SetDesiredPlaneDirectionByPointOnPosSide(NVector ptOnPos)
        {
            this.planeDirectionMode = PlaneDirectionModes.PointOnPositiveSide;
            this.desiredPlaneDirectionPtOnPos = ptOnPos;
        }

        public void SetDesiredPlaneDirection(NUnitVector dir)
        {
            this.planeDirectionMode = PlaneDirectionModes.DesiredDirection;
            this.desiredPlaneDirection = dir;
        }

        public bool MeasuredOnPositiveNormalSide { get; set; }
        public bool IgnorePlanarOffset { get; set; }
        public bool ReverseFinalPlaneNormal { get; set; }

        public NUnitVector normal = new NUnitVector();

        public PlanarGeometryFit()
        {
            this.SetDesiredPlaneDirectionFromProbingOrApproachDirection(true);
            this.MeasuredOnPositiveNormalSide = true;
            this.IgnorePlanarOffset = false;
            this.ReverseFinalPlaneNormal = false;
        }

        /// <summary>
        /// Returns null when there are no points or no direction can be found; in that case RunFit
        /// keeps the fitted normal as it is.
        /// </summary>
        protected NUnitVector GetDesiredPlaneDirection(NUnitVector norm)
        {
            if (this.points.Count < 1)
            {
                return null;
            }

            if (this.planeDirectionMode == PlaneDirectionModes.ProbingDirection)
            {
                // Priority order: the average probing direction; then whichever of the approach
                // and instrument directions is more closely aligned with norm; then the approach
                // direction alone; then the instrument direction alone.
                NUnitVector probDir = this.GetAverageProbingDirection();
                NUnitVector instrDir = this.GetAverageInstrumentDirection();
                NUnitVector approachDir = this.GetFirstApproachDirection();

                NUnitVector desiredProbingDirection = new NUnitVector();

                if (probDir != null)
                {
                    desiredProbingDirection.Set(probDir);
                }
                else if (norm != null && approachDir != null && instrDir != null)
                {
                    // Only the size of each dot product counts. Example: approach·norm of -0.9 and
                    // instrument·norm of 0.3 select the approach direction.
                    if (Math.Abs(approachDir.Dot(norm)) >= Math.Abs(instrDir.Dot(norm)))
                    {
                        //If the approached was mostly aligned with the normal of the probed surface
                        //that's a much better guess
                        desiredProbingDirection.Set(approachDir);
                    }
                    else
                    {
                        //Otherwise, use the instrument orientation information
                        desiredProbingDirection.Set(instrDir);
                    }
                }
                else if (approachDir != null)
                {
                    desiredProbingDirection.Set(approachDir);
                }
                else if (instrDir != null)
                {
                    desiredProbingDirection.Set(instrDir);
                }
                else
                {
                    return null;
                }

                // Probe-based directions are reversed when the plane should face toward the probe.
                if (this.towardProbe)
                {
                    desiredProbingDirection.Reverse();
                }

                return desiredProbingDirection;
            }
            else if (this.planeDirectionMode == PlaneDirectionModes.PointOnPositiveSide)
            {
                if (this.desiredPlaneDirectionPtOnPos == null)
                {
                    return null;
                }

                NVector centroid = points.Avg();
                // The desired direction runs from the point average toward the given point.
                return (desiredPlaneDirectionPtOnPos - centroid).ToUnitVector();
            }
            else if (this.planeDirectionMode == PlaneDirectionModes.DesiredDirection)
            {
                NUnitVector desPlnDir = this.desiredPlaneDirection;
                if (desPlnDir == null)
                {
                    return null;
                }

                return desPlnDir.MakeCopy();
            }
            else
            {
                return null;
            }
        }

        public override bool RunFit(CancellationTokenSource cancelTokenIn = null)
        {
            if (!base.RunFit(cancelTokenIn))
            {
                return false;
            }

            NUnitVector desiredPlaneDirection = this.GetDesiredPlaneDirection(normal);

            // A negative dot product means the fitted normal points away from the desired side, so
            // it is reversed.
            if (desiredPlaneDirection != null && desiredPlaneDirection.Dot(normal) < 0)
            {
                normal.Reverse();

                if (!IgnorePlanarOffset)
                {
                    // Unless IgnorePlanarOffset is set, the base fit runs again after the
                    // reversal, and if that run fails, the whole call fails.
                    if (!base.RunFit(cancelTokenIn))
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
