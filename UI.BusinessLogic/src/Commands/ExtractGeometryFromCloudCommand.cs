/*
 * Turns a click on one or more point clouds into new constructions in the building tree. Do checks
 * the licence and takes a cursor point from the first selection. Depending on Mode and on whether
 * this is a first click, it either fits the selected points locally or passes the merged clipped
 * cloud to the feature extraction provider. Successful results have their direction turned against
 * the selection ray, and each one becomes a construction with filter geometry, an input link to
 * its source cloud and a measurement target added by a nested command. The command fails if
 * nothing was created.
 */
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Facade;

namespace UI.BusinessLogic.Commands
{
    public class ExtractGeometryFromCloudCommand : CommandWithCubbyResultsBase
    {
        #region Logger
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger(nameof(ExtractGeometryFromCloudCommand));
        #endregion

        /// <summary>
        /// When true, selected points are ignored and the provider searches the whole clipped cloud
        /// around the cursor; when false, only the selections' own points are used.
        /// </summary>
        private readonly bool _firstClick;       
        private readonly List<CloudSelection> _cloudSelections;

        /// <summary>
        /// Three times the configured cloud extraction tolerance, read when the command is built,
        /// so a setting of 0.1 gives 0.3. Only the provider calls use it; the local fits in
        /// FitPointsRejectOutliersAndRefit do not.
        /// </summary>
        public double Tolerance { get; set; } = Settings.Base.OverwriteSettingsProfile<Settings.ApplicationSettings>.Instance.CloudFeatureExtractionTolerance * 3.0;
        /// <summary>
        /// When true, each new construction's behavior gets its length, angle, fit and extraction
        /// tolerances from the application settings.
        /// </summary>
        public bool SetDefaultTolerances { get; set; } = true;
        public override int? ProgressIndicatorDelay { get; } = 0;
        public ExtractGeometryFromCloudCommand(Interfaces.Data.IFacade facade, List<CloudSelection> cloudSelections, ExtractionMode mode, bool firstClick) : base(facade)
        {
            _cloudSelections = cloudSelections;
            Mode = mode;
            _firstClick = firstClick;
        }

        /// <summary>
        /// The setter is private and the only assignment is inside Do, where a null value falls
        /// back to Building.Root.
        /// </summary>
        public Cubby ParentCubby { get; private set; }
        /// <summary>
        /// When null, the requested name is the behavior's descriptive name followed by "1". The
        /// name actually used is read back from the construction afterwards.
        /// </summary>
        public string CustomName { get; set; }
        public ExtractionMode Mode { get; set; }
        public override bool BlockDuringExecution => true;
        public override bool IsCancelable => true;

        public enum ExtractionMode
        {
            Cylinder,
            CircleFromCylinder,
            CircleFromPlane,
            Plane,
            Sphere,
            CirclesFromPlane,
            SquareSlotFromPlane,
            RoundSlotFromPlane,
            PointFeatureFromCloud
        }

        public override async Task Do()
        {
            // The licence check comes before any cloud work, so blocked users get a failure
            // without extraction running.
            if (GARSALIA.Data.Metrology.ProviderStubHub.Entitlement.IsBlockingCloudOperations)
            {
                throw new CommandFailureException(Localization.Strings.License_does_not_include_cloud_operations);
            }

            // A null or empty selection list, or a first selection with no best point, fails the
            // command here.
            var cursorCenter = _cloudSelections?.FirstOrDefault()?.GetBestPointInWorld();
            if (!cursorCenter.HasValue)
            {
                throw new CommandFailureException(Localization.Strings.Geometry_Extraction_Failed_);
            }

            IFeatureExtractionProvider featureExtractionProvider = ProviderStubHub.FeatureExtractionProvider;

            CancelToken?.Token.ThrowIfCancellationRequested();

            // Merges the clipped world-frame points of every selection into one cloud for the
            // provider calls.
            var cloud = new NPointCloud {
                Points = _cloudSelections
                    .SelectMany(sel => sel.CloudToy.GetClippedPointsInWorldFrame()).ToList()
            };

            var geomResults = new List<GeometryExtractionResult>();
            GeometryExtractionResult result = null;

            //get subset of points if they want to use just the selection points
            List<NPoint> selectedPoints = null;
            // On later clicks, the points the user selected are collected. A non-null list is what
            // switches each mode below to its selection-based path.
            if (!_firstClick)
            {
                selectedPoints = _cloudSelections
                   .SelectMany(sel => sel.SelectedPointsInWorld)
                   .ToList();
            }

            switch (Mode)
            {
                case ExtractionMode.Plane:
                    if (selectedPoints != null)
                    {
                        // The local plane, cylinder and sphere fits use only the selected points;
                        // the cursor and Tolerance play no part.
                        result = FitPointsRejectOutliersAndRefit(new PlaneFit(), selectedPoints);
                    }
                    else
                    {
                        result = featureExtractionProvider.ExtractPlaneFromCloud(CancelToken, cloud, cursorCenter.Value, Tolerance, 0, null);
                    }
                    break;
                case ExtractionMode.Cylinder:
                    if (selectedPoints != null)
                    {
                        result = FitPointsRejectOutliersAndRefit(new CylinderFit(), selectedPoints);
                    }
                    else
                    {
                        result = featureExtractionProvider.ExtractCylinderFromCloud(CancelToken, cloud, cursorCenter.Value, Tolerance, null);
                    }
                    break;
                case ExtractionMode.Sphere:
                    if (selectedPoints != null)
                    {
                        result = FitPointsRejectOutliersAndRefit(new SphereFit(), selectedPoints);
                    }
                    else
                    {
                        result = featureExtractionProvider.ExtractSphereFromCloud(CancelToken, cloud, cursorCenter.Value, Tolerance, null);
                    }
                    break;

                #region Track Cases
                case ExtractionMode.CircleFromCylinder:
                    if (selectedPoints != null)
                    {
                        // In the track and slot cases, the selected points replace the cloud's
                        // points, but the provider is still called with the cursor point.
                        cloud.Points = selectedPoints;
                    }
                    // Extracts a cylinder and, if that succeeds, replaces it with the circle
                    // returned by GetCircle.
                    result = featureExtractionProvider.ExtractCylinderFromCloud(CancelToken, cloud, cursorCenter.Value, Tolerance, null);
                    if (result.Successful) {
                        if (result.GeometryResult is Cylinder cylResult) {
                            result.GeometryResult = cylResult.GetCircle();
                        }
                    }
                    break;
                case ExtractionMode.CircleFromPlane:
                    if (selectedPoints != null)
                    {
                        cloud.Points = selectedPoints;
                    }
                    var results = featureExtractionProvider.ExtractCirclesFromCloudPlane(CancelToken, cloud, cursorCenter.Value, Tolerance);

                    // The entry at index 0 is skipped and the second one is taken. With fewer than
                    // two entries, result stays null and the command fails further down.
                    if (results?.Count > 1)
                    {
                        result = results[1];
                    }
                    break;
                #endregion

                case ExtractionMode.CirclesFromPlane:
                    if (selectedPoints != null)
                    {
                        cloud.Points = selectedPoints;
                    }
                    var circleResults = featureExtractionProvider.ExtractCirclesFromCloudPlane(CancelToken, cloud, cursorCenter.Value, Tolerance);

                    if (circleResults?.Count > 1)
                    {
                        // Keeps every entry except the first; for example, four results give three
                        // circles, each built as its own construction.
                        circleResults.RemoveAt(0); //the first circle is left out
                        geomResults.AddRange(circleResults);
                    }
                    break;
                case ExtractionMode.SquareSlotFromPlane:
                    if (selectedPoints != null)
                    {
                        cloud.Points = selectedPoints;
                    }
                    var slotResults = featureExtractionProvider.ExtractSlotsFromCloudPlane(CancelToken, cloud, cursorCenter.Value, Tolerance, false);
                    if (slotResults?.Count > 1)
                    {
                        result = slotResults[1];
                    }
                    break;
                case ExtractionMode.RoundSlotFromPlane:
                    if (selectedPoints != null)
                    {
                        cloud.Points = selectedPoints;
                    }
                    var oblongResults = featureExtractionProvider.ExtractSlotsFromCloudPlane(CancelToken, cloud, cursorCenter.Value, Tolerance, true);
                    if (oblongResults?.Count > 1)
                    {
                        result = oblongResults[1];
                    }
                    break;
                case ExtractionMode.PointFeatureFromCloud:
                    // Needs no fitting: the cursor point itself becomes a successful point
                    // geometry.
                    var p = new PointGeometry(new NVector(cursorCenter.Value), null);
                    result = new GeometryExtractionResult()
                    {
                        GeometryResult = p,
                        Successful = true
                    };
                    break;

                default:
                    logger.Error($"Unsupported Extraction mode requested: {Mode}");
                    // An unknown mode is only logged. Do returns without creating anything and
                    // without raising a failure.
                    return;
            }

            CancelToken?.Token.ThrowIfCancellationRequested();
            // A null result from a failed local fit or a short provider list is not added, so it
            // cannot count as a success.
            if (result != null)
            {
                geomResults.Add(result);
            }

            //fail out if none succeeded
            if (geomResults.Any(r => r?.Successful ?? false))
            {
                // At least one result succeeded. Directions are conditioned against the first
                // selection's ray before building.
                ConditionGeometryDirections(geomResults, _cloudSelections.First().SelRayInWorld);
            }
            else
            {
                throw new CommandFailureException(Localization.Strings.Geometry_Extraction_Failed_);
            }

            // Every successful collected result is built. Unsuccessful ones are skipped.
            foreach (var res in geomResults)
            {
                CancelToken?.Token.ThrowIfCancellationRequested();
                if (!(res?.Successful ?? false))
                {
                    continue;
                }

                var geometry = res.GeometryResult;
                var filterGeometry = MetrologyBuilding.MakePhysicalToyFromGeometryBase(geometry);

                var behavior = MetrologyBuilding.MakeDefaultConstructionBehaviorFromPhysicalToy(filterGeometry);

                // Every construction in this loop goes under the same parent.
                ParentCubby = ParentCubby ?? Building.Root;
                if (SetDefaultTolerances)
                {
                    behavior.SetDefaultTolerances(Settings.Base.OverwriteSettingsProfile<Settings.ApplicationSettings>.Instance.CriteriaToleranceLength,
                        Settings.Base.OverwriteSettingsProfile<Settings.ApplicationSettings>.Instance.CriteriaToleranceAngle,
                        Settings.Base.OverwriteSettingsProfile<Settings.ApplicationSettings>.Instance.FeatureFitTolerance,
                        Settings.Base.OverwriteSettingsProfile<Settings.ApplicationSettings>.Instance.CloudFeatureExtractionTolerance);
                }
                var desiredName = CustomName ?? $"{behavior.DescriptiveName}1";
                var cubby = Building.AddConstruction(ParentCubby, desiredName, behavior, -1);
                var construction = (Construction)cubby.GetToy();
                desiredName = construction.Name;
                filterGeometry.Name = desiredName + " " + Localization.Strings.Filter_Geometry;

                var geometryCubby = construction.SetFilterGeometry(filterGeometry);
                // For point features, the filter geometry's point is set explicitly to the cursor
                // position.
                if (Mode == ExtractionMode.PointFeatureFromCloud)
                {
                    var pt = (PointToy)geometryCubby.GetToy();                    
                    pt.Point = new NVector(cursorCenter.Value);
                }

                // The input bucket links to the bundle that contains the first cloud, or to the
                // cloud itself when it has no bundle.
                var parentToy = _cloudSelections.First().CloudToy.GetCloudBundleThatContainsMe() ?? (Toy)_cloudSelections.First().CloudToy;
                //input bucket
                construction.GetInputBucketOrAdd().AddChild(new Cubby(parentToy));
                AddToUndo(cubby);

                // The nested command adds a measurement target for the construction before its
                // filter geometry is hidden.
                await DoNestedCommand(new AddPlayMeasurementTargetCommand(Facade, construction));

                Facade.WaitForToyToBeWrapped(filterGeometry).VisibilityState = Interfaces.Data.VisibilityState.Hidden;
            }

            // Fails when the base's NewCubbiesCreated collection is still empty after the loop.
            if (NewCubbiesCreated.Count < 1)
            {
                throw new CommandFailureException(Localization.Strings.Geometry_Extraction_Failed_);
            }

            await Facade.DemandDirtSweep();
        }       

        public override string Description { get => Localization.Strings.Extract_Geometry_from_Cloud; set { } }

        //Ensure the feature extraction orientation comes back to match the current orientation in IM
        private static void ConditionGeometryDirections(List<GeometryExtractionResult> geoms, Ray selectionRay)
        {
            // A null list or a null ray leaves every direction as the provider or fit returned it.
            if (geoms == null || selectionRay == null)
            {
                return;
            }

            foreach (var g in geoms)
            {
                if (!g.Successful)
                {
                    continue;
                }

                if (!(g.GeometryResult is IDirection dirResult))
                {
                    continue;
                }

                var geomDir = dirResult.GetDirection();
                // A positive dot product reverses the direction. For example, a direction of
                // (0,0,1) with a ray normal of (0,0,-1) gives -1 and is kept, while a normal of
                // (0,0,1) gives 1 and is reversed. A value of zero is kept.
                var order = geomDir.Dot(selectionRay.normal);

                if (order > 0)
                {
                    dirResult.ReverseDirection();
                }
            }
        }

        /// <summary>
        /// Fits at most 2000 of the given points. If any points are removed as outliers, it fits
        /// again. It returns null when either fit fails, which Do treats the same as having no
        /// result.
        /// </summary>
        private GeometryExtractionResult FitPointsRejectOutliersAndRefit(GeometryFit fit, List<NPoint> points)
        {
            foreach(var pt in points.GetLimitedSubset(2000))
            {
                fit.points.Add(new FitPoint() { pt = pt.GetNVector() });
            }

            // GuessAndRunFit finds its own starting parameters, so no cursor or seed is needed.
            if (!fit.GuessAndRunFit())
            {
                return null;
            }

            // The refit runs only when at least one point was removed; otherwise the first fit's
            // parameters stand.
            int numOutliers = fit.RemoveOutliers(3.0);
            if (numOutliers > 0)
            {
                if (!fit.RunFit())
                {
                    return null;
                }
            }

            var geom = fit.GetGeometryFromParams();

            //post process bounding points of bounded plane
            if (geom is BoundedPlane bPlane)
            {
                if (fit is PlaneFit pFit)
                {
                    bPlane.BoundingXYPointsInPlaneFrame = pFit.GetBoundingPoints();
                }
            }

            // MaxError comes from the fit's Max and StdDev from its Rms.
            var results = fit.GetFitResults();

            return new GeometryExtractionResult()
            {
                GeometryResult = geom,
                Successful = true,
                MaxError = results.Max,
                StdDev = results.Rms
            };
        }       
    }
}
