/*
 * Builds a plane feature for a measurement construction from its input items and reports how that
 * plane deviates from its nominal. BuildIt asks PickComputationMethod for a method, which is
 * either the user's explicit choice or one inferred from clouds, points, planes and transforms. It
 * then splits the inputs into nominal and actual sets, computes a nominal plane into
 * lastComputedNominal when the nominal inputs allow, and computes the actual BoundedPlane in the
 * chosen branch. Finally it may reverse the plane's normal and stores the plane on the
 * construction's actual plane toy. The flatness from a point fit is kept in lastFlatness, which
 * GetLastFormCheckResult and GetCriteriaSetInFrame read later, so both reflect the most recent
 * BuildIt call. PostDeserialize upgrades older saved data, using the schema field to decide
 * whether that is needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.Fitting.Geometry;
using GARSALIA.GDT;
using GARSALIA.Data.Framework;
using GARSALIA.Logging;
using System.Diagnostics;
using System.Threading.Tasks;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Serializable plane behavior; the NonSerialized and OptionalField attributes below decide
    /// which fields take part in saving and loading.
    /// </summary>
    [Serializable]
    public class PlaneBehavior : GeometryBehavior
    {
        /// <summary>
        /// Flatness from the most recent FitToPoints build whose flatness check succeeded. BuildIt
        /// clears it on entry, so it stays null after any other method, any failure or a failed
        /// check.
        /// </summary>
        private Double? lastFlatness;

        /// <summary>
        /// Current schema number; PostDeserialize writes it into _schema after any upgrade.
        /// </summary>
        [NonSerialized]
        private const int FileSchema = 1;
        /// <summary>
        /// Because the field is optional, data saved without it loads with the default 0 (field
        /// initializers do not run during deserialization), and PostDeserialize treats any value
        /// below 1 as legacy data needing conversion.
        /// </summary>
        [OptionalField(VersionAdded = 1)]
        private Int32 _schema = FileSchema;

        #region Constructors

        /// <summary>
        /// Starts with plane-specific settings so TypedSettings is non-null on a freshly created
        /// instance.
        /// </summary>
        public PlaneBehavior()
        {
            Settings = new PlaneBehaviorSettings();
        }

        #endregion Constructors

        /// <summary>
        /// Methods a user may pick for a plane. The set is static and shared by every instance, and
        /// SelectableConstructionMethods hands out this same set object.
        /// </summary>
        [NonSerialized]
        private static readonly HashSet<ConstructionMethod> AvailableConstructionMethods = new HashSet<ConstructionMethod>
        {
            ConstructionMethod.Auto,
            ConstructionMethod.FitToPoints,
            ConstructionMethod.FitToCloud,
            ConstructionMethod.ExtractFromCloud,
            ConstructionMethod.PlanePlaneBisector,
            ConstructionMethod.PointAndDirection,
            ConstructionMethod.OffsetPlane,
            ConstructionMethod.FromObject,
        };

        /// <summary>
        /// Only Auto or an explicit FitToPoints choice accepts target inputs; every other desired
        /// method reports false.
        /// </summary>
        public override Boolean CanUseTargets
        {
            get
            {
                return DesiredConstructionMethod == ConstructionMethod.Auto ||
                    DesiredConstructionMethod == ConstructionMethod.FitToPoints;
            }
        }

        /// <summary>
        /// Cloud inputs are accepted only for Auto, ExtractFromCloud and FitToCloud.
        /// </summary>
        public override Boolean CanUseClouds
        {
            get
            {
                return DesiredConstructionMethod == ConstructionMethod.Auto ||
                    DesiredConstructionMethod == ConstructionMethod.ExtractFromCloud ||
                    DesiredConstructionMethod == ConstructionMethod.FitToCloud;
            }
        }

        /// <summary>
        /// Returns the shared static set itself, so a change made through this property would
        /// affect every plane behavior.
        /// </summary>
        public override HashSet<ConstructionMethod> SelectableConstructionMethods { get { return AvailableConstructionMethods; } }

        /// <summary>
        /// The as cast yields null when Settings holds some other type; PostDeserialize puts a
        /// PlaneBehaviorSettings back in that case.
        /// </summary>
        public PlaneBehaviorSettings TypedSettings
        {
            get
            {
                return Settings as PlaneBehaviorSettings;
            }
        }

        /// <summary>
        /// Each call creates a new, separate PlaneToy.
        /// </summary>
        public override MetrologyBuildingToy MakeToy()
        {
            return new PlaneToy();
        }

        /// <summary>
        /// Localized display name for this feature kind.
        /// </summary>
        public override String DescriptiveName
        {
            get
            {
                return Strings.Plane;
            }
        }

        /// <summary>
        /// Reports a form result only when the last build stored a flatness. For example,
        /// lastFlatness 0.012 yields (0.012, Flatness); a null value yields null.
        /// </summary>
        public override (double Value, GDTSimpleFormCheckType Type)? GetLastFormCheckResult()
        {
            if (lastFlatness.HasValue)
            {
                return (lastFlatness.Value, GDTSimpleFormCheckType.Flatness);
            }
            return null;
        }

        /// <summary>
        /// Older per-plane method enum. Its two fields below are serialized and, within this class,
        /// are read only by the legacy conversion in PostDeserialize.
        /// </summary>
        private enum PlaneConstructionMethod
        {
            Unknown,
            Auto,
            FitToPoints,
            PlanePlaneBisector,
            PointAndDirection,
            ExtractFromCloud,
            FitToCloud,
            OffsetPlane,
            FromObject,  // Nominal Plane, Data Transform Target
        }

        /// <summary>
        /// Legacy desired method, defaulting to Auto; handed to
        /// ConvertLegacyConstructionMethodToNonLegacy when loading schema-0 data.
        /// </summary>
        private PlaneConstructionMethod desiredConstructionMethod = PlaneConstructionMethod.Auto;

        /// <summary>
        /// Legacy record of the method last used, converted together with desiredConstructionMethod
        /// on load.
        /// </summary>
        private PlaneConstructionMethod lastConstructionMethod;

        /// <summary>
        /// One logger shared by all plane behaviors.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("PlaneBehavior");

        #region Behavior Specific

        /// <summary>
        /// Returns true once an actual plane has been computed. The flow is: reset state, check the
        /// building, units and inputs, pick a method, split inputs into nominal and actual, run the
        /// matching branch, then store the plane. Some failures set ReasonComputationIsInvalid and
        /// others return false without a reason.
        /// </summary>
        public override bool BuildIt(
            InputBucket data,
            Construction construction,
            List<SpawnedChange> spawnedChanges)
        {
            // Reset first so every early return leaves the method as Unknown and no stale flatness
            // from a previous build.
            LastConstructionMethod = ConstructionMethod.Unknown;
            lastFlatness = null;

            MetrologyBuilding building = construction.GetMetrologyBuilding();
            // Without a building there are no GDT settings for the flatness check, so the build
            // stops here.
            if (building == null)
            {
                return false;
            }

            UnitsProfile units = construction.GetBuildingUnits();
            // Units are needed by the flatness evaluation; missing units end the build without a
            // reason text.
            if (units == null)
            {
                return false;
            }
            List<Toy> inputToys;
            // Locking the construction keeps this read of child toys from overlapping other code
            // that locks the same construction object.
            lock (construction)
            {
                inputToys = data.GetChildToysAndDrillContainers();
            }

            // Invalid inputs stop the build before any method is chosen.
            if (CheckForInvalidConstructionInputs(inputToys))
            {
                construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_inputs);
                return false;
            }

            // Resolves Auto into a concrete method; Unknown means no rule matched.
            ConstructionMethod constructionMethod = PickComputationMethod(inputToys);
            if (constructionMethod == ConstructionMethod.Unknown)
            {
                construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Could_not_determine_computation_method);
                return false;
            }

            // Only cloud extraction refills the feature extraction cloud, so every other method
            // removes it rather than leave points from an earlier extraction.
            if (constructionMethod != ConstructionMethod.ExtractFromCloud)
            {
                construction.DeleteFeatureExtractionCloud();
            }

            (List<PhysicalToy> nominalSources, List<PhysicalToy> actualSources) = DataExtractionHelpers.GetNominalAndActualToys(inputToys);
            // Nominal inputs are only used to compute lastComputedNominal; the actual plane never
            // depends on them.
            List<Toy> nominal = nominalSources.OfType<Toy>().ToList();

            // If any nominal input is invalid, all of them are discarded, so no nominal is built
            // from partial data while the actual computation still proceeds.
            if (data.AreAnyPhysicalInputsInvalid(nominal))
            {
                nominal.Clear();
            }

            // Typed views of the same nominal list; one toy can appear in several, for example an
            // item that is both a direction and a reducible point.
            List<PlaneToy> nomPlanes = nominal.GetSpecificToys<PlaneToy>();
            List<IDirection> nomDirs = nominal.GetSpecificToys<IDirection>();
            List<IPointReducible> nomPoints = nominal.GetSpecificToys<IPointReducible>();
            List<PointToy> nomPointsToys = DataExtractionHelpers.ExtractPointsOrReduciblePoints(nominal);
            // Toys that carry a transform, minus plain point toys; FromObject uses this list.
            List<INTransform> nomGenericXformInput = nominal.GetSpecificToys<INTransform>()
                    .Except(nominal.GetSpecificToys<PointToy>()).ToList();


            List<Toy> actual = actualSources.OfType<Toy>().ToList();

            // As with the nominal side, any invalid actual input empties the whole actual list,
            // which makes the branches below fail for lack of data.
            if (data.AreAnyPhysicalInputsInvalid(actual))
            {
                actual.Clear();
            }

            List<PointToy> actPointsToys = DataExtractionHelpers.ExtractPointsOrReduciblePoints(actual);
            List<PlaneToy> actPlanes = actual.GetSpecificToys<PlaneToy>();
            List<IDirection> actDirs = actual.GetSpecificToys<IDirection>();
            List<IPointReducible> actPoints = actual.GetSpecificToys<IPointReducible>();
            // Actual counterpart of the transform list; FromObject requires exactly one entry
            // here.
            List<INTransform> actGenericXformInput = actual.GetSpecificToys<INTransform>()
                    .Except(actual.GetSpecificToys<PointToy>()).ToList();


            // Reversal comes from the planar settings and defaults to false when no typed settings
            // exist; it is applied after the switch.
            Boolean flipNormal = TypedSettings?.Planar.ReverseDirection ?? false;
            // Starting plane; FitToPoints passes it to the fit factory and fills it with Set, and
            // the other branches replace it outright.
            BoundedPlane boundedPlane = new BoundedPlane();

            // Auto never arrives here because PickComputationMethod always resolves it to a
            // concrete method or to Unknown, which was rejected above.
            switch (constructionMethod)
            {
                case ConstructionMethod.FitToPoints:
                    {
                        flipNormal = false;  // never for fit, to be safe
                        // The fit type is chosen from the plane instance; a null fit ends the
                        // build without a reason text.
                        GeometryFit fit = GeometryFit.MakeProperFitType(boundedPlane);
                        if (fit == null)
                        {
                            return false;
                        }

                        List<GDTMeasurement> fitRelatedData;
                        Double fitDataMaxDev;
                        String fitDataMaxDevDescription;
                        // A reference nominal is fitted only when there are at least as many
                        // nominal points as actual points. For example, 4 nominal and 4 actual
                        // points tries it, while 0 nominal and 5 actual points skips it.
                        if (nomPointsToys.Count >= actPointsToys.Count)
                        {
                            GeometryFit fitReference = GeometryFit.MakeProperFitType(boundedPlane);
                            GeometryFitHelper.PushDataIntoFit(nomPointsToys, fitReference);
                            var refRun = fitReference.GuessAndRunFit();
                            if (refRun)
                            {
                                // When the fit returns no results, 10 is used in place of the
                                // maximum residual; the nominal is kept only when that value is
                                // within FitComputedNominalTolerance.
                                var refInvalid = fitReference.GetFitResults()?.Max ?? 10;
                                if (refInvalid <= FitComputedNominalTolerance)
                                {
                                    // Turns the reference fit into a bounded plane whose extent is
                                    // the fitted points' bounding box in the plane frame, centered
                                    // on those bounds.
                                    BoundedPlane boundedPlaneReference = (BoundedPlane)fitReference.GetGeometryFromParams();
                                    boundedPlaneReference.BoundingXYPointsInPlaneFrame = ((PlaneFit)fitReference).GetBoundingPoints();
                                    boundedPlaneReference.CenterPlaneWithinBoundingPoints();
                                    // lastComputedNominal is assigned only here, so when the
                                    // reference fit is skipped or rejected, whatever value it
                                    // already held remains.
                                    lastComputedNominal = new PlaneToy { BoundedPlaneGeom = boundedPlaneReference };
                                }
                            }
                        }

                        // The bounding points and the desired fit type below need the PlaneFit
                        // API, so any other fit type is refused.
                        PlaneFit actualFit = fit as PlaneFit;
                        if (actualFit == null)
                        {
                            return false;
                        }

                        // Data, planar settings and algorithm choice must all be pushed into the
                        // fit before GuessAndRunFit runs.
                        GeometryFitHelper.PushDataIntoFit(actPointsToys, fit);
                        GeometryFitHelper.PushPlanarSettingsIntoFit(TypedSettings.Planar, fit as PlaneFit);
                        actualFit.desiredFitType = TypedSettings.DesiredFitAlgorithm;

                        // A false result means the fit did not run on enough data, and the build
                        // reports Insufficient_Data.
                        Boolean ranNonTrivial = fit.GuessAndRunFit();
                        if (ranNonTrivial == false)
                        {
                            construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                            return false;
                        }

                        // Copies the fitted plane into boundedPlane, then bounds it by the fitted
                        // points and centers its origin within those bounds.
                        boundedPlane.Set(fit.GetGeometryFromParams() as Plane);
                        boundedPlane.BoundingXYPointsInPlaneFrame = ((PlaneFit)fit).GetBoundingPoints();
                        boundedPlane.CenterPlaneWithinBoundingPoints();

                        // Makes the nominal normal agree with the actual one. For example, a
                        // nominal (0,0,1) and an actual (0,0,-1) give a dot product of -1, so the
                        // nominal is reversed. This can also act on a nominal kept from an earlier
                        // build.
                        BoundedPlane nominalPlane = lastComputedNominal?.GetGeometry() as BoundedPlane;
                        if (nominalPlane != null)
                        {
                            var referenceDirection = nominalPlane.GetDirection();
                            Double d = referenceDirection.Dot(boundedPlane.GetDirection());
                            if (d < 0)
                            {
                                nominalPlane.ReverseNormalDirection();
                            }
                        }

                        // Fit results and the per-point error set are kept on the construction for
                        // later reporting.
                        construction.LastFitResults = fit.GetFitResults();
                        construction.LastErrorSet = GeometryFitHelper.GetErrorSet(fit);
                        // Each fit point becomes a GDT measurement carrying its position, probing
                        // direction and offset, the input the flatness evaluation needs.
                        fitRelatedData = fit.points.Select(fitPt => new GDTMeasurement(fitPt.pt, fitPt.probingDir, fitPt.offset)).ToList();
                        fitDataMaxDev = 0.0;
                        fitDataMaxDevDescription = "";
                        // When the evaluation succeeds, fitDataMaxDev holds the flatness and is
                        // stored for GetLastFormCheckResult; on failure the description is logged
                        // and lastFlatness stays null.
                        if (ProviderStubHub.GDTAnalysis.EvaluateSimpleFormCheck(GDTSimpleFormCheckType.Flatness,
                                fitRelatedData,
                                boundedPlane,
                                units,
                                building.SettingsBucket.GDTEvaluationMethod,
                                ref fitDataMaxDev,
                                ref fitDataMaxDevDescription))
                        {
                            lastFlatness = fitDataMaxDev;
                        }
                        else
                        {
                            logger.Warn($"PlaneBehavior: Flatness check failed: {fitDataMaxDevDescription}");
                        }

                        // Coverage is written to the log and not used further here.
                        logger.Info($"Plane COVERAGE = {fit.GetCoverageFactor()}");

                        // Hands the fitted points to the parent construction, which may build its
                        // vector group from them.
                        parentConstruction.MakeVectorGroupForFitToPointsIfNeeded(fit.points);
                        break;
                    }

                case ConstructionMethod.PlanePlaneBisector:
                    {
                        // The nominal bisector is computed only from exactly two nominal planes;
                        // otherwise this step is skipped.
                        if (nomPlanes.Count == 2 &&
                            PlaneFactory.MakePlane(nomPlanes[0].BoundedPlaneGeom,
                                         nomPlanes[1].BoundedPlaneGeom,
                                         TypedSettings.OppositeBisectorPlane,
                                         out var computedPlane,
                            out _))
                        {
                            lastComputedNominal = new PlaneToy { BoundedPlaneGeom = computedPlane };
                        }

                        // Exactly two actual planes are required, no more and no fewer.
                        if (actPlanes.Count != 2)
                        {
                            construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Requires_2_planes);
                            return false;
                        }

                        // The out argument replaces boundedPlane; if the planes cannot be
                        // bisected, the build fails without a reason text.
                        if (PlaneFactory.MakePlane(actPlanes[0].BoundedPlaneGeom,
                                                  actPlanes[1].BoundedPlaneGeom,
                                                  TypedSettings.OppositeBisectorPlane,
                                                  out boundedPlane,
                            out _) == false)
                        {
                            return false;
                        }

                        break;
                    }

                case ConstructionMethod.OffsetPlane:
                    {
                        // With exactly one nominal plane, builds a new bounded plane from it and
                        // moves its frame along its own Z axis. For example, an offset of 2.5
                        // moves the origin 2.5 units along the normal, and 0 leaves it in place.
                        if (nomPlanes.Count == 1)
                        {
                            BoundedPlane computedBoundedPlane = new BoundedPlane(nomPlanes.First().BoundedPlaneGeom);
                            if (TypedSettings.PlaneOffset != 0)
                            {
                                computedBoundedPlane.Frame.ShiftTranslationAlongZAxis(TypedSettings.PlaneOffset);
                            }
                            lastComputedNominal = new PlaneToy { BoundedPlaneGeom = computedBoundedPlane };
                        }

                        // The actual side needs exactly one plane.
                        if (actPlanes.Count != 1)
                        {
                            construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_plane);
                            return false;
                        }

                        // The same shift is applied to the actual plane, so nominal and actual
                        // stay offset by an equal amount.
                        boundedPlane = new BoundedPlane(actPlanes.First().BoundedPlaneGeom);
                        if (TypedSettings.PlaneOffset != 0)
                        {
                            boundedPlane.Frame.ShiftTranslationAlongZAxis(TypedSettings.PlaneOffset);
                        }

                        break;
                    }

                case ConstructionMethod.FromObject:
                    {
                        // A nominal is derived only when exactly one nominal input carries a
                        // transform.
                        if (nomGenericXformInput.Count == 1)
                        {
                            NTransform nomXform = nomGenericXformInput.First().Transform;
                            // A null nominal transform ends the whole build, even though the
                            // nominal step is otherwise optional.
                            if (nomXform == null)
                            {
                                return false;
                            }
                            BoundedPlane computedBoundedPlane = null;
                            // Clone plane target into nominal plane if target is a plane
                            if (nomGenericXformInput.First() is PlaneToy nomPlaneToy)
                            {
                                // A plane input keeps its own bounded geometry.
                                computedBoundedPlane = new BoundedPlane(nomPlaneToy.BoundedPlaneGeom);
                            }
                            else
                            {
                                // Any other object yields a plane whose frame is a copy of the
                                // object's transform.
                                computedBoundedPlane = new BoundedPlane()
                                {
                                    Frame = nomXform.MakeCopy()
                                };
                                // When the source geometry reports a size, the plane is bounded as
                                // a square of that size; for example, a size of 40 gives bounds of
                                // 40 by 40.
                                double? size = (nomGenericXformInput.First() as PhysicalToy)?.GetGeometry()?.GetSize();
                                if (size.HasValue)
                                {
                                    computedBoundedPlane.SetBoundingPoints(size.Value, size.Value);
                                }
                            }
                            lastComputedNominal = new PlaneToy { BoundedPlaneGeom = computedBoundedPlane };
                        }

                        // The actual side needs exactly one transform-bearing input that is not a
                        // point toy.
                        if (actGenericXformInput.Count != 1)
                        {
                            construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_object);
                            return false;
                        }

                        // A null transform ends the build without a reason text.
                        NTransform actXform = actGenericXformInput.First().Transform;
                        if (actXform == null)
                        {
                            return false;
                        }
                        // Clone transform if target is not a plane
                        if (actGenericXformInput.First() is PlaneToy actPlaneToy)
                        {
                            // As on the nominal side, a plane keeps its own geometry and any other
                            // object contributes its frame and, when available, a square size.
                            boundedPlane = new BoundedPlane(actPlaneToy.BoundedPlaneGeom);
                        }
                        else
                        {
                            boundedPlane = new BoundedPlane()
                            {
                                Frame = actXform.MakeCopy()
                            };
                            double? size = (actGenericXformInput.First() as PhysicalToy)?.GetGeometry()?.GetSize();
                            if (size.HasValue)
                            {
                                boundedPlane.SetBoundingPoints(size.Value, size.Value);
                            }
                        }
                        break;
                    }

                case ConstructionMethod.PointAndDirection:
                    {
                        // The nominal point-and-direction plane is attempted only when both a
                        // nominal direction and a nominal point exist.
                        if (nomDirs.Count >= 1 && nomPoints.Count >= 1)
                        {
                            var origin = nomPoints[0].GetReduciblePoint();
                            var dir = nomDirs[0].GetDirection();
                            // When the first point and the first direction are the same object,
                            // that single object is not used on its own; the two-item rule below
                            // must supply both values.
                            if (ReferenceEquals(nomPoints[0], nomDirs[0]))
                            {
                                dir = null;
                                origin = null;
                            }

                            // With exactly two items that are both directions and points, the
                            // first supplies the origin and the second supplies the normal.
                            List<IPointReducible> nomDualPoints = nomDirs.OfType<IPointReducible>().ToList();
                            if (nomDualPoints.Count == 2)
                            {
                                origin = nomDualPoints[0].GetReduciblePoint();
                                dir = (nomDualPoints[1] as IDirection)?.GetDirection();
                            }

                            // The nominal is stored only when both an origin and a direction were
                            // found.
                            if (origin != null && dir != null)
                            {
                                var computedPlane = new PlaneToy();
                                computedPlane.BoundedPlaneGeom.Frame.SetOriginAndZAxis(origin, dir);
                                lastComputedNominal = computedPlane;
                            }
                        }

                        // The actual side follows the same rules, but any missing origin,
                        // direction or input makes the build fail without a reason text.
                        if (actDirs.Count >= 1 && actPoints.Count >= 1)
                        {
                            var origin = actPoints.First().GetReduciblePoint();
                            var dir = actDirs.First().GetDirection();
                            if (ReferenceEquals(actPoints.First(), actDirs.First()))
                            {
                                dir = null;
                                origin = null;
                            }

                            List<IPointReducible> actDualPoints = actDirs.OfType<IPointReducible>().ToList();
                            if (actDualPoints.Count == 2)
                            {
                                origin = actDualPoints[0].GetReduciblePoint();
                                dir = (actDualPoints[1] as IDirection)?.GetDirection();
                            }

                            if (origin != null && dir != null)
                            {
                                boundedPlane = new BoundedPlane();
                                // The frame's Z axis becomes the plane normal and the point
                                // becomes its origin.
                                boundedPlane.Frame.SetOriginAndZAxis(origin, dir);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                        break;
                    }

                case ConstructionMethod.ExtractFromCloud:
                    {
                        // A license that blocks cloud operations stops this method before any
                        // cloud is read.
                        if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
                        {
                            construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.License_does_not_include_cloud_operations);
                            return false;
                        }

                        logger.Info("Extracting plane from clouds....");
                        // The total timer covers the whole extraction, and the sub-timer is
                        // restarted between the stages it logs.
                        Stopwatch totalExtraction = Stopwatch.StartNew();
                        Stopwatch subTime = Stopwatch.StartNew();

                        // Extraction needs a plane to guide it, taken from the filter geometry or
                        // the nominal; without one there is nothing to search around.
                        PlaneToy mop = construction.GetFilterGeometryOrNominal() as PlaneToy;
                        if (mop == null)
                        {
                            construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_nominal_geometry);
                            return false;
                        }
                        BoundedPlane nominalPlane = mop.BoundedPlaneGeom;

                        // Only the clouds selected for extraction are used; an empty selection
                        // fails with Missing_cloud_data.
                        List<CloudToy> actualClouds = Construction.PickCloudsForExtraction(inputToys).ToList();
                        if (!actualClouds.Any())
                        {
                            construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_cloud_data);
                            return false;
                        }

                        PlaneExtraction planeExtraction = new PlaneExtraction(nominalPlane);
                        // Cloud extraction settings, when present, tune the extractor before it
                        // defines its search box.
                        TypedSettings?.CloudExtractionSettings?.ApplyToExtractionClassParameters(planeExtraction);

                        // find cloud points
                        BoundingBox boundBoxWorld = planeExtraction.GetBoundingBoxInWorld();
                        // A null world box means no search region could be formed, and the build
                        // fails without a reason text.
                        if (null == boundBoxWorld)
                        {
                            return false;
                        }

                        // A thread-safe list is used because several clouds add points to it at
                        // once; the order of points therefore depends on thread timing.
                        GarsaliaThreadSafeList<NPoint> localPoints = new GarsaliaThreadSafeList<NPoint>();
                        // Caps the number of clouds processed in parallel at the configured
                        // computation thread count.
                        var options = new ParallelOptions
                        {
                            MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads()
                        };

                        Parallel.ForEach(actualClouds, options,
                            cloudToy => { localPoints.AddRange(cloudToy.GetPointsInBoundingBox(boundBoxWorld)); });

                        logger.Debug($"  Cloud Spatial GetInBox {subTime.Elapsed}");
                        subTime.Restart();

                        // Only points inside the box reach the extractor; a false result from it
                        // is reported as Insufficient_Data.
                        planeExtraction.SetData(localPoints);
                        if (!planeExtraction.ExtractGeometry())
                        {
                            construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                            return false;
                        }

                        logger.Debug($"  Extraction {subTime.Elapsed}");
                        subTime.Restart();

                        // The extracted world geometry is cast directly to BoundedPlane and
                        // becomes the actual plane.
                        boundedPlane = (BoundedPlane)planeExtraction.extractedGeometryInWorld;
                        construction.LastFitResults = planeExtraction.extractionResults;
                        construction.LastErrorSet = GeometryFitHelper.GetErrorSet(planeExtraction.extractionFitErrors);

                        // Set here from the clouds; the later check after the switch fills it only
                        // when it is still null.
                        construction.SoleInputInstrument = MetrologyBuildingToy.GetSoleInstrument(actualClouds);
                        // The extraction cloud is reused, emptied and refilled with the points the
                        // extraction kept, so it shows only this run's points.
                        CloudToy featureExtractionCloud = construction.GetFeatureExtractionCloudOrAdd();
                        featureExtractionCloud.Clear();
                        featureExtractionCloud.AddPoints(planeExtraction.extractionPointsInWorld);
                        // The points intended for GDT go to the typed construction when there is
                        // one.
                        TypedConstruction?.SetExtractionPointsForGDT(planeExtraction.extractionPointsInWorldForGDT);

                        logger.Info($"Plane result: {construction.LastFitResults}, TOTAL TIME: {totalExtraction.Elapsed}");
                    }

                    break;
                // Fits a plane straight to cloud points without a guiding nominal; in Auto mode
                // this is chosen when clouds are present but no filter or nominal geometry exists.
                case ConstructionMethod.FitToCloud:
                    {
                        if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
                        {
                            construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.License_does_not_include_cloud_operations);
                            return false;
                        }

                        // Sigma tolerance for outlier rejection and the cap on how many cloud
                        // points enter the fit.
                        Double tolerance = TypedSettings.FitToCloudSettings.OutlierSigmaTolerance;
                        Int32 maxPointsToFit = TypedSettings.FitToCloudSettings.MaxPointsToFit;

                        List<CloudToy> actualClouds = Construction.PickCloudsForExtraction(inputToys).ToList();
                        if (!actualClouds.Any())
                        {
                            construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_cloud_data);
                            return false;
                        }

                        PlaneFit fit = new PlaneFit();
                        // Points are clipped and limited to at most maxPointsToFit before fitting.
                        List<NPoint> rawPointsForFit = CloudDataHelper.GetLimitedNumberOfClippedCloudPoints(actualClouds, maxPointsToFit);
                        // The reverse of the average scan direction is given to the fit as the
                        // preferred normal. Clouds without a direction are skipped, and with none
                        // left no preference is set.
                        List<NUnitVector> dirs = actualClouds.Select(cloudToy => cloudToy.GetAverageScanFrameDirection()).Where(dir => dir != null).ToList();
                        NUnitVector avgDir = dirs.Count < 1 ? null : dirs.Avg().ToUnitVector();
                        if (avgDir != null)
                        {
                            fit.SetDesiredPlaneDirection(avgDir.GetReverse().ToUnitVector());
                        }

                        // Cloud points enter the fit with positions only, without probing
                        // directions or offsets.
                        foreach (NPoint nPt in rawPointsForFit)
                        {
                            fit.points.Add(new FitPoint { pt = nPt.GetNVector() });
                        }

                        if (!fit.GuessAndRunFit())
                        {
                            construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                            return false;
                        }

                        // After the first fit, outliers beyond the sigma tolerance are removed,
                        // and the fit is run again only if at least one point was rejected.
                        Int32 countRem = fit.RemoveOutliers(tolerance);
                        if (countRem > 0)
                        {
                            logger.Debug($"Fit cloud Plane - rejected {countRem}");
                            if (!fit.RunFit())
                            {
                                construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                                return false;
                            }
                        }
                        // Unlike FitToPoints, the plane is bounded but not centered within its
                        // bounding points, and no flatness is computed here.
                        boundedPlane.Set(fit.GetGeometryFromParams() as Plane);
                        boundedPlane.BoundingXYPointsInPlaneFrame = fit.GetBoundingPoints();
                        construction.LastFitResults = fit.GetFitResults();
                        construction.LastErrorSet = GeometryFitHelper.GetErrorSet(fit);
                        parentConstruction.MakeVectorGroupForFitToPointsIfNeeded(fit.points);
                    }
                    break;
            }

            // The settings-driven reversal affects every method except FitToPoints, which forced
            // flipNormal to false.
            if (flipNormal)
            {
                boundedPlane.ReverseNormalDirection();
            }
            // The method is recorded only once a plane has been produced, so early returns keep
            // Unknown.
            LastConstructionMethod = constructionMethod;

            // When the construction's actual toy is not a PlaneToy, the plane is not stored, yet
            // the build still returns true.
            PlaneToy actualToy = construction.GetActualPhysicalToyOrAdd() as PlaneToy;
            if (actualToy != null)
            {
                actualToy.BoundedPlaneGeom = boundedPlane;
                actualToy.Name = construction.Name + " " + Strings.Actual;
                // Falls back to the instrument shared by the actual inputs when cloud extraction
                // has not already set one.
                if (construction.SoleInputInstrument == null)
                {
                    construction.SoleInputInstrument =
                        MetrologyBuildingToy.GetSoleInstrument(actual.OfType<PhysicalToy>());
                }
            }
            return true;
        }

        /// <summary>
        /// An explicit choice wins regardless of the inputs. Otherwise clouds decide first, then a
        /// method inferred from nominal inputs, then one inferred from actual inputs, with
        /// FitToPoints as the default. For example, nominal inputs of two planes select
        /// PlanePlaneBisector even when the actual inputs alone would suggest FitToPoints.
        /// </summary>
        private ConstructionMethod PickComputationMethod(List<Toy> inputToys)
        {
            if (DesiredConstructionMethod != ConstructionMethod.Auto)
            {
                return DesiredConstructionMethod;
            }

            if (IsCloudExtractionIndicatedByInput(inputToys))
            {
                // Cloud input with filter or nominal geometry means extraction around it; without
                // one, a direct cloud fit is used.
                return parentConstruction.GetFilterGeometryOrNominal() == null
                    ? ConstructionMethod.FitToCloud
                    : ConstructionMethod.ExtractFromCloud;
            }

            (List<PhysicalToy> nominalSources, List<PhysicalToy> actualSources) = DataExtractionHelpers.GetNominalAndActualToys(inputToys);

            ConstructionMethod nominalResult = PickPlaneConstructionMethod(nominalSources);
            ConstructionMethod actualResult = PickPlaneConstructionMethod(actualSources);

            // FitToPoints is the answer when neither side matches any rule, including when there
            // are no inputs at all.
            ConstructionMethod result = ConstructionMethod.FitToPoints;
            if (nominalResult != ConstructionMethod.Unknown)
            {
                result = nominalResult;
            }
            else if (actualResult != ConstructionMethod.Unknown)
            {
                result = actualResult;
            }
            return result;
        }

        /// <summary>
        /// Checks rules in this order: three or more points give FitToPoints; exactly two planes
        /// and no points give PlanePlaneBisector; a single input that carries a transform and is
        /// not a point toy gives FromObject; at least one point and one direction give
        /// PointAndDirection. Anything else is Unknown. For example, 2 points and 1 direction give
        /// PointAndDirection, while 3 points and a direction give FitToPoints. OffsetPlane and the
        /// cloud methods are never returned here.
        /// </summary>
        private static ConstructionMethod PickPlaneConstructionMethod(List<PhysicalToy> inputToys)
        {
            ConstructionMethod constructionMethod = ConstructionMethod.Unknown;

            List<IDirection> dirs = inputToys.GetSpecificToys<IDirection>();
            List<PointToy> pointList = DataExtractionHelpers.ExtractPointsOrReduciblePoints(inputToys.OfType<Toy>().ToList());
            List<PlaneToy> nomPlanes = inputToys.GetSpecificToys<PlaneToy>() ?? null;
            List<INTransform> nomGenericXformInput = inputToys
                .GetSpecificToys<INTransform>()
                .Except(inputToys.GetSpecificToys<PointToy>()).ToList();

            // Points include items reducible to points, so they count toward the threshold of
            // three.
            if ((pointList?.Count ?? 0) >= 3)
            {
                constructionMethod = ConstructionMethod.FitToPoints;
            }
            else if ((nomPlanes?.Count ?? 0) == 2 &&
                (pointList == null ||
                pointList.Count == 0))
            {
                constructionMethod = ConstructionMethod.PlanePlaneBisector;
            }
            else if (nomGenericXformInput.Count == 1 && inputToys.Count == 1)
            {
                constructionMethod = ConstructionMethod.FromObject;
            }
            else if ((pointList?.Count ?? 0) >= 1 && (dirs?.Count ?? 0) >= 1)
            {
                constructionMethod = ConstructionMethod.PointAndDirection;
            }

            return constructionMethod;
        }

        /// <summary>
        /// Delegates to the shared worker in the base class.
        /// </summary>
        public override bool AutoExtractNearbyNominal(GeometryBase actualGeom)
        {
            return AutoExtractNearbyNominalWorker(actualGeom);
        }

        /// <summary>
        /// Extends the base criteria with center X, Y and Z, the angle between, flatness, and
        /// center r and theta, then adds the max fit error if needed. Without a parent construction
        /// it logs an error and returns null.
        /// </summary>
        public override CriteriaSet GetCriteriaSetInFrame(NTransform frameOfReference)
        {
            if (parentConstruction == null)
            {
                logger.Error("GetCriteriaSetInFrame - parent constructon not set!!");
                return null;
            }

            CriteriaSet retval = base.GetCriteriaSetInFrame(frameOfReference);
            if (retval == null)
            {
                // A null base result still yields a set, so the plane criteria below are always
                // added.
                retval = new CriteriaSet();
            }

            NVector nomOrigin = null;
            NVector actOrigin = null;

            {
                // The nominal may be the explicit nominal or a computed nominal such as
                // lastComputedNominal.
                PhysicalToy nomPhys = parentConstruction.GetNominalOrComputedNominal();
                PhysicalToy actPhys = parentConstruction.GetActualPhysicalToy();
                CriteriaCoordinate criteriaCoordinate = new CriteriaCoordinate();

                // Only a valid side contributes its position to the coordinate, so an invalid or
                // missing side leaves that value unset.
                if (nomPhys != null)
                {
                    if (nomPhys.Valid)
                    {
                        nomOrigin = nomPhys.GetNVector();
                        criteriaCoordinate.Nominal = nomOrigin;
                    }
                }

                if (actPhys != null)
                {
                    if (actPhys.Valid)
                    {
                        actOrigin = actPhys.GetNVector();
                        criteriaCoordinate.Actual = actOrigin;
                    }
                }

                criteriaCoordinate.ComputeDelta();
                // Splits the coordinate into per-axis and magnitude criteria expressed in the
                // given frame of reference.
                criteriaCoordinate.GetComponentCriteriaInFrame(frameOfReference, out CriteriaLength critX, out CriteriaLength critY,
                    out CriteriaLength critZ, out CriteriaLength critMag);



                // Cartesian
                {
                    // Localized names and tags for the center coordinates; the tags are what
                    // tolerance items match against.
                    critX.Name = Strings.Center + " " + Strings.X;
                    critY.Name = Strings.Center + " " + Strings.Y;
                    critZ.Name = Strings.Center + " " + Strings.Z;
                    critX.Tag = Criteria.Type.OriginX;
                    critY.Tag = Criteria.Type.OriginY;
                    critZ.Tag = Criteria.Type.OriginZ;
                }

                // Radius
                {
                    // The magnitude is labeled as a distance and tagged OriginMag.
                    critMag.Name = Strings.Distance;
                    critMag.Tag = Criteria.Type.OriginMag;
                }


                // Cartesian
                {
                    retval.Items.Add(critX);
                    retval.Items.Add(critY);
                    retval.Items.Add(critZ);
                }

                // Angle Between - Place this after the points because it sorts better in the UI
                {
                    // The nominal angle is 0. The actual angle is filled only when both sides are
                    // valid directions; otherwise the criterion is added carrying only its
                    // nominal.
                    var critAngleBetween = new CriteriaAngle { Name = Strings.Angle_Between, Tag = Criteria.Type.AngleBetween, Nominal = 0 };
                    if (nomPhys is IDirection nomD && actPhys is IDirection actD && nomPhys.Valid && actPhys.Valid)
                    {
                        var nomDir = nomD.GetDirection();
                        var actDir = actD.GetDirection();
                        critAngleBetween.Actual = nomDir.AngleBetweenIgnoreSign(actDir);
                        critAngleBetween.ComputeDelta();
                    }
                    retval.Items.Add(critAngleBetween);
                }

                // Flatness
                {
                    // Flatness also has a nominal of 0, and its actual value is the one kept by
                    // the last BuildIt; when none exists, only the nominal is reported.
                    var flat = new CriteriaLength { Name = Strings.Flatness, Tag = Criteria.Type.Flatness, Nominal = 0 };
                    if (lastFlatness != null)
                    {
                        flat.Actual = lastFlatness;
                        flat.ComputeDelta();
                    }
                    retval.Items.Add(flat);
                }

                // Cylindrical
                {
                    // Cylindrical radius and angle of the center in the same frame; the two
                    // trailing outputs are ignored.
                    criteriaCoordinate.GetComponentCriteriaCylindricInFrame(frameOfReference, out CriteriaLength critR, out CriteriaAngle critTheta,
                        out _, out _);
                    critTheta.UnwrapAngles(false);
                    critR.Name = Strings.Center + " " + Strings.r;
                    critR.Tag = Criteria.Type.OriginR;
                    critTheta.Name = Strings.Center + " " + Strings.theta;
                    critTheta.Tag = Criteria.Type.OriginTheta;
                    retval.Items.Add(critR);
                    retval.Items.Add(critTheta);
                }
                // Appends the max fit error criterion when the base class decides it applies.
                AddMaxFitErrorToCriteriaSetIfNeeded(retval);
            }

            return retval;
        }

        /// <summary>
        /// Adds each tolerance only when its value is above 0. For example, (0.1, 0, 0) gives
        /// Flatness and OriginR at 0.1, and (0, 0, 0) returns null rather than an empty set.
        /// </summary>
        public override ToleranceSet GenerateDefaultToleranceSet(double lengthTolerance, double angleTolerance, Double featureFitTolerance)
        {
            var toleranceSet = new ToleranceSet();
            if (lengthTolerance > 0)
            {
                // Linear
                toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.Flatness, lengthTolerance));

                // Radial
                toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginR, lengthTolerance));
            }

            if (angleTolerance > 0)
            {
                // Angle
                toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.AngleBetween, angleTolerance));

                // Cylindrical
                toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginTheta, angleTolerance));
            }

            if (featureFitTolerance > 0)
            {
                toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.MaxFitError, featureFitTolerance));
            }

            return toleranceSet.Any() ? toleranceSet : null;
        }

        public override Tuple<Double[], Double[]> GetLinearAndAngularErrors(Construction construction)
        {   // return linear err and angular err arrays:  
            // {err (1D from CAD to fit pt)} - one final linear error for Plane features
            // {AngErrYaw, AngErrPitch} - two final angular errors for plane features

            PhysicalToy nom = construction?.GetNominalOrComputedNominal();
            // Both sides must be planar, valid and, for the nominal, have a transform; otherwise
            // the result is null.
            PhysicalToy act = construction?.GetActualPhysicalToy();

            if (!(nom is IPlanar nomPlanarToy) || !(act is IPlanar actPlanarToy))
            {
                return null;
            }
            if (!nom.Valid || !act.Valid)
            {
                return null;
            }

            NTransform nomXform = nom.Transform;
            if (nomXform == null)
            {
                return null;
            }

            // Plane geometry from both sides, read through IPlanar.
            Plane nomPlaneGeom = nomPlanarToy.GetPlane();
            Plane actPlaneGeom = actPlanarToy.GetPlane();

            (Double AngErrYaw, Double AngErrPitch) =
                actPlaneGeom.GetDirection().
                GetAngularDeviationFromZAxisInFrame(nomXform, false);

            // The linear error is the nominal plane evaluated at the actual plane's origin.
            Double err = nomPlaneGeom.EvaluatePoint(actPlaneGeom.GetOrigin());
            return new Tuple<double[], double[]>(
                new Double[] { err },
                new Double[] { AngErrYaw, AngErrPitch });
        }

        /// <summary>
        /// Runs the base step first, then makes sure typed settings exist, converts legacy method
        /// fields for schema-0 data, and stamps the current schema.
        /// </summary>
        public override void PostDeserialize()
        {
            base.PostDeserialize();

            // Restores plane settings when loaded data lacks them or holds another type, because
            // BuildIt reads TypedSettings members directly.
            if (TypedSettings == null)
            {
                Settings = new PlaneBehaviorSettings();
            }

            if (_schema < 1)
            {
                // Copy from legacy approach to new code approach.
                ConvertLegacyConstructionMethodToNonLegacy(desiredConstructionMethod, lastConstructionMethod, true);
            }
            // Stamping the schema keeps a second call or a later save from converting the legacy
            // fields again.
            _schema = FileSchema;
        }

        /// <summary>
        /// Adds the GDT check kinds a plane supports to whatever the base class allows.
        /// </summary>
        public override List<Type> ValidGdtCheckTypesForBehavior()
        {
            List<Type> toyInputs = base.ValidGdtCheckTypesForBehavior();
            toyInputs.Add(typeof(GDTCheckStraightnessToy));
            toyInputs.Add(typeof(GDTCheckFlatnessToy));
            toyInputs.Add(typeof(GDTCheckPerpendicularityToy));
            toyInputs.Add(typeof(GDTCheckParallelismToy));
            toyInputs.Add(typeof(GDTCheckAngularityToy));
            toyInputs.Add(typeof(GDTCheckTruePositionToy));
            toyInputs.Add(typeof(GDTCheckCompositeTruePositionToy));
            toyInputs.Add(typeof(GDTCheckCircularRunoutToy));
            toyInputs.Add(typeof(GDTCheckTotalRunoutToy));

            return toyInputs;
        }


        /// <summary>
        /// Any plane may serve as a datum.
        /// </summary>
        public override bool CanBeDatum => true;

        #endregion Behavior Specific

    }
}
