/*
 * Tries several geometry fits on one point cloud and returns the accepted ones ranked by maximum
 * error. RunFits first tests whether the points lie on a plane within planarTestTolerance; if they
 * do, only planar fits and line fits are attempted. Each candidate fit gets its own FitPoint list
 * and runs Guess and then RunFit in parallel. Fits that succeed are kept if they are within
 * maxTolerance and pass the type-specific size checks in CheckExclusions. MultiFitResult sorts by
 * ascending maximum error, so the first result has the smallest error.
 */
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GARSALIA.Fitting.Geometry
{
    public class MultiFit
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(MultiFit));

        private List<NVector> points;

        //This is the max tolerance we'll accept after we find the max error and do some corrections
        public double maxTolerance = 0.01;
        //anything below this doesn't count as a feature (for the purposes of error reporting)
        public double minSize = 0.05;
        //anything above this doesn't count as a feature
        public double maxSize = 1000;

        /// <summary>
        /// Default candidate list; the two-argument constructor replaces it with the caller's list.
        /// </summary>
        private List<GeometryBase> typesToFit = new List<GeometryBase>
        {
            new Circle(),
            new Plane(),
            new Line(),
            new Cylinder(),
            new Slot(),
            new Sphere(),
            new Cone()
        };

        /// <summary>
        /// Largest plane-fit error at which the data is treated as planar by FitPlane.
        /// </summary>
        public double planarTestTolerance = 0.01;

        public MultiFit(List<NVector> pts)
        {
            this.points = pts;
        }

        public MultiFit(List<NVector> pts, List<GeometryBase> types)
        {
            this.points = pts;
            this.typesToFit = types;
        }

        public List<MultiFitResult> RunFits(CancellationTokenSource cancelToken = null)
        {
            //First, just check if the geometry is fully planar.
            MultiFitResult planeRes = this.FitPlane();

            bool clampBeginning = true;

            // When a Slot is requested, a second Slot is appended, so two SlotFits run.
            if (this.typesToFit.Any(p => p is Slot))
            {
                //slots actually need two fits: one for the initial slot and one for the sliding slot
                this.typesToFit.Add(new Slot());
            }

            var fitList = new List<GeometryFit>();

            foreach (var geom in this.typesToFit)
            {
                GeometryFit fit = GeometryFit.MakeProperFitType(geom);

                if (fit != null && this.points.Count >= fit.GetRequiredPointCount())
                {
                    //planar data only gets planar fits other than the plane itself
                    if (planeRes != null && (fit is PlaneFit || !((fit is PlanarGeometryFit) || (fit is LineFit))))
                    {
                        continue;
                    }

                    if (fit is SlotFit slotFit)
                    {
                        // Only the first SlotFit created gets the Spiral slot type; any later one
                        // keeps its default type.
                        if (clampBeginning)
                        {
                            slotFit.slotGeom.SlotType = Slot.TypeOfSlot.Spiral;
                            clampBeginning = false;
                        }
                    }

                    // Each fit gets a fresh FitPoint list, because fits write per-point results
                    // such as error into their FitPoints and the fits run at the same time.
                    fit.points = this.GetFitPoints();

                    fitList.Add(fit);
                }
            }

            var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads() };

            // Guess and RunFit run concurrently across fits, with the thread limit taken from the
            // shared parallel-processing setting; a fit whose Guess fails is never run.
            Parallel.ForEach(fitList, parallelOptions, fit =>
                {
                    if (fit.Guess(cancelToken))
                    {
                        fit.RunFit(cancelToken);
                    }
                });

            List<MultiFitResult> results = new List<MultiFitResult>();

            foreach (var fit in fitList)
            {
                // Example: with maxTolerance 0.01, a successful fit with ErrorMax 0.02 is dropped,
                // as is any fit that CheckExclusions rejects.
                if (fit.FitSuccessful && (this.maxTolerance <= 0 || fit.ErrorMax <= this.maxTolerance)
                    && !this.CheckExclusions(fit))
                {
                    results.Add(new MultiFitResult
                    {
                        fittedGeometry = fit.GetGeometryFromParams(),
                        maxError = fit.ErrorMax
                    });
                }
            }

            //If we got a plane and no other planar geometry was fitted, add the plane back
            if (planeRes != null)
            {
                // The plane found in the first step is added only when no planar geometry other
                // than a plane has been accepted.
                if (!results.Any(p=>p.fittedGeometry is IPlanar && !(p.fittedGeometry is Plane)))
                {
                    results.Add(planeRes);
                }
            }

            // Sorts by ascending maxError, so the best fit is first.
            results.Sort();

            logger.Debug("Multi-Fit results:");
            foreach (MultiFitResult result in results)
            {
                logger.Debug($"  Type: {result.fittedGeometry.GetType()}, Max Err: {result.maxError}");
            }

            return results;
        }

        /// <summary>
        /// Wraps each input point in a new FitPoint, so each caller gets an independent list over
        /// the same points.
        /// </summary>
        private List<FitPoint> GetFitPoints()
        {
            List<FitPoint> pts = new List<FitPoint>();

            foreach (NVector pt in this.points)
            {
                pts.Add(new FitPoint(pt));
            }

            return pts;
        }

        /// <summary>
        /// Returns true to reject a fit whose geometry is implausible for its type; fits of any
        /// other type, such as Plane or Line, are never rejected here.
        /// </summary>
        private bool CheckExclusions(GeometryFit fit)
        {
            if (fit is SlotFit slot)
            {
                // A slot whose length and width agree within 0.1 is rejected.
                if (slot.slotGeom.Length.IsEqualWithinTolerance(slot.slotGeom.Width, 0.1))
                {
                    return true;
                }

                //A slot shouldn't be under minSize or over maxSize
                if (slot.slotGeom.Length < this.minSize || slot.slotGeom.Width < this.minSize)
                {
                    return true;
                }

                if (slot.slotGeom.Length > this.maxSize || slot.slotGeom.Width > this.maxSize)
                {
                    return true;
                }
            }
            else if (fit is ConeFit cone)
            {
                // A cone with an included angle below 1 is rejected.
                if (cone.coneGeom.IncludedAngle < 1)
                {
                    return true;
                }
            }
            else if (fit is CircleFit circle)
            {
                Circle circ = circle.GetGeometryFromParams() as Circle;

                if (circ == null)
                {
                    return true;
                }

                double rad = circ.Radius;

                // A circle is kept only when its radius lies within minSize and maxSize,
                // inclusive; the same range is applied to cylinders and spheres below.
                if (rad < this.minSize || rad > this.maxSize)
                {
                    return true;
                }
            }
            else if (fit is CylinderFit cylinder)
            {
                Cylinder cyl = cylinder.GetGeometryFromParams() as Cylinder;

                if (cyl == null)
                {
                    return true;
                }

                double rad = cyl.Radius;

                if (rad < this.minSize || rad > this.maxSize)
                {
                    return true;
                }

                // A missing coverage factor counts as zero, so such a cylinder is rejected along
                // with any below 0.2.
                if ((cylinder.GetCoverageFactor() ?? 0) < .2)
                {
                    return true;
                }
            }
            else if (fit is SphereFit sphere)
            {
                Sphere sp = sphere.GetGeometryFromParams() as Sphere;

                if (sp == null)
                {
                    return true;
                }

                double rad = sp.Radius;

                if (rad < this.minSize || rad > this.maxSize)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns a result only when the plane guess and fit both succeed and the maximum error is
        /// within planarTestTolerance; otherwise it returns null, which marks the data as
        /// non-planar.
        /// </summary>
        private MultiFitResult FitPlane()
        {
            PlaneFit planeFit = new PlaneFit();

            planeFit.points = this.GetFitPoints();

            if (!planeFit.Guess())
            {
                return null;
            }

            if (!planeFit.RunFit())
            {
                return null;
            }

            if (planeFit.ErrorMax > this.planarTestTolerance)
            {
                return null;
            }

            MultiFitResult result = new MultiFitResult
            {
                fittedGeometry = planeFit.GetGeometryFromParams(),
                maxError = planeFit.ErrorMax
            };

            return result;
        }
    }

    public class MultiFitResult : IComparable<MultiFitResult>
    {
        public GeometryBase fittedGeometry;
        public double maxError;

        /// <summary>
        /// Orders by maxError ascending; the same instance compares equal, and a null other sorts
        /// before this one.
        /// </summary>
        public int CompareTo(MultiFitResult other)
        {
            if (this == other)
            {
                return 0;
            }

            if (other == null)
            {
                return 1;
            }

            return this.maxError.CompareTo(other.maxError);
        }
    }
}
