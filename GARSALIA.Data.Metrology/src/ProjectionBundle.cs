/*
 * Projects measured points onto several targets at once and keeps, for each point, the result
 * closest to it. On the first projection the target list is split once: CAD toys go into one
 * batched CAD-analysis call, and every other target is asked for its own projections in turn. Each
 * surviving result records the target it landed on, which the probe-compensation method uses to
 * choose a radial or plain probe offset. ComparisonSettings is a separate value holder with
 * defaults that are applied both at construction and before deserialization, plus a step that
 * converts an older tolerance field after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Geometry;
using GARSALIA.Core;
using GARSALIA.CAD;
using GARSALIA.Logging;
using System.Threading;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Enables projections onto multiple items all at once
    /// </summary>
    public class ProjectionBundle : IProjectionTarget
    {
        private readonly List<IProjectionTarget> projectionTargets;
        /// <summary>
        /// Once true, the split into cadModels, cadProjectionTargets and otherItems is never
        /// rebuilt, so it reflects the targets and their CAD models as they were at the first
        /// projection.
        /// </summary>
        private bool prepared;
        private List<CADModel> cadModels;
        private Dictionary<CADModel, IProjectionTarget> cadProjectionTargets;
        private List<IProjectionTarget> otherItems;
        /// <summary>
        /// Taken from the first CAD toy that reports non-null building units; all CAD models are
        /// projected with these units, and if none are found the CAD pass yields nothing.
        /// </summary>
        private UnitsProfile bldUnits;

        public ProjectionBundle(IEnumerable<IProjectionTarget> targets)
        {
            // ToList copies the sequence, so later additions to or removals from the caller's
            // collection do not change which targets the bundle uses.
            projectionTargets = targets.ToList();

            // Do as much preparation as possible here - but can't do it all right here!
            // because the caller can continue to update / change an instrument and this ProjectionBundle
            // is often built up and kept around far earlier than the instruments (say, the CAD model) are set up...
        }

        public PointAndNormal ProjectPoint(NVector measuredPt)
        {
            return ProjectPointFullResults(measuredPt);
        }

        private ProjectionBundleProjectionResult ProjectPointFullResults(NVector measuredPt)
        {
            PrepareForProjectionIfNeeded();

            var ptsLst = new List<NVector>();
            ptsLst.Add(measuredPt);
            // A single-element list reuses the batch path, so one point follows the same
            // closest-wins rules as many.
            IList<ProjectionBundleProjectionResult> res = ProjectPointsFullResults(ptsLst);

            // Null when the bundle has no targets; otherwise element 0 may still be null if no
            // target produced a point.
            return res?[0];
        }

        public IList<PointAndNormal> ProjectPoints(IList<NVector> measuredPts, CancellationTokenSource cancelToken = null)
        {
            var res = ProjectPointsFullResults(measuredPts, cancelToken);
            if (res == null)
                return null;

            // Every element is a ProjectionBundleProjectionResult or null, so the cast keeps each
            // result, null entries included, at its original index.
            return res.Cast<PointAndNormal>().ToList();
        }

        private IList<ProjectionBundleProjectionResult> ProjectPointsFullResults(IList<NVector> measuredPts, CancellationTokenSource cancelToken = null)
        {
            // We want to run through all possible projection targets and keep track of which gave the best result
            // (the smallest projection distance because we do want the closest result since workpieces sometimes lay in front of other items in
            // the instrument environment)

            PrepareForProjectionIfNeeded();

            var res = new List<ProjectionBundleProjectionResult>();

            // An empty target list gives null rather than a list of nulls, and callers check for
            // that.
            if (projectionTargets != null && projectionTargets.Count < 1)
                return null;

            // starting with nulls, so that things run faster as we can overwrite them all right away:
            foreach (NVector pt in measuredPts)
                res.Add(null);

            // Do the CAD first
            if (cadModels?.Count > 0)
            {
                // CAD goes first, and KeepClosestProjections only replaces a result on a strictly
                // smaller distance, so on a tie the CAD result stays.
                var cadProjs = ProjectPointsToCADItems(measuredPts, cancelToken);

                KeepClosestProjections(measuredPts, res, cadProjs);

                if (cancelToken != null)
                {
                    // Cancellation is checked after each source, so the work already done for that
                    // source is discarded by the OperationCanceledException.
                    cancelToken.Token.ThrowIfCancellationRequested();
                }
            }

            // Then do the non-CAD items:
            foreach (IProjectionTarget item in otherItems)
            {
                // generic IProjectionTarget items can only get plain old PointAndNormal projection results:
                var itemProjRes = item.ProjectPoints(measuredPts, cancelToken);
                // KeepClosestProjections indexes this list by point position, so each item is
                // expected to return one entry per measured point, in the same order.
                List<ProjectionBundleProjectionResult> bundleRes = null;

                if (itemProjRes != null)
                {
                    bundleRes = new List<ProjectionBundleProjectionResult>();
                    foreach (PointAndNormal ptNorm in itemProjRes)
                    {
                        ProjectionBundleProjectionResult pbr = ptNorm as ProjectionBundleProjectionResult;

                        // Results already carrying their target are kept as they are, and null
                        // entries are kept so the indexes still line up with measuredPts.
                        if (pbr != null || ptNorm == null)
                        {
                            bundleRes.Add(pbr);
                        }
                        else
                        {
                            // A plain PointAndNormal is wrapped and tagged with this item, so
                            // later steps know what the point was projected onto.
                            bundleRes.Add(new ProjectionBundleProjectionResult(ptNorm) { itemProjectedTo = item });
                        }
                    }
                }

                if (bundleRes != null)
                {
                    KeepClosestProjections(measuredPts, res, bundleRes);
                }

                if (cancelToken != null)
                {
                    cancelToken.Token.ThrowIfCancellationRequested();
                }
            }

            return res;
        }

        public ProjectionBundleProbeOffsetCompensationResult ProjectPointAndCompensateForProbe(PointToy point)
        {
            ProjectionBundleProjectionResult intermediateRes = ProjectPointFullResults(point.Point);
            if (intermediateRes == null)
                return null;

            double probeOffset = point.GetTargetOffset();
            // For circle, slot and ellipse targets the probe offset is taken radially instead of
            // the plain target offset.
            if (intermediateRes.itemProjectedTo is CircleToy || intermediateRes.itemProjectedTo is SlotToy || intermediateRes.itemProjectedTo is EllipseToy)
                probeOffset = point.GetTargetOffsetRadial();

            var input = new ProbeOffsetCompensationInput()
            {
                projectionResults = intermediateRes,
                probeCenter = point.Point,
                probeOffset = probeOffset,
            };

            var res = new ProjectionBundleProbeOffsetCompensationResult(ProbeOffsetHelper.CompensateForProbe(input));
            // The compensation helper returns a plain result, so the target is copied over from
            // the projection.
            res.itemProjectedTo = intermediateRes.itemProjectedTo;

            return res;
        }

        private void PrepareForProjectionIfNeeded()
        {
            if (prepared)
                return;

            cadModels = new List<CADModel>();
            cadProjectionTargets = new Dictionary<CADModel, IProjectionTarget>();
            otherItems = new List<IProjectionTarget>();

            // first pass work
            foreach (IProjectionTarget prjT in projectionTargets)
            {
                // CAD toys are collected for one combined CAD call; anything else is projected on
                // its own.
                if (prjT is CADToy)
                {
                    CADToy cadToy = prjT as CADToy;
                    // Must be the "Finish" the main production model, NOT the evaluation model
                    // (and not the "Build" the assembly model)
                    cadModels.Add(cadToy.Model);

                    // Only the first non-null units are kept, even if later CAD toys report
                    // different ones.
                    if (bldUnits == null)
                    {
                        bldUnits = cadToy.GetBuildingUnits();
                    }

                    // The model is added to cadModels before this check, so a model listed twice
                    // is passed to the CAD call twice, while the map keeps the first toy for it.
                    if (!cadProjectionTargets.ContainsKey(cadToy.Model))
                    {
                        cadProjectionTargets.Add(cadToy.Model, cadToy);
                    }
                }
                else
                {
                    otherItems.Add(prjT);
                }
            }

            prepared = true;
        }

        private IList<ProjectionBundleProjectionResult> ProjectPointsToCADItems(IList<NVector> measuredPts, CancellationTokenSource cancelToken = null)
        {
            var res = new List<ProjectionBundleProjectionResult>();

            // Returning null here makes KeepClosestProjections leave the current results
            // unchanged.
            if (bldUnits == null)
                return null;

            // A single call covers every model and every point, using the configured number of
            // computation threads.
            PointProjectionResults projRes = ProviderStubHub.CADAnalysis.ProjectPointsToCADModels(cadModels, null, measuredPts, bldUnits, GarsaliaParallelProcessing.GetNumComputationThreads(), cancelToken);

            if (cancelToken != null)
            {
                cancelToken.Token.ThrowIfCancellationRequested();
            }

            for (int i = 0; i < measuredPts.Count; i++)
            {
                NVector pt = null;
                NUnitVector norm = null;
                IProjectionTarget toy = null;
                bool isEdge = false;

                // If the call failed or returned fewer results than points, this point gets a null
                // entry.
                if (projRes.Success && projRes.Results.Count > i)
                {
                    PointProjectionResult pjrRes = projRes.Results[i];

                    if (pjrRes.GotPoint)
                    {
                        pt = new NVector(pjrRes.ProjPoint);
                    }

                    // Edge projections get no normal even if one was reported; they are flagged
                    // through edgeProjection instead.
                    if (pjrRes.GotNormal && !pjrRes.IsEdge)
                    {
                        norm = new NUnitVector(pjrRes.ProjNormal);
                    }

                    if (pjrRes.IsEdge)
                    {
                        isEdge = true;
                    }

                    if (pjrRes.Model != null)
                    {
                        // Maps the model hit back to its CADToy; if the model is not in the map,
                        // itemProjectedTo stays null.
                        cadProjectionTargets.TryGetValue(pjrRes.Model, out toy);
                    }
                }

                // A result without a point is stored as null even if a normal was found, because
                // distances are measured from the point.
                if (pt != null)
                {
                    res.Add(new ProjectionBundleProjectionResult()
                    {
                        point = pt,
                        normal = norm,
                        edgeProjection = isEdge,
                        itemProjectedTo = toy,
                    });
                }
                else
                {
                    res.Add(null);
                }
            }

            return res;
        }

        // Maintains the shorter projections by modifying the 'current' list.
        private static void KeepClosestProjections(IList<NVector> measuredPts, IList<ProjectionBundleProjectionResult> current, IList<ProjectionBundleProjectionResult> test)
        {
            // A null test list, as returned when there are no CAD units, changes nothing.
            if (test == null)
                return;

            for (int r = 0; r < measuredPts.Count; r++)
            {
                bool useTest = (current[r] == null); // if no current projection, simply set it to the test!

                if (test[r] != null)
                {
                    NVector measPt = measuredPts[r];
                    if (!useTest)
                    {
                        // if a current exists
                        double testSqrDist = test[r].point.SquaredDistance(measPt);
                        double curSqrDist = current[r].point.SquaredDistance(measPt);

                        // E.g. current point at distance 2 (squared 4) and test point at distance
                        // 1 (squared 1): 1 < 4, so the test replaces it; at equal distances the
                        // current result is kept.
                        if (testSqrDist < curSqrDist)
                        {
                            useTest = true;
                        }
                    }

                    if (useTest)
                    {
                        current[r] = test[r];
                    }
                }

            }
        }
    }

    /// <summary>
    /// A probe-compensation result that also records which target the point was projected onto.
    /// </summary>
    [Serializable()]
    public class ProjectionBundleProbeOffsetCompensationResult : ProbeOffsetCompensationResult
    {
        public IProjectionTarget itemProjectedTo;

        public ProjectionBundleProbeOffsetCompensationResult()
            : base() { }

        public ProjectionBundleProbeOffsetCompensationResult(ProbeOffsetCompensationResult offsetCompResult)
            : base(offsetCompResult) { }
    }


    /// <summary>
    /// A projection result that also records the target hit; edge CAD hits have a null normal.
    /// </summary>
    [Serializable()]
    public class ProjectionBundleProjectionResult : PointAndNormal
    {
        public IProjectionTarget itemProjectedTo;

        public ProjectionBundleProjectionResult()
            : base() { }

        public ProjectionBundleProjectionResult(PointAndNormal ptNorm)
            : base(ptNorm) { }
    }

    /// <summary>
    /// Set copies values into this object, and Tolerance is copied into its own ToleranceDouble
    /// rather than shared.
    /// </summary>
    [Serializable()]
    public class ComparisonSettings
    {
        public ComparisonSettings()
        {
            SetDefaults();
        }

        public ComparisonSettings(ComparisonSettings source)
        {
            // SetDefaults runs first so Tolerance already holds an object for Set to copy into.
            SetDefaults();
            Set(source);
        }

        public void Set(ComparisonSettings source)
        {
            Tolerance.Set(source.Tolerance);
            DesiredOutput = source.DesiredOutput;
            MeshMaxEdgeLength = source.MeshMaxEdgeLength;
            MaxPointCount = source.MaxPointCount;
            MaxVectorCount = source.MaxVectorCount;
            IgnoreEdgeProjections = source.IgnoreEdgeProjections;
            RejectOutliers = source.RejectOutliers;
            OutlierRejectionTolerance = source.OutlierRejectionTolerance;
        }

        public enum OutputMode
        {
            None,
            VectorGroup,
            Cloud,
            Mesh, UseName, Point
        }

        public ToleranceDouble Tolerance;
        public double MeshMaxEdgeLength;
        public int MaxPointCount;
        public int MaxVectorCount;
        public bool IgnoreEdgeProjections = true;
        public bool RejectOutliers;
        public double OutlierRejectionTolerance = .1;
        public OutputMode DesiredOutput;
        /// <summary>
        /// Read only in OnDeserialized: any value other than Double.MinValue, which serves as the
        /// "not set" marker, is turned into a symmetric Tolerance.
        /// </summary>
        private double MaxErrorOutTolerance = Double.MinValue; // this is a place holder for the purpose of converting old fforms to new ones

        /// <summary>
        /// Runs before the stored fields are read, so any field the stream lacks keeps its default;
        /// the optional context lets the constructors call it too.
        /// </summary>
        [System.Runtime.Serialization.OnDeserializing()]
        private void SetDefaults(System.Runtime.Serialization.StreamingContext c = new System.Runtime.Serialization.StreamingContext())
        {
            Tolerance = new ToleranceDouble(0.005);
            DesiredOutput = ComparisonSettings.OutputMode.Cloud;
            MeshMaxEdgeLength = .3;
            MaxPointCount = 500000;
            MaxVectorCount = 1500;
            IgnoreEdgeProjections = true;
            RejectOutliers = false;
            OutlierRejectionTolerance = .1;
        }

        [System.Runtime.Serialization.OnDeserialized()]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext ctx)
        {
            // After moving the value into Tolerance the field goes back to the marker, so the
            // conversion is not repeated.
            if (!MaxErrorOutTolerance.IsEqualWithinTolerance(Double.MinValue))
            {
                Tolerance.SetSymmetric(MaxErrorOutTolerance);
                MaxErrorOutTolerance = Double.MinValue;
            }
        }
    }
}
