/*
 * Builds a measured line for a construction from its input toys and, where it can, a nominal line
 * for display, then reports criteria, tolerances and errors for that line. BuildIt drives
 * everything: it gathers the construction's inputs and picks a method, either the user's chosen
 * one or, under Auto, one inferred from counts of planes, lines, points and rays in
 * PickComputationMethod and PickLineConstructionMethod. It then splits the inputs into nominal and
 * actual sets and runs one branch per method: point fitting, cloud extraction, or a LineFactory
 * construction. Each branch writes into the construction (fit results, error sets, extraction
 * cloud, sole instrument) and into lastStraightness, and the result lands in the construction's
 * actual LineToy. GetLastFormCheckResult and GetCriteriaSetInFrame read what the last BuildIt left
 * behind, so they are only current after a build. PostDeserialize upgrades legacy
 * construction-method fields when loaded data predates schema 1.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting.Geometry;
using GARSALIA.GDT;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Serializable, so its instance fields travel with saved data; _schema tells PostDeserialize
    /// whether the loaded data was written before schema 1.
    /// </summary>
    [Serializable]
    public class LineBehavior : GeometryBehavior, ISingleInputPlanable
    {
        /// <summary>
        /// Straightness from the last BuildIt, or null when that build produced none; BuildIt
        /// resets it before doing anything else, so a failed build never leaves an old value
        /// behind.
        /// </summary>
        private double? lastStraightness;

        /// <summary>
        /// Used to accurately known the version of data being deserialized.  Setting this to <1 indicates old version
        /// Increment this number any time a breaking change is made.
        /// </summary>
        [NonSerialized] private const int FileSchema = 1;

        /// <summary>
        /// Legacy enum-typed field; the only use shown here is as input to the legacy conversion in
        /// PostDeserialize when _schema is below 1.
        /// </summary>
        private LineConstructionMethod lastConstructionMethod;

        /// <summary>
        /// Deserializing data that lacks this field does not run the initializer, so _schema stays
        /// 0 there; that 0 is the "&lt; 1" signal PostDeserialize checks.
        /// </summary>
        [OptionalField(VersionAdded = 1)]
        private int _schema = FileSchema;

        /// <summary>
        /// Legacy method enum, kept so old saved fields of this type can still be read and
        /// converted; enum values are stored as their integers, so reordering or inserting members
        /// would change what old data reads as.
        /// </summary>
        enum LineConstructionMethod
        {
            Unknown, Auto, FitToPoints, PlanePlaneIntersection, LineProjectedToPlane, MutualPerpendicular,
            BetweenPointAndLine, BetweenPointAndIPlanar, FromObjectAxis, LineLineBisector, ParallelThroughPoint
        }

        /// <summary>
        /// Backs SelectableConstructionMethods; the same static set instance is handed to every
        /// caller, and unlike the legacy enum it includes ExtractFromCloud.
        /// </summary>
        [NonSerialized] static readonly HashSet<ConstructionMethod> AvailableConstructionMethods = new HashSet<ConstructionMethod>()
            {
                ConstructionMethod.Auto,
                ConstructionMethod.FitToPoints,
                ConstructionMethod.ExtractFromCloud,
                ConstructionMethod.PlanePlaneIntersection,
                ConstructionMethod.LineProjectedToPlane,
                ConstructionMethod.MutualPerpendicular,
                ConstructionMethod.BetweenPointAndLine,
                ConstructionMethod.BetweenPointAndIPlanar,
                ConstructionMethod.FromObjectAxis,
                ConstructionMethod.LineLineBisector,
                ConstructionMethod.ParallelThroughPoint
            };

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("LineBehavior");

        /// <summary>
        /// Legacy field defaulting to Auto; shown here only as input to the legacy conversion in
        /// PostDeserialize.
        /// </summary>
        private LineConstructionMethod desiredConstructionMethod = LineConstructionMethod.Auto;

        /// <summary>
        /// Yields null when Settings is not a LineBehaviorSettings; BuildIt reads TypedSettings
        /// without null checks in several places, so the constructor and PostDeserialize both make
        /// sure Settings is of this type.
        /// </summary>
        public LineBehaviorSettings TypedSettings => Settings as LineBehaviorSettings;

        public LineBehavior()
        {
            Settings = new LineBehaviorSettings();
        }

        /// <summary>
        /// Targets are only usable by Auto and FitToPoints, the two methods that can consume points
        /// directly.
        /// </summary>
        public override bool CanUseTargets => (DesiredConstructionMethod == ConstructionMethod.Auto || DesiredConstructionMethod == ConstructionMethod.FitToPoints);
        public override bool CanUseClouds => false;

        public override HashSet<ConstructionMethod> SelectableConstructionMethods => AvailableConstructionMethods;

        /// <summary>
        /// Copies settings only from another LineBehavior; any other object, or null, returns false
        /// and changes nothing. Once the source has settings it returns true.
        /// </summary>
        public override bool SetSettings(object sourceBehavior)
        {
            ConstructionBehaviorSettings newSettings = (sourceBehavior as LineBehavior)?.Settings;
            if (newSettings == null)
                return false;

            TypedSettings?.Set(newSettings);

            return true;
        }

        /// <summary>
        /// The toy type made here matches what BuildIt expects when it stores its result in the
        /// construction's actual toy as a LineToy.
        /// </summary>
        public override MetrologyBuildingToy MakeToy()
        {
            return new LineToy();
        }

        public override string DescriptiveName => Strings.Line;

        /// <summary>
        /// Reports the straightness stored by the last BuildIt, or null if none was computed; for
        /// example, a two-point fit whose form check fails still reports (0, Straightness).
        /// </summary>
        public override (double Value, GDTSimpleFormCheckType Type)? GetLastFormCheckResult()
        {
            if (!lastStraightness.HasValue)
                return null;
            return (lastStraightness.Value, GDTSimpleFormCheckType.Straightness);
        }

        /// <summary>
        /// Every failure path returns false, and most of them set ReasonComputationIsInvalid first.
        /// On success the line is optionally reversed, LastConstructionMethod is recorded, and the
        /// actual LineToy receives the geometry. lastComputedNominal is only replaced when a
        /// nominal line can be built, so a build that cannot make one keeps the previous value.
        /// </summary>
        public override bool BuildIt(InputBucket data, Construction construction, List<SpawnedChange> spawnedChanges)
        {
            // Reset before any early return, so a build that fails reports Unknown and no
            // straightness.
            LastConstructionMethod = ConstructionMethod.Unknown;
            lastStraightness = null;

            // The building supplies the GDT evaluation method used in the straightness checks, and
            // its units come through the construction.
            if (construction.GetMetrologyBuilding() is not MetrologyBuilding building)
                return false;

            var buildingUnits = construction.GetBuildingUnits();
            if (buildingUnits == null)
                return false;

            List<Toy> originalInputToys;
            // Child toys are read while holding a lock on the construction object, so other code
            // that locks the same object cannot run alongside this read.
            lock (construction)
            {
                originalInputToys = data.GetChildToysAndDrillContainers();
            }

            // Invalid inputs stop the build before a method is chosen.
            if (CheckForInvalidConstructionInputs(originalInputToys))
            {
                construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_inputs);
                return false;
            }

            // Returns the user's method unless it is Auto, in which case it is inferred from the
            // inputs.
            ConstructionMethod computationMethod = PickComputationMethod(originalInputToys);

            // determine computation method
            if (computationMethod == ConstructionMethod.Unknown)
            {
                construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Could_not_determine_computation_method);
                return false;
            }

            // Both lists are recast to List<Toy> because the helpers below take Toy lists.
            var (nominalToys, actualToys) = DataExtractionHelpers.GetNominalAndActualToys(originalInputToys);
            var inputsNominal = nominalToys.OfType<Toy>().ToList();
            var inputsActual = actualToys.OfType<Toy>().ToList();

            // nominal set up
            if (data.AreAnyPhysicalInputsInvalid(inputsNominal))
                inputsNominal.Clear();
            var validPlanesNominal = inputsNominal.GetSpecificToys<PlaneToy>();
            var validPlanarNominal = inputsNominal.GetSpecificToys<IPlanar>();
            var validLinesNominal = inputsNominal.GetSpecificToys<LineToy>();
            var validPlanesAndPointsNominal = inputsNominal.GetSpecificToys<IPointReducible>();
            var validPointsNominal = DataExtractionHelpers.ExtractPointsOrReduciblePoints(inputsNominal);
            var validRaysNominal = inputsNominal.GetSpecificToys<IRay>();
            var validLinearNominal = inputsNominal.GetSpecificToys<IDirection>();

            // actual setup
            if (data.AreAnyPhysicalInputsInvalid(inputsActual))
                inputsActual.Clear();
            // May be null; when present it serves as the projection plane for fitting and
            // extraction and as the plane for the in-plane offset shift.
            var planeActual = construction.GetSingleInputPlaneToy();
            var validPlanesActual = inputsActual.GetSpecificToys<PlaneToy>();
            var validPlanarActual = inputsActual.GetSpecificToys<IPlanar>();
            var validLinesActual = inputsActual.GetSpecificToys<LineToy>();
            var validPlanesAndPointsActual = inputsActual.GetSpecificToys<IPointReducible>();
            var validPointsActual = DataExtractionHelpers.ExtractPointsOrReduciblePoints(inputsActual);
            var validRaysActual = inputsActual.GetSpecificToys<IRay>();
            var validLinearActual = inputsActual.GetSpecificToys<IDirection>();

            // Placeholder that each branch replaces through an out or ref argument, except
            // FromObjectAxis, which fills it in place with Set.
            var lineGeom = new Line();

            if (computationMethod == ConstructionMethod.FitToPoints)
            {
                // A null fit type ends the build without setting a reason.
                var lineFit = GeometryFit.MakeProperFitType(lineGeom);
                if (lineFit == null)
                    return false;

                // do the nominal fit for display purposes, if possible AND we are doing a true fit to points
                if (validPointsNominal.Count >= validPointsActual.Count)
                {
                    var lineNominalFit = GeometryFit.MakeProperFitType(lineGeom);
                    validPointsNominal.PushDataIntoFit(lineNominalFit);
                    if (lineNominalFit.GuessAndRunFit() && (lineNominalFit.GetFitResults()?.Max ?? 10.0) <= FitComputedNominalTolerance)
                        lastComputedNominal = new LineToy() {LineGeom = (Line)lineNominalFit.GetGeometryFromParams()};
                }

                // The actual fit also gets the projection plane's bounded geometry when one
                // exists.
                validPointsActual.PushDataIntoFit(lineFit, planeActual?.BoundedPlaneGeom);

                if (!lineFit.GuessAndRunFit())
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                    return false;
                }

                lineGeom = (Line)lineFit.GetGeometryFromParams();

                // be sure the nominal and computed nominals are on the same side
                var lastNominal = lastComputedNominal?.GetGeometry() as Line;
                lastNominal?.FlipZAxisToMatchDesired(lineGeom.GetAxis());

                // The construction keeps these results for later reporting, including the max fit
                // error criterion.
                construction.LastFitResults = lineFit.GetFitResults();
                construction.LastErrorSet = lineFit.GetErrorSet();

                // Calculate straightness
                IEnumerable<GDTMeasurement> measurements = lineFit.points.Select(fitPt => new GDTMeasurement(fitPt.pt, fitPt.probingDir, fitPt.offset, null, null));
                var theString = "";
                double straightness = 0.0;
                // On success the value comes back through the ref argument. On failure with
                // exactly two fit points, straightness is taken as 0, since two points lie exactly
                // on a line. Any other failure only logs a warning and leaves lastStraightness
                // null.
                if (ProviderStubHub.GDTAnalysis.EvaluateSimpleFormCheck(GDTSimpleFormCheckType.Straightness, measurements, lineGeom,
                        buildingUnits, building.SettingsBucket.GDTEvaluationMethod, ref straightness, ref theString))
                {
                    lastStraightness = straightness;
                }
                else
                {
                    // if we only have two points, straightness is 0.
                    if (lineFit.points.Count == 2)
                        lastStraightness = 0;
                    else
                        logger.Warn($"LineBehavior: Straightness check failed: {theString}");
                }

                // Creates the vector group for the fitted points when the construction needs one;
                // the shift below moves that group too.
                parentConstruction.MakeVectorGroupForFitToPointsIfNeeded(lineFit.points);

                // if we have a projection plane..
                if (planeActual is not null && TypedSettings.OffsetLineInProjectionPlane)
                {
                    // ensure the actual line is shifted from nominal by the offsets..
                    var (leOffset, extentsOffset) = lineFit.GetUniqueOffsets();
                    if (extentsOffset != null && extentsOffset > 0.0)
                    {
                        // Without an average probing or approach direction there is no way to pick
                        // a side, so the line is left unshifted.
                        if (lineFit.GetAverageProbingDirectionOrApproachDirection() is NVector measurementDir)
                        {
                            // get a direction perp to the Z axis in the plane of the drilling and in the plane using the measurement direction as a guide
                            NUnitVector shiftDirection = lineGeom.GetDirection() * planeActual.GetDirection();
                            shiftDirection.ReverseToMatchDirection(measurementDir);
                            shiftDirection.Normalize();

                            // A setting can flip the chosen side after the measurement-guided
                            // choice.
                            if (TypedSettings.ReverseOffsetDirectionOfLineInProjectionPlane)
                                shiftDirection.Reverse();

                            // shift the line according to the offsets
                            var shift = shiftDirection * extentsOffset.Value;
                            // Only the frame's translation changes; the line keeps its
                            // orientation.
                            lineGeom.Frame.SetTranslation(lineGeom.Frame.GetTranslation() + shift);
                            logger.Debug($"Line shifted in plane by {(leOffset, extentsOffset)}.  Reverse = {TypedSettings.ReverseOffsetDirectionOfLineInProjectionPlane}");

                            // also shift the parent vector group to match the new center point of the line
                            var vectorGroupToy = parentConstruction.GetVectorGroup();
                            if (vectorGroupToy != null)
                            {
                                // The same translation is applied to the vector group, so it stays
                                // aligned with the shifted line.
                                NScalingTransform tx = new NTransform(shift).ToScalingTransform();
                                vectorGroupToy.TransformToy(tx);
                            }
                        }
                        else
                        {
                            logger.Debug($"Line NOT shifted - no valid measurement direction");
                        }
                    }
                }

            }
            else if (computationMethod == ConstructionMethod.ExtractFromCloud)
            {
                // check (applicable) license restrictions..
                if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.License_does_not_include_cloud_operations);
                    return false;
                }

                // get nominal
                if (construction.GetFilterGeometryOrNominal() is not LineToy lineNominal)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_nominal_geometry);
                    return false;
                }

                // get clouds
                var clouds = Construction.PickCloudsForExtraction(originalInputToys).ToList();
                // With no clouds there is nothing to extract from, so the build fails with a
                // reason.
                if (!clouds.Any())
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_cloud_data);
                    return false;
                }

                var stopWatch = Stopwatch.StartNew();

                // Extraction starts from the nominal line, optionally constrained to the
                // projection plane, and then takes the user's cloud extraction settings.
                LineExtraction lineExtraction = new LineExtraction(lineNominal.LineGeom);
                if (planeActual != null)
                    lineExtraction.projectionPlaneInWorld = planeActual.BoundedPlaneGeom;
                TypedSettings?.CloudExtractionSettings?.ApplyToExtractionClassParameters(lineExtraction);

                // Only points inside the extraction's world bounding box are pulled from each
                // cloud. Clouds are read in parallel into a thread-safe list, so the order of
                // points depends on thread timing.
                var boundBoxWorld = lineExtraction.GetBoundingBoxInWorld();
                var localPoints = new GarsaliaThreadSafeList<NPoint>();

                var options = new ParallelOptions { MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads() };

                Parallel.ForEach(clouds, options, cloudToy =>
                {
                    localPoints.AddRange(cloudToy.GetPointsInBoundingBox(boundBoxWorld));
                });
                // Parallel.ForEach returns only after every cloud has been processed, so the data
                // passed here is complete.
                lineExtraction.SetData(localPoints);

                if (!lineExtraction.ExtractGeometry())
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                    return false;
                }

                lineGeom = (Line)lineExtraction.extractedGeometryInWorld;
                construction.LastFitResults = lineExtraction.extractionResults;
                construction.LastErrorSet = lineExtraction.extractionFitErrors.GetErrorSet();
                // The instrument comes from the clouds; the fallback at the end of BuildIt only
                // fills SoleInputInstrument when it is still null.
                construction.SoleInputInstrument = MetrologyBuildingToy.GetSoleInstrument(clouds);

                // The feature extraction cloud is cleared and refilled with the new extraction
                // points, or deleted when there are none, so it never shows points from an earlier
                // extraction.
                if (lineExtraction.extractionPointsInWorld != null)
                {
                    var cloudFE = construction.GetFeatureExtractionCloudOrAdd();
                    cloudFE.Clear();
                    cloudFE.AddPoints(lineExtraction.extractionPointsInWorld);
                }
                else
                {
                    construction.DeleteFeatureExtractionCloud();
                }

                // Straightness uses the GDT point set with no probing direction and a zero offset.
                // The two-point and warning rules match the fit branch.
                if (lineExtraction.extractionPointsInWorldForGDT != null)
                {
                    // Compute straightness
                    IEnumerable<GDTMeasurement> measurements = lineExtraction.extractionPointsInWorldForGDT.Select(fitPt => new GDTMeasurement(fitPt.ToNVector(), null, 0, null, null));
                    string theString = "";
                    double straightness = 0.0;
                    if (ProviderStubHub.GDTAnalysis.EvaluateSimpleFormCheck(GDTSimpleFormCheckType.Straightness, measurements, lineGeom, buildingUnits, building.SettingsBucket.GDTEvaluationMethod,
                            ref straightness, ref theString))
                    {
                        lastStraightness = straightness;
                    }
                    else
                    {
                        // if we only have two points, straightness is 0.
                        if (lineExtraction.extractionPointsInWorldForGDT.Count == 2)
                            lastStraightness = 0;
                        else
                            logger.Warn($"LineBehavior: Straightness check failed: {theString}");
                    }
                }

                // Reports fit results and total extraction time, from stopwatch start to here.
                logger.Info($"Line result: {construction.LastFitResults}, TOTAL TIME: {stopWatch.Elapsed}");
            }
            else if (computationMethod == ConstructionMethod.PlanePlaneIntersection)
            {
                // do the nominal line for display purposes, if possible
                // don't stop if we can't compute nominal
                if (validPlanesNominal.Count == 2 && LineFactory.MakeLine(validPlanesNominal[0].BoundedPlaneGeom, validPlanesNominal[1].BoundedPlaneGeom, out Line nomLine, out _))
                {
                    // Both planes' graphical bounding points are pooled. With at least two of
                    // them, the line's ends are moved to their extrema, extending to the
                    // intersection; otherwise the line stays as MakeLine returned it.
                    var ptsNominal = new List<NVector>();
                    var plane1Pts = validPlanesNominal[0].GetGraphicalBoundingPointsInWorld();
                    if (plane1Pts != null)
                        ptsNominal.AddRange(plane1Pts);
                    var plane2Pts = validPlanesNominal[1].GetGraphicalBoundingPointsInWorld();
                    if (plane2Pts != null)
                        ptsNominal.AddRange(plane2Pts);
                    if (ptsNominal.Count >= 2)
                        nomLine.AdjustEndsToMatchExtrema(ptsNominal, extendEndsToIntersection: true);
                    lastComputedNominal = new LineToy() {LineGeom = nomLine};
                }

                // The actual needs exactly two actual planes, and its ends are trimmed the same
                // way as the nominal's.
                if (validPlanesActual.Count == 2)
                {
                    if (!LineFactory.MakeLine(validPlanesActual[0].BoundedPlaneGeom, validPlanesActual[1].BoundedPlaneGeom,
                            out lineGeom, out _))
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Intersection_not_found);
                        return false;
                    }

                    var ptsActual = new List<NVector>();
                    var plane1Pts = validPlanesActual[0].GetGraphicalBoundingPointsInWorld();
                    if (plane1Pts != null)
                        ptsActual.AddRange(plane1Pts);
                    var plane2Pts = validPlanesActual[1].GetGraphicalBoundingPointsInWorld();
                    if (plane2Pts != null)
                        ptsActual.AddRange(plane2Pts);
                    if (ptsActual.Count >= 2)
                        lineGeom.AdjustEndsToMatchExtrema(ptsActual, extendEndsToIntersection: true);
                }
                else
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Requires_2_planes);
                    return false;
                }


            }
            else if (computationMethod == ConstructionMethod.LineProjectedToPlane)
            {
                // do the nominal line for display purposes, if possible
                // don't stop if we can't compute nominal
                if (validLinesNominal.Count == 1 && validPlanesNominal.Count == 1 && LineFactory.MakeLine(validLinesNominal[0].LineGeom, validPlanesNominal[0].BoundedPlaneGeom, out Line nomLine, out _))
                {
                    lastComputedNominal = new LineToy() {LineGeom = nomLine};
                }

                // The counts are checked line first, then plane, so a missing line is reported
                // even when the plane count is also wrong. If MakeLine fails, the build returns
                // false without setting a reason.
                if (validLinesActual.Count != 1)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_line);
                    return false;
                }
                else if (validPlanesActual.Count != 1)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_plane);
                    return false;
                }
                else if (!LineFactory.MakeLine(validLinesActual[0].LineGeom, validPlanesActual[0].BoundedPlaneGeom, out lineGeom, out _))
                {
                    return false;
                }
            }
            else if (computationMethod == ConstructionMethod.MutualPerpendicular)
            {
                // do the nominal line for display purposes, if possible
                if (validRaysNominal.Count == 2 && LineFactory.MakeLine(new Line(validRaysNominal[0].GetRay()), new Line(validRaysNominal[1].GetRay()), out Line nomLine, out _))
                {
                    lastComputedNominal = new LineToy() {LineGeom = nomLine};
                }

                if (validRaysActual.Count != 2)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Requires_2_linear_objects);
                    return false;
                }
                else if (!LineFactory.MakeLine(new Line(validRaysActual[0].GetRay()),
                             new Line(validRaysActual[1].GetRay()), out lineGeom, out _))
                {
                    return false;
                }
            }
            else if (computationMethod == ConstructionMethod.BetweenPointAndLine)
            {
                // do the nominal line for display purposes, if possible
                if (validLinesNominal.Count == 1 && validPointsNominal.Count == 1 && LineFactory.MakeLine(validPointsNominal[0].Point, validLinesNominal[0].LineGeom, out Line nomLine, out _))
                {
                    lastComputedNominal = new LineToy() {LineGeom = nomLine};
                }

                if (validLinesActual.Count != 1)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_line);
                    return false;
                }
                else if (validPointsActual.Count != 1)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_point);
                    return false;
                }
                else if (!LineFactory.MakeLine(validPointsActual[0].Point, validLinesActual[0].LineGeom, out lineGeom, out _))
                {
                    return false;
                }
            }
            else if (computationMethod == ConstructionMethod.ParallelThroughPoint)
            {
                // do the nominal line for display purposes, if possible
                if (validLinesNominal.Count == 1 && validPointsNominal.Count == 1 && LineFactory.MakeLineParallelThroughPoint(validLinesNominal[0].LineGeom, validPointsNominal[0].Point, out Line nomLine, out _))
                {
                    lastComputedNominal = new LineToy() {LineGeom = nomLine};
                }

                if (validLinesActual.Count != 1)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_line);
                    return false;
                }
                else if (validPointsActual.Count != 1)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_point);
                    return false;
                }
                else if (!LineFactory.MakeLineParallelThroughPoint(validLinesActual[0].LineGeom, validPointsActual[0].Point,
                             out lineGeom, out _))
                {
                    return false;
                }
            }
            else if (computationMethod == ConstructionMethod.LineLineBisector)
            {
                // do the nominal line for display purposes, if possible
                if (validLinesNominal.Count == 2 && LineFactory.MakeLineBetweenLines(validLinesNominal[0].LineGeom, validLinesNominal[1].LineGeom, out Line nomLine, out _))
                {
                    lastComputedNominal = new LineToy() {LineGeom = nomLine};
                }

                if (validLinesActual.Count != 2)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Requires_2_lines);
                    return false;
                }
                else if (!LineFactory.MakeLineBetweenLines(validLinesActual[0].LineGeom, validLinesActual[1].LineGeom, out lineGeom, out _))
                {
                    return false;
                }
            }
            else if (computationMethod == ConstructionMethod.BetweenPointAndIPlanar)
            {
                // Receives MakeLine's message; nothing below reads it.
                string makeLineMessage = null;

                // do the nominal line for display purposes, if possible
                // don't stop if we can't compute nominal
                if (validPlanesAndPointsNominal.Count >= 1 && validPlanarNominal.Count >= 1)
                {
                    var ptNominal = validPlanesAndPointsNominal.First().GetReduciblePoint();
                    Plane planeNominal = validPlanarNominal.First().GetPlane();

                    if (validPlanesAndPointsNominal.First() == validPlanarNominal.First())
                    {
                        ptNominal = null;
                        planeNominal = null;
                    }

                    var planarAndPtReducibles = validPlanarNominal.OfType<IPointReducible>().ToList();
                    if (planarAndPtReducibles.Count == 2)
                    {
                        ptNominal = planarAndPtReducibles[0].GetReduciblePoint();
                        planeNominal = (planarAndPtReducibles[1] as IPlanar)?.GetPlane();
                    }
                    else if (planarAndPtReducibles.Count == 1)
                    {
                        var planarAndPtReducible = planarAndPtReducibles.First();
                        ptNominal = planarAndPtReducible.GetReduciblePoint();

                        planeNominal = validPlanarNominal.FirstOrDefault(p => p != planarAndPtReducible)?.GetPlane();
                    }

                    if (ptNominal != null && planeNominal != null)
                    {
                        Line nomLine = null;
                        if (LineFactory.MakeLine(ptNominal, planeNominal, ref nomLine, ref makeLineMessage))
                            lastComputedNominal = new LineToy() {LineGeom = nomLine};
                    }
                }

                // The actual side uses the same selection as the nominal, but a missing point or
                // plane fails with its own reason. Having no point-reducible or no planar input
                // fails without a reason.
                if (validPlanesAndPointsActual.Count >= 1 && validPlanarActual.Count >= 1)
                {
                    NVector ptActual = validPlanesAndPointsActual.First().GetReduciblePoint();
                    Plane planeGeomActual = validPlanarActual.First().GetPlane();

                    if (validPlanesAndPointsActual.First() == validPlanarActual.First())
                    {
                        ptActual = null;
                        planeGeomActual = null;
                    }

                    var planarAndPtReducibles = validPlanarActual.OfType<IPointReducible>().ToList();
                    if (planarAndPtReducibles.Count == 2)
                    {
                        ptActual = planarAndPtReducibles[0].GetReduciblePoint();
                        planeGeomActual = (planarAndPtReducibles[1] as IPlanar)?.GetPlane();
                    }
                    else if (planarAndPtReducibles.Count == 1)
                    {
                        var planarAndPtReducible = planarAndPtReducibles.First();
                        ptActual = planarAndPtReducible.GetReduciblePoint();
                        planeGeomActual = validPlanarActual.FirstOrDefault(p => p != planarAndPtReducible)?.GetPlane();
                    }

                    if (ptActual == null)
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_point);
                        return false;
                    }

                    if (planeGeomActual == null)
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_plane);
                        return false;
                    }

                    if (!LineFactory.MakeLine(ptActual, planeGeomActual,
                            ref lineGeom, ref makeLineMessage))
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (computationMethod == ConstructionMethod.FromObjectAxis)
            {
                // The ray comes from IRay when available. Otherwise a physical toy with a position
                // gives a ray from that position, the toy's direction and its geometry size. The
                // nominal is only made when exactly one nominal linear input exists.
                if (validLinearNominal.Count == 1)
                {
                    var computedRay = (validLinearNominal.First() as IRay)?.GetRay();
                    if (computedRay == null)
                    {
                        if (validLinearNominal.First() is PhysicalToy pt && pt.GetPosition() is NVector ptPosition)
                        {
                            computedRay = new Ray(ptPosition, validLinearNominal.First().GetDirection(), pt.GetGeometry().GetSize());
                        }
                    }
                    if (computedRay != null)
                    {
                        var computedLine = new Line();
                        computedLine.Set(computedRay);
                        lastComputedNominal = new LineToy() {LineGeom = computedLine};
                    }
                }

                // The actual needs exactly one linear input. If no ray can be formed from it, the
                // build returns false without setting a reason.
                if (validLinearActual.Count == 1)
                {
                    var nominalRay = (validLinearActual.First() as IRay)?.GetRay();
                    if (nominalRay == null)
                    {
                        if (validLinearActual.First() is PhysicalToy pt && pt.GetPosition() is NVector ptPosition)
                        {
                            nominalRay = new Ray(ptPosition, validLinearActual.First().GetDirection(), pt.GetGeometry().GetSize());
                        }
                    }
                    if (nominalRay != null)
                        lineGeom.Set(nominalRay);
                    else
                        return false;
                }
                else
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_linear_object);
                    return false;
                }
            }

            // reverse direction?
            if (TypedSettings.ReverseDirection)
                lineGeom.Reverse();

            // Recorded only once a branch has succeeded; every earlier return leaves the Unknown
            // set at the top.
            LastConstructionMethod = computationMethod;

            // store the actual if we got one
            if (construction.GetActualPhysicalToyOrAdd() is LineToy lt)
            {
                lt.LineGeom = lineGeom;
                lt.Name = $"{construction.Name} {Strings.Actual}";

                // Instruments from the actual inputs are used only when no branch set one earlier;
                // the cloud branch does.
                if (construction.SoleInputInstrument == null)
                    construction.SoleInputInstrument = MetrologyBuildingToy.GetSoleInstrument(inputsActual.OfType<PhysicalToy>());
            }

            return true;
        }

        /// <summary>
        /// Precedence: an explicit method wins, then cloud extraction when the inputs call for it.
        /// After that, a method recognized from the nominal toys beats one recognized from the
        /// actual toys. FitToPoints is the default when neither set is recognized.
        /// </summary>
        private ConstructionMethod PickComputationMethod(List<Toy> inputToys)
        {
            if (DesiredConstructionMethod != ConstructionMethod.Auto)
                return DesiredConstructionMethod;

            if (IsCloudExtractionIndicatedByInput(inputToys))
                return ConstructionMethod.ExtractFromCloud;

            var (nominalToys, actualToys) = DataExtractionHelpers.GetNominalAndActualToys(inputToys);

            // if nominal look like it can be separately computed, we'll do that
            var compMethod = PickLineConstructionMethod(nominalToys);

            // otherwise, we'll default to the actual computation type (if output type is the same)
            var actualCompMethod = PickLineConstructionMethod(actualToys);
            ConstructionMethod resultCompMethod = ConstructionMethod.FitToPoints;

            if (compMethod != ConstructionMethod.Unknown)
                resultCompMethod = compMethod;
            else if (actualCompMethod != ConstructionMethod.Unknown)
                resultCompMethod = actualCompMethod;

            return resultCompMethod;
        }

        /// <summary>
        /// The rules are tested in order and the first match wins, using counts. Planes=2 with
        /// points=0 and lines=0 gives PlanePlaneIntersection. Points=3 with planes=1 and lines=0
        /// fails the first two rules and matches FitToPoints. A list holding exactly one UnknownToy
        /// returns Unknown straight away, before any rule is tested.
        /// </summary>
        private static ConstructionMethod PickLineConstructionMethod(List<PhysicalToy> inputToys)
        {
            var compMethod = ConstructionMethod.Unknown;

            var validPlanes = inputToys.GetSpecificToys<PlaneToy>();
            var validPlanar = inputToys.GetSpecificToys<IPlanar>();
            var validLines = inputToys.GetSpecificToys<LineToy>();
            var validPlanesAndPoints = inputToys.GetSpecificToys<IPointReducible>();
            var validPoints = DataExtractionHelpers.ExtractPointsOrReduciblePoints(inputToys.OfType<Toy>().ToList());
            var validRays = inputToys.GetSpecificToys<IRay>();
            var validLinear = inputToys.GetSpecificToys<IDirection>();

            var unknownToys = inputToys.GetSpecificToys<UnknownToy>();
            if (unknownToys is {Count: 1})
                return compMethod;

            if (validPlanes.Count == 2 && validPoints.Count == 0 && validLines.Count == 0)
                compMethod = ConstructionMethod.PlanePlaneIntersection;
            else if (validLines.Count == 1 && validPlanes.Count == 1 && validPoints.Count == 0)
                compMethod = ConstructionMethod.LineProjectedToPlane;
            else if (validPoints.Count >= 2 && validPlanes.Count <= 1)
                compMethod = ConstructionMethod.FitToPoints;
            else if (validRays.Count == 2)
                compMethod = ConstructionMethod.MutualPerpendicular;
            else if (validLines.Count == 1 && validPoints.Count == 1)
                compMethod = ConstructionMethod.BetweenPointAndLine;
            else if (validPlanesAndPoints.Count == 1 && validPlanar.Count == 1 && validPlanesAndPoints.First() != validPlanar.First())
                compMethod = ConstructionMethod.BetweenPointAndIPlanar;
            else if (validLinear.Count == 1 && validLinear.First() is not PlaneToy && inputToys.Count == 1)
                compMethod = ConstructionMethod.FromObjectAxis;

            return compMethod;
        }

        public override bool AutoExtractNearbyNominal(GeometryBase actualGeom)
        {
            return AutoExtractNearbyNominalWorker(actualGeom);
        }

        /// <summary>
        /// Needs parentConstruction; without it, it logs and returns null. It adds three criteria
        /// to the base set, or to a new set. Length is filled from each side only when that side is
        /// valid and has a length. Straightness has nominal 0 and an actual from the last build.
        /// The angle has nominal 0 and an actual that ignores direction sign, so a reversed line
        /// gives the same angle. frameOfReference is only passed to the base.
        /// </summary>
        public override CriteriaSet GetCriteriaSetInFrame(NTransform frameOfReference)
        {
            if (parentConstruction == null)
            {
                logger.Error("GetCriteriaSetInFrame - parent constructon not set!!");
                return null;
            }

            var cs = base.GetCriteriaSetInFrame(frameOfReference) ?? new CriteriaSet();

            var nom = parentConstruction.GetNominalOrComputedNominal();
            var act = parentConstruction.GetActualPhysicalToy();

            CriteriaLength lenCrit = new CriteriaLength {Name = Strings.Length, Tag = Criteria.Type.Length};
            if (nom != null && nom.Valid && nom is ILength len1)
            {
                lenCrit.Nominal = len1.Length;
            }

            if (act != null && act.Valid && act is ILength len2)
            {
                lenCrit.Actual = len2.Length;
            }

            // Computed even when only one side has a value, unlike the straightness and angle
            // deltas, which are computed only when an actual exists.
            lenCrit.ComputeDelta();

            CriteriaLength straightCrit = new CriteriaLength() { Name = Strings.Straightness, Tag = Criteria.Type.Straightness, Nominal = 0 };
            if (this.lastStraightness.HasValue)
            {
                straightCrit.Actual = this.lastStraightness;
                straightCrit.ComputeDelta();
            }

            CriteriaAngle angularCrit = new CriteriaAngle {Name = Strings.Angle_Between, Tag = Criteria.Type.AngleBetween, Nominal = 0};
            NUnitVector nominalDir = (nom as IDirection)?.GetDirection();
            NUnitVector actualDir =  (act as IDirection)?.GetDirection();
            if (nominalDir != null && actualDir != null && nom.Valid && act.Valid)
            {
                angularCrit.Actual = nominalDir.AngleBetweenIgnoreSign(actualDir);
                angularCrit.ComputeDelta();
            }


            cs.Items.Add(lenCrit);
            cs.Items.Add(straightCrit);
            cs.Items.Add(angularCrit);
            AddMaxFitErrorToCriteriaSetIfNeeded(cs);

            return cs;
        }

        /// <summary>
        /// Straightness reuses the length tolerance. A non-positive tolerance adds nothing, and an
        /// empty set comes back as null. For example, (0.1, 0, 0) gives Length and Straightness
        /// items of 0.1 only.
        /// </summary>
        public override ToleranceSet GenerateDefaultToleranceSet(double lengthTolerance, double angleTolerance, double featureFitTolerance)
        {
            ToleranceSet set = new ToleranceSet();
            if (lengthTolerance > 0)
            {
                set.SetOrAdd(new ToleranceItem(Criteria.Type.Length, lengthTolerance));
                set.SetOrAdd(new ToleranceItem(Criteria.Type.Straightness, lengthTolerance));
            }
            if (angleTolerance > 0)
                set.SetOrAdd(new ToleranceItem(Criteria.Type.AngleBetween, angleTolerance));
            if (featureFitTolerance > 0)
                set.SetOrAdd(new ToleranceItem(Criteria.Type.MaxFitError, featureFitTolerance));

            return set.Any() ? set : null;
        }

        /// <summary>
        /// Needs a valid nominal and actual that are both rays, and a nominal transform. The actual
        /// ray's midpoint is mapped through !boltToWorld; its x and y become the linear errors and
        /// its z is dropped. The two angular errors are the actual ray normal's deviation from the
        /// Z axis of the nominal's frame.
        /// </summary>
        public override Tuple<double[], double[]> GetLinearAndAngularErrors(Construction construction)
        {
            PhysicalToy nominal = construction?.GetNominalOrComputedNominal();
            PhysicalToy actual = construction?.GetActualPhysicalToy();
            if (nominal is not IRay || actual is not IRay)
                return null;
            if (!nominal.Valid || !actual.Valid)
                return null;

            NTransform boltToWorld = nominal.Transform;
            if (boltToWorld == null)
                return null;

            // Calc error distance
            Ray rayActual = ((IRay)actual).GetRay();
            NVector errorLocationInNominal = !boltToWorld * rayActual.GetMidPoint();

            // Calculate error
            var angularErrors = rayActual.normal.GetAngularDeviationFromZAxisInFrame(boltToWorld, true);

            return new Tuple<double[], double[]>(
                new []
                {
                    errorLocationInNominal.x,
                    errorLocationInNominal.y,
                }, 
                new []
                {
                    angularErrors.Item1,
                    angularErrors.Item2,
                }
            );
        }

        /// <summary>
        /// The base runs first, then missing settings are replaced, so TypedSettings is non-null
        /// afterwards. Legacy method fields are converted only for data older than schema 1.
        /// Stamping FileSchema afterwards stops the conversion from running again for this object,
        /// and later saves write the current schema.
        /// </summary>
        public override void PostDeserialize()
        {
            base.PostDeserialize();

            if (TypedSettings == null)
                Settings = new LineBehaviorSettings();

            if (_schema < 1)
                this.ConvertLegacyConstructionMethodToNonLegacy<LineConstructionMethod>(desiredConstructionMethod, lastConstructionMethod, true);

            _schema = FileSchema;
        }

        /// <summary>
        /// Extends the list returned by the base by adding to it directly, rather than to a copy.
        /// </summary>
        public override List<Type> ValidGdtCheckTypesForBehavior()
        {
            List<Type> types = base.ValidGdtCheckTypesForBehavior();

            types.Add(typeof(GDTCheckStraightnessToy));
            types.Add(typeof(GDTCheckFlatnessToy));
            types.Add(typeof(GDTCheckPerpendicularityToy));
            types.Add(typeof(GDTCheckParallelismToy));
            types.Add(typeof(GDTCheckAngularityToy));
            types.Add(typeof(GDTCheckTruePositionToy));
            types.Add(typeof(GDTCheckCompositeTruePositionToy));
            types.Add(typeof(GDTCheckTotalRunoutToy));


            return types;
        }

        public override bool CanBeDatum => true;

    }
}
