/*
 * Computes a point construction's measured position from its input toys, and reports deviation
 * criteria, default tolerances and error vectors against its nominal. BuildIt reads the inputs
 * under a lock on the construction and picks a method: either the user's choice or one inferred
 * from the nominal inputs first, then the actual inputs. Where the nominal inputs allow, it also
 * computes a nominal point into lastComputedNominal; the actual result is written into the
 * construction's actual PointToy. LastConstructionMethod is reset at the start of each build and
 * set only on success. GetLinearAndAngularErrors and SinglePointMeasurement read it later.
 * PostDeserialize restores settings and migrates the legacy method fields when the stored schema
 * is older than FileSchema.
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
using GARSALIA.Geometry;
using GARSALIA.Logging;
using Action = System.Action;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Serializable point behavior. Its instance fields (_schema and the two private method fields)
    /// travel with the object, and PostDeserialize repairs them after loading.
    /// </summary>
    [Serializable]
    public class PointBehavior : GeometryBehavior, ISingleInputPlanable
    {
        /// <summary>
        /// The set of methods a user may pick for any point, shared by every instance through
        /// SelectableConstructionMethods. It lists Auto but not Unknown, so Unknown cannot be
        /// chosen from this set.
        /// </summary>
        [NonSerialized]
        private static readonly HashSet<ConstructionMethod> AvailableConstructionMethods = new HashSet<ConstructionMethod>
        {
            ConstructionMethod.Auto,
            ConstructionMethod.SinglePoint,
            ConstructionMethod.FitToPoints,
            ConstructionMethod.ExtractFromCloud,
            ConstructionMethod.LinePlaneIntersection,
            ConstructionMethod.ThreePlaneIntersection,
            ConstructionMethod.PointProjectedToLine,
            ConstructionMethod.LineLineMutualPerpMidpoint,
            ConstructionMethod.ObjectMidPoint,
            ConstructionMethod.PlanarLineLineIntersection,
        };

        /// <summary>
        /// Shared logger used for cloud extraction progress and timing, and for the missing-parent
        /// error in GetCriteriaSetInFrame.
        /// </summary>
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("PointBehavior");

        /// <summary>
        /// Private copy of the method names held in the legacy fields. The explicit numbers fix the
        /// integer each name is stored as, so reordering the names does not change what a saved
        /// value means. Its values are only consumed by ConvertLegacyConstructionMethodToNonLegacy
        /// in PostDeserialize.
        /// </summary>
        private enum PointConstructionMethod
        {
            Unknown = 0,
            Auto = 1,
            SinglePoint = 2,
            LinePlaneIntersection = 3,
            ThreePlaneIntersection = 4,
            PointProjectedToLine = 5,
            LineLineMutualPerpMidpoint = 6,
            ObjectMidPoint = 7,
            PlanarLineLineIntersection = 8,
            ExtractFromCloud = 9,
            FitToPoints = 10,
        }

        /// <summary>
        /// Current persisted schema version, compared with _schema after loading to decide whether
        /// legacy migration must run.
        /// </summary>
        [NonSerialized]
        private const int FileSchema = 1;

        /// <summary>
        /// OptionalField lets streams without this field still load. Field initializers do not run
        /// during deserialization, so such a stream leaves _schema at 0, and 0 &lt; FileSchema
        /// triggers the migration in PostDeserialize.
        /// </summary>
        [OptionalField(VersionAdded = FileSchema)]
        private int _schema = FileSchema;

        /// <summary>
        /// Legacy record of the last method used; read only as input to the schema migration.
        /// </summary>
        private PointConstructionMethod lastConstructionMethod;

        /// <summary>
        /// Legacy user-chosen method, defaulting to Auto; read only as input to the schema
        /// migration.
        /// </summary>
        private PointConstructionMethod desiredConstructionMethod = PointConstructionMethod.Auto;

        /// <summary>
        /// Starts every new behavior with point-specific settings so TypedSettings casts to a
        /// non-null value; PostDeserialize does the same for loaded objects.
        /// </summary>
        public PointBehavior()
        {
            this.Settings = new PointBehaviorSettings();
        }

        /// <summary>
        /// Supplies a PointToy as this behavior's toy.
        /// </summary>
        public override MetrologyBuildingToy MakeToy()
        {
            return new PointToy();
        }

        /// <summary>
        /// Returns true once an actual point has been computed; on most failures it stores a
        /// localized reason in construction.ReasonComputationIsInvalid first. The ObjectMidPoint
        /// null result and the PointProjectedToLine, LineLineMutualPerpMidpoint and
        /// PlanarLineLineIntersection geometry failures return false without setting a reason.
        /// Nominal results only update lastComputedNominal, and their failure never fails the
        /// build.
        /// </summary>
        public override bool BuildIt(InputBucket data, Construction construction, List<SpawnedChange> spawnedChanges)
        {
            // Cleared first, so any early return leaves the method as Unknown;
            // SinglePointMeasurement treats that state like a single-point build.
            LastConstructionMethod = ConstructionMethod.Unknown;
            List<Toy> inputToys;
            
            // The child list is read while holding the construction's lock, and the returned list
            // is used outside the lock.
            lock (construction)
            {
                inputToys = data.GetChildToysAndDrillContainers();
            }
            
            // Structural input problems fail the build before any method is chosen.
            if (CheckForInvalidConstructionInputs(inputToys))
            {
                construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_inputs);
                return false;
            }


            // PickComputationMethod returns FitToPoints when it infers nothing, so Unknown arrives
            // here only when Unknown is the stored user choice.
            var method = PickComputationMethod(inputToys);
            if (method == ConstructionMethod.Unknown)
            {
                construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Could_not_determine_computation_method);
                return false;
            }

            // The inputs are split once into nominal and actual groups. The two groups are then
            // filtered separately, so a nominal can be computed while the actual fails, and the
            // reverse.
            var nominalActualToys = inputToys.GetNominalAndActualToys();

            var allNominalToys = nominalActualToys.nominal.OfType<Toy>().ToList();
            var allActualToys = nominalActualToys.actual.OfType<Toy>().ToList();

            // Any method other than cloud extraction removes the construction's extraction cloud,
            // so points from an earlier extraction are not left displayed with a non-cloud result.
            if (method != ConstructionMethod.ExtractFromCloud)
            {
                construction.DeleteFeatureExtractionCloud();
            }

            //If any inputs are invalid, don't use them.
            if (data.AreAnyPhysicalInputsInvalid(allNominalToys))
            {
                // Emptying the list makes every nominal subset below empty. No case then updates
                // lastComputedNominal, but the actual computation still proceeds.
                allNominalToys.Clear();
            }

            // Lines are gathered separately from rays because PointProjectedToLine needs LineGeom,
            // while the other linear cases accept anything exposing a ray.
            var nominalLines = allNominalToys.GetSpecificToys<LineToy>();
            var nominalPlanes = allNominalToys.GetSpecificToys<PlaneToy>();
            var nominalPoints = DataExtractionHelpers.ExtractPointsOrReduciblePoints(allNominalToys);
            var nominalRays = allNominalToys.GetSpecificToys<IRay>();

            //If any inputs are invalid, don't use them.
            if (data.AreAnyPhysicalInputsInvalid(allActualToys))
            {
                // The same rule applies to the actual side: an emptied list makes every actual
                // count zero, so each case fails on its count checks. FitToPoints, for example,
                // fails with Insufficient_Data.
                allActualToys.Clear();
            }

            var actualLines = allActualToys.GetSpecificToys<LineToy>();
            var actualPlanes = allActualToys.GetSpecificToys<PlaneToy>();
            var actualPoints = DataExtractionHelpers.ExtractPointsOrReduciblePoints(allActualToys);
            var actualRays = allActualToys.GetSpecificToys<IRay>();

            // If the chosen method matches no case below, this default vector is what gets stored
            // in the actual point.
            var result = new NVector();
            // Only SinglePoint and FitToPoints assign these. For every other method, null offsets
            // are passed to SetTargetOffsets and the existing probing direction is kept.
            TargetOffsets offsets = null;
            NUnitVector probingDirection = null;

            switch (method)
            {
                // The nominal needs exactly one point, optionally projected onto one plane. The
                // actual needs exactly one point and at most one plane.
                case ConstructionMethod.SinglePoint:
                {
                    if (nominalPoints.Count == 1)
                    {
                        var point = new PointToy { Point = nominalPoints[0].Point };
                        point.ProbingDirection = nominalPoints[0].GetProbingDirection();
                        point.SetTargetOffsets(nominalPoints[0].GetTargetOffsets());
                        if (nominalPlanes.Count == 1)
                        {
                            point.Point = nominalPlanes[0].BoundedPlaneGeom.ProjectPointToPlane(point.Point);
                        }

                        // The nominal is kept with zero or one plane and skipped with two or more.
                        if (nominalPlanes.Count <= 1)
                        {
                            //We should not keep any change to the nominal if there is more than one plane, because
                            //the projections could change based on which plane we happen to project to.
                            lastComputedNominal = point;
                        }
                    }

                    // The actual check does not depend on the nominal branch above; a missing
                    // nominal point does not fail the build.
                    if (actualPoints.Count != 1)
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_point);
                        return false;
                    }

                    result = actualPoints[0].Point;
                    offsets = actualPoints[0].GetTargetOffsets();
                    probingDirection = actualPoints[0].GetProbingDirection();
                    // With exactly one actual plane, the point is replaced by its projection onto
                    // that bounded plane; the probing direction and offsets stay those of the
                    // original point.
                    if (actualPlanes.Count == 1)
                    {
                        result = actualPlanes[0].BoundedPlaneGeom.ProjectPointToPlane(result);
                    }

                    // This check runs after the single-plane projection, but with two or more
                    // planes that projection was skipped, so it only rejects.
                    if (actualPlanes.Count > 1)
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Too_many_planes_given);
                        return false;
                    }

                    break;
                }

                // Takes the midpoint of a single linear object. Both nominal and actual require
                // that the ray be the only toy in their group.
                case ConstructionMethod.ObjectMidPoint:
                {
                    //# Nominal handling
                    if (nominalRays.Count == 1 && allNominalToys.Count == 1)
                    {
                        // The null-conditional means a toy with no ray simply leaves the nominal
                        // unchanged.
                        var mp = nominalRays[0].GetRay()?.GetMidPoint();
                        if (mp != null)
                        {
                            lastComputedNominal = new PointToy { Point = mp };
                        }
                    }

                    //# Actual handling
                    if (actualRays.Count != 1)
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Requires_a_linear_object);
                        return false;
                    }

                    // A ray plus any other toy, such as a stray plane, is rejected even though the
                    // ray count is 1.
                    if (allActualToys.Count != 1)
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_object);
                        return false;
                    }

                    result = actualRays[0].GetRay()?.GetMidPoint();
                    if (result == null)
                    {
                        return false;
                    }

                    break;
                }

                // Intersects one linear object, converted to a Line, with one bounded plane; the
                // nominal is set only when the nominal intersection succeeds.
                case ConstructionMethod.LinePlaneIntersection:
                {
                    if (nominalRays.Count == 1 &&
                        nominalPlanes.Count == 1 &&
                        PointFactory.MakePoint(new Line(nominalRays[0].GetRay()), nominalPlanes[0].BoundedPlaneGeom, out var nomPoint, out var error))
                    {
                        lastComputedNominal = new PointToy { Point = nomPoint };
                    }

                    // The actual ray and plane counts are checked separately so the user gets a
                    // specific reason; the error text from PointFactory is discarded.
                    if (actualRays.Count != 1)
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Requires_a_linear_object);
                        return false;
                    }

                    if (actualPlanes.Count != 1)
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_plane);
                        return false;
                    }

                    if (!PointFactory.MakePoint(new Line(actualRays[0].GetRay()), actualPlanes[0].BoundedPlaneGeom, out result, out error))
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Intersection_not_found);
                        return false;
                    }

                    break;
                }

                // Intersects exactly three bounded planes, taken in list order, for both nominal
                // and actual.
                case ConstructionMethod.ThreePlaneIntersection:
                {
                    if (nominalPlanes.Count == 3 &&
                        PointFactory.MakePoint(nominalPlanes[0].BoundedPlaneGeom, nominalPlanes[1].BoundedPlaneGeom, nominalPlanes[2].BoundedPlaneGeom, out var nomPoint, out var error))
                    {
                        lastComputedNominal = new PointToy { Point = nomPoint };
                    }

                    if (actualPlanes.Count != 3)
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_3_planes);
                        return false;
                    }

                    if (!PointFactory.MakePoint(actualPlanes[0].BoundedPlaneGeom, actualPlanes[1].BoundedPlaneGeom, actualPlanes[2].BoundedPlaneGeom, out result, out error))
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Intersection_not_found);
                        return false;
                    }

                    break;
                }

                // Projects one point onto one LineToy's geometry; other ray types do not qualify
                // here.
                case ConstructionMethod.PointProjectedToLine:
                {
                    if (nominalLines.Count == 1 &&
                        nominalPoints.Count == 1 &&
                        PointFactory.MakePoint(nominalPoints[0].Point, nominalLines[0].LineGeom, out var nomPoint, out var error))
                    {
                        lastComputedNominal = new PointToy { Point = nomPoint };
                    }

                    if (actualLines.Count != 1)
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_line);
                        return false;
                    }

                    if (actualPoints.Count != 1)
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_point);
                        return false;
                    }

                    // A projection failure returns false with no reason set.
                    if (!PointFactory.MakePoint(actualPoints[0].Point, actualLines[0].LineGeom, out result, out error))
                    {
                        return false;
                    }

                    break;
                }

                // Uses the PointFactory overload for two Lines, on the two ray inputs; this case
                // does not check planes at all, although automatic inference picks it only when no
                // planes or points are present.
                case ConstructionMethod.LineLineMutualPerpMidpoint:
                {
                    if (nominalRays.Count == 2 &&
                        PointFactory.MakePoint(new Line(nominalRays[0].GetRay()), new Line(nominalRays[1].GetRay()), out var nomPoint, out var error))
                    {
                        lastComputedNominal = new PointToy { Point = nomPoint };
                    }

                    if (actualRays.Count != 2)
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Requires_2_linear_objects);
                        return false;
                    }

                    if (!PointFactory.MakePoint(new Line(actualRays[0].GetRay()), new Line(actualRays[1].GetRay()), out result, out error))
                    {
                        return false;
                    }

                    break;
                }

                // Each ray is first projected onto the single plane as a line, and the two
                // projected lines are then intersected, for both nominal and actual.
                case ConstructionMethod.PlanarLineLineIntersection:
                {
                    if (nominalRays.Count == 2 && nominalPlanes.Count == 1)
                    {
                        var nominalLineOne = new Line(nominalRays[0].GetRay());
                        var nominalLineTwo = new Line(nominalRays[1].GetRay());

                        // The chained && stops at the first failed step, so nomPoint is only read
                        // after all three factory calls succeed.
                        if (LineFactory.MakeLine(nominalLineOne, nominalPlanes[0].BoundedPlaneGeom, out var nominalProjectedLine1, out var nominalError) &&
                            LineFactory.MakeLine(nominalLineTwo, nominalPlanes[0].BoundedPlaneGeom, out var nominalProjectedLine2, out nominalError) &&
                            PointFactory.MakePoint(nominalProjectedLine1, nominalProjectedLine2, out var nomPoint, out nominalError))
                        {
                            lastComputedNominal = new PointToy { Point = nomPoint };
                        }
                    }

                    if (actualRays.Count != 2)
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Requires_2_linear_objects);
                        return false;
                    }

                    if (actualPlanes.Count != 1)
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_plane);
                        return false;
                    }

                    //Project the rays onto that plane (each to a line)
                    var lineOne = new Line(actualRays[0].GetRay());
                    var lineTwo = new Line(actualRays[1].GetRay());

                    // A failed projection or intersection returns false without a reason.
                    if (!LineFactory.MakeLine(lineOne, actualPlanes[0].BoundedPlaneGeom, out var projectedLine1, out var error))
                    {
                        return false;
                    }

                    if (!LineFactory.MakeLine(lineTwo, actualPlanes[0].BoundedPlaneGeom, out var projectedLine2, out error))
                    {
                        return false;
                    }

                    //Find the intersection of the two lines
                    if (!PointFactory.MakePoint(projectedLine1, projectedLine2, out result, out error))
                    {
                        return false;
                    }

                    break;
                }

                // Extracts a point from point clouds around a nominal position. The nominal comes
                // from the construction's filter geometry or nominal, not from the nominal input
                // toys.
                case ConstructionMethod.ExtractFromCloud:
                {
                    // Cloud work is refused outright when the entitlement blocks it, before any
                    // timing or data access.
                    if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.License_does_not_include_cloud_operations);
                        return false;
                    }

                    logger.Info("Extracting point from clouds....");
                    var totalElapsed = Stopwatch.StartNew();

                    //Check if we have nominal inputs
                    var nominalReducibleToy = construction.GetFilterGeometryOrNominal();

                    // Any toy that can reduce to a point supplies the centre of the extraction
                    // region; without one there is nothing to search around.
                    var nominalPosition = (nominalReducibleToy as IPointReducible)?.GetReduciblePoint();
                    if (nominalPosition == null)
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_nominal_geometry);
                        return false;
                    }

                    // The direction is copied from a PointToy's normal. It may stay null, which is
                    // accepted except for the cylindric extraction mode checked next.
                    var nominalDirection = (nominalReducibleToy as PointToy)?.Normal?.MakeCopy();
                    if (nominalDirection == null)
                    {
                        if (TypedSettings?.TypedCloudExtractionSettings?.ExtractionMode == PointCloudExtractionSettings.ExtractionMethods.Cylindric)
                        {
                            logger.Warn("Must have a point normal in order to use a cylindric extraction region.");
                            construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Nominal_direction_required_for_cylindric_extraction_region);
                            return false;
                        }
                    }

                    // The candidate clouds are chosen from all inputs, not from the split nominal
                    // or actual lists.
                    var cloudRealToysToProcess = Construction.PickCloudsForExtraction(inputToys).ToList();

                    if (!cloudRealToysToProcess.Any())
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_cloud_data);
                        return false;
                    }

                    // The extraction object carries the nominal position and optional direction,
                    // then takes its region parameters from the cloud settings before the bounding
                    // box is read from it.
                    var points = new PointExtraction(new PointGeometry(nominalPosition, nominalDirection));
                    TypedSettings?.CloudExtractionSettings?.ApplyToExtractionClassParameters(points);

                    // Only cloud points inside this world-space box are collected, which limits
                    // the data passed to the extractor.
                    var boundingBoxWorld = points.GetBoundingBoxInWorld();

                    var localPoints = new GarsaliaThreadSafeList<NPoint>();

                    // Clouds are scanned in parallel, capped at the configured number of
                    // computation threads. Each worker appends to a thread-safe list, so the order
                    // of points varies between runs.
                    var options = new ParallelOptions { MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads() };
                    Parallel.ForEach(cloudRealToysToProcess, options, (cloudToy) =>
                    {
                        // Create a subset of data within the extraction ball that is worth processing further.
                        localPoints.AddRange(cloudToy.GetPointsInBoundingBox(boundingBoxWorld));
                    });
                    points.SetData(localPoints);

                    // A false return means the extractor could not fit a point from the gathered
                    // data.
                    if (!points.ExtractGeometry())
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                        return false;
                    }

                    // The fitted geometry's origin is the result; with exactly one actual plane it
                    // is then projected onto that plane, and with more planes the projection is
                    // skipped without error.
                    result = points.extractedGeometryInWorld.GetOrigin();
                    if (actualPlanes.Count == 1)
                    {
                        result = actualPlanes[0].BoundedPlaneGeom.ProjectPointToPlane(result);
                    }

                    // Fit statistics, the per-point error set and the single source instrument are
                    // recorded on the construction for reporting.
                    construction.LastFitResults = points.extractionResults;
                    construction.LastErrorSet = GeometryFitHelper.GetErrorSet(points.extractionFitErrors);
                    construction.SoleInputInstrument = MetrologyBuildingToy.GetSoleInstrument(cloudRealToysToProcess);

                    // The cloud is cleared before adding so it holds only the points used by this
                    // extraction.
                    var extractionCloud = construction.GetFeatureExtractionCloudOrAdd();
                    extractionCloud.Clear();
                    extractionCloud.AddPoints(points.extractionPointsInWorld);

                    logger.Info($"Point result: {construction.LastFitResults}, TOTAL TIME: {totalElapsed.Elapsed}");
                    break;
                }

                // Combines one or more actual points into a single result, optionally projected
                // onto one plane; no nominal is computed here.
                case ConstructionMethod.FitToPoints:
                {
                    if (actualPoints.Count < 1)
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                        return false;
                    }

                    if (actualPlanes.Count > 1)
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Too_many_planes_given);
                        return false;
                    }

                    // The probing direction and target offsets come from the last point in the
                    // list, so the order of the inputs decides which point's offsets are used.
                    result = actualPoints.Avg();
                    offsets = actualPoints.Last().GetTargetOffsets();
                    probingDirection = actualPoints.Last().GetProbingDirection();
                    if (actualPlanes.Count == 1)
                    {
                        result = actualPlanes[0].BoundedPlaneGeom.ProjectPointToPlane(result);
                    }

                    // Each point's error is its distance to the final, possibly projected, result.
                    // For example, with the result at (1,0,0), a point at (0,0,0) records 1.
                    var es = new ErrorSet();
                    foreach (var p in actualPoints)
                    {
                        var err = p.GetNVector().Distance(result);
                        object errObjectSource = p;
                        // A point with no building gets no source entity, so its error item refers
                        // to no object.
                        if (p.GetBuilding() == null)
                        {
                            errObjectSource = null;
                        }

                        es.ErrorList.Add(new ErrorItem { Name = p.Name, Value = err, SourceEntity = errObjectSource });
                    }

                    construction.LastErrorSet = es;
                    construction.LastFitResults = es.ComputeStatistics();
                    break;
                }
            }

            // Reached only on success, so LastConstructionMethod always names a method that
            // produced the stored result.
            LastConstructionMethod = method;

            // If the actual toy is not a PointToy, nothing is stored, yet the build still returns
            // true.
            if (construction.GetActualPhysicalToyOrAdd() is PointToy pointToy)
            {
                pointToy.Point = result;
                pointToy.SetTargetOffsets(offsets);
                if (probingDirection != null)
                {
                    pointToy.ProbingDirection = probingDirection;
                }

                pointToy.Name = construction.Name + " " + Strings.Actual;
                // Cloud extraction has already set the instrument; other methods derive it from
                // the actual input toys here.
                if (construction.SoleInputInstrument == null)
                {
                    construction.SoleInputInstrument = MetrologyBuildingToy.GetSoleInstrument(
                        allActualToys.OfType<PhysicalToy>());
                }

                //Regroup if needed as a result of the computation
                if (construction.GetNominal() is IProjectionTarget target)
                {
                    this.parentConstruction.MakeVectorGroupForFitToPointsIfNeeded(new List<PointToy> { pointToy }, target);
                }
            }

            return true;
        }

        /// <summary>
        /// Precedence: a manual choice wins, then cloud extraction when the inputs call for it,
        /// then the method inferred from the nominal inputs, then from the actual inputs. If none
        /// of these applies, FitToPoints is used. For example, one nominal point with three actual
        /// points yields SinglePoint, because the nominal inference is checked first.
        /// </summary>
        private ConstructionMethod PickComputationMethod(List<Toy> inputToys)
        {
            //If the user has manually chosen a construction method, use that.
            if (DesiredConstructionMethod != ConstructionMethod.Auto)
            {
                return this.DesiredConstructionMethod;
            }

            //#First, check to see if this should use cloud extraction.
            if (IsCloudExtractionIndicatedByInput(inputToys))
            {
                return ConstructionMethod.ExtractFromCloud;
            }

            //# Continue with other options
            var nominalActualToys = inputToys.GetNominalAndActualToys();

            var nominalMethod = PickPointConstructionMethod(nominalActualToys.nominal);
            var actualMethod = PickPointConstructionMethod(nominalActualToys.actual);

            var method = ConstructionMethod.FitToPoints;
            if (nominalMethod != ConstructionMethod.Unknown)
            {
                method = nominalMethod;
            }
            else if (actualMethod != ConstructionMethod.Unknown)
            {
                method = actualMethod;
            }

            return method;
        }

        /// <summary>
        /// Ordered rules where the first match wins, so each later rule only sees inputs rejected
        /// by every earlier one. Returns Unknown when nothing matches, letting the caller fall
        /// through to the other group.
        /// </summary>
        private static ConstructionMethod PickPointConstructionMethod(List<PhysicalToy> inputToys)
        {
            var method = ConstructionMethod.Unknown;
            var nplanes = inputToys.GetSpecificToys<PlaneToy>();
            var lines = inputToys.GetSpecificToys<LineToy>();
            var rays = inputToys.GetSpecificToys<IRay>();
            var nframes = inputToys.GetSpecificToys<FrameToy>();
            var npoints = DataExtractionHelpers.ExtractPointsOrReduciblePoints(inputToys.OfType<Toy>().ToList());
            var unknown = inputToys.GetSpecificToys<UnknownToy>();
            // A single unknown toy blocks inference for this whole group.
            if (unknown != null && unknown.Count == 1)
            {
                return ConstructionMethod.Unknown;
            }
            // Three planes with no points and no lines means a three-plane intersection.
            if (nplanes.Count == 3 && npoints.Count == 0 && lines.Count == 0)
            {
                method = ConstructionMethod.ThreePlaneIntersection;
            }
            else if (nframes.Count == 1 && inputToys.Count == 1)
            {
                method = ConstructionMethod.SinglePoint;
            }
            else if (rays.Count == 1 && inputToys.Count == 1)
            {
                method = ConstructionMethod.ObjectMidPoint;
            }
            else if (rays.Count == 1 && nplanes.Count == 1)
            {
                method = ConstructionMethod.LinePlaneIntersection;
            }
            else if (npoints.Count == 1 && nplanes.Count <= 1 && !(lines.Count == 1 && nplanes.Count == 0))
            {
                method = ConstructionMethod.SinglePoint;
            }
            else if (npoints.Count == 1 && lines.Count == 1)
            {
                method = ConstructionMethod.PointProjectedToLine;
            }
            else if (rays.Count == 2 && nplanes.Count == 0 && npoints.Count == 0)
            {
                method = ConstructionMethod.LineLineMutualPerpMidpoint;
            }

            else if (rays.Count == 2 && nplanes.Count == 1)
            {
                method = ConstructionMethod.PlanarLineLineIntersection;
            }
            else if (npoints.Count > 1)
            {
                method = ConstructionMethod.FitToPoints;
            }

            return method;
        }

        /// <summary>
        /// Returns null when no parent construction is set. Otherwise it extends the base criteria
        /// with centre X, Y, Z and distance, then optional surface deviation and distance-to-axis,
        /// then centre r and theta, and finally the maximum fit error when needed.
        /// </summary>
        public override CriteriaSet GetCriteriaSetInFrame(NTransform frameOfReference)
        {
            if (parentConstruction == null)
            {
                logger.Error("GetCriteriaSetInFrame - parent constructon not set!!");
                return null;
            }

            var criteriaSet = base.GetCriteriaSetInFrame(frameOfReference) ?? new CriteriaSet();

            var nominal = parentConstruction.GetNominalOrComputedNominal();
            var actual = parentConstruction.GetActualPhysicalToy();
            // Read before the validity checks and used only when the actual toy is valid.
            var actualActual = actual?.GetNVector();

            CriteriaLength surfaceDeviationCriteria = null;
            CriteriaLength distanceToAxisCriteria = null;

            if (actual is PointToy actualPoint && actualPoint.Valid)
            {
                if (nominal is PointToy nominalPoint && nominalPoint.Valid)
                {
                    // Surface deviation needs the nominal normal. It is the signed distance that
                    // probe-offset compensation finds between the actual probe centre and the
                    // nominal point and normal, compared against a nominal of 0.
                    if (nominalPoint?.Normal != null)
                    {
                        var probeOffsetResult = ProbeOffsetHelper.CompensateForProbe(new ProbeOffsetCompensationInput
                        {
                            probeCenter = actualPoint.Point,
                            probeOffset = actualPoint.GetTargetOffset(),
                            projectionResults = new PointAndNormal
                            {
                                point = nominalPoint.Point,
                                normal = nominalPoint.Normal
                            }
                        });


                        surfaceDeviationCriteria = new CriteriaLength
                        {
                            Name = Strings.Surface_Deviation,
                            Tag = Criteria.Type.SurfaceDeviation,
                            Actual = probeOffsetResult.signedDistance,
                            Nominal = 0.0
                        };
                        surfaceDeviationCriteria.ComputeDelta();
                    }

                    // Distance to axis measures the actual point's distance from the axis through
                    // the nominal point along its normal, with an ideal value of 0.
                    if (nominalPoint?.Normal != null)
                    {
                        distanceToAxisCriteria = new CriteriaLength
                        {
                            Name = Strings.Distance_To_Axis,
                            Tag = Criteria.Type.DistanceToAxis,
                        };

                        var axisDistance = actualPoint.Point.DistanceFromAxisToPoint(nominalPoint.Point, nominalPoint.Normal);
                        distanceToAxisCriteria.Actual = axisDistance;
                        distanceToAxisCriteria.Nominal = 0.0;
                        distanceToAxisCriteria.ComputeDelta();
                    }
                }
            }

            // Nominal and Actual are each set only when their toy is valid, so ComputeDelta may
            // run with either side left unset.
            var originCriteria = new CriteriaCoordinate();
            if (nominal != null && nominal.Valid)
            {
                originCriteria.Nominal = nominal.GetNVector();
            }

            if (actual != null && actual.Valid)
            {
                originCriteria.Actual = actualActual;
            }

            originCriteria.ComputeDelta();

            //Get X, Y, Z and Mag criteria.
            originCriteria.GetComponentCriteriaInFrame(frameOfReference, out var originX, out var originY, out var originZ, out var originOrMag);
            originX.Name = Strings.Center + " " + Strings.X;
            originX.Tag = Criteria.Type.OriginX;
            originY.Name = Strings.Center + " " + Strings.Y;
            originY.Tag = Criteria.Type.OriginY;
            originZ.Name = Strings.Center + " " + Strings.Z;
            originZ.Tag = Criteria.Type.OriginZ;
            originOrMag.Name = Strings.Distance;
            originOrMag.Tag = Criteria.Type.OriginMag;

            // The cylindric split supplies r and theta about the frame; the other two outputs are
            // discarded.
            originCriteria.GetComponentCriteriaCylindricInFrame(frameOfReference, out var originR, out var originTheta, out var _, out var _);
            originTheta.UnwrapAngles(false);
            originR.Name = Strings.Center + " " + Strings.r;
            originR.Tag = Criteria.Type.OriginR;
            originTheta.Name = Strings.Center + " " + Strings.theta;
            originTheta.Tag = Criteria.Type.OriginTheta;

            criteriaSet.Items.Add(originX);
            criteriaSet.Items.Add(originY);
            criteriaSet.Items.Add(originZ);
            criteriaSet.Items.Add(originOrMag);
            if (surfaceDeviationCriteria != null)
            {
                criteriaSet.Items.Add(surfaceDeviationCriteria);
            }

            if (distanceToAxisCriteria != null)
            {
                criteriaSet.Items.Add(distanceToAxisCriteria);
            }

            criteriaSet.Items.Add(originR);
            criteriaSet.Items.Add(originTheta);
            // Added last so the fit error follows the geometric items in the list.
            AddMaxFitErrorToCriteriaSetIfNeeded(criteriaSet);

            return criteriaSet;
        }

        /// <summary>
        /// Tolerances that are zero or negative are skipped. For example, lengthTolerance 0.1 with
        /// the other two at 0 yields six length items. Returns null rather than an empty set when
        /// no tolerance is positive.
        /// </summary>
        public override ToleranceSet GenerateDefaultToleranceSet(double lengthTolerance, double angleTolerance, double featureFitTolerance)
        {
            ToleranceSet ts = new ToleranceSet();

            if (lengthTolerance > 0)
            {
                ts.SetOrAdd(new ToleranceItem(Criteria.Type.OriginX, lengthTolerance));
                ts.SetOrAdd(new ToleranceItem(Criteria.Type.OriginY, lengthTolerance));
                ts.SetOrAdd(new ToleranceItem(Criteria.Type.OriginZ, lengthTolerance));
                ts.SetOrAdd(new ToleranceItem(Criteria.Type.OriginMag, lengthTolerance));
                ts.SetOrAdd(new ToleranceItem(Criteria.Type.OriginR, lengthTolerance));
                ts.SetOrAdd(new ToleranceItem(Criteria.Type.SurfaceDeviation, lengthTolerance));
            }

            if (angleTolerance > 0)
            {
                ts.SetOrAdd(new ToleranceItem(Criteria.Type.OriginTheta, angleTolerance));
            }

            if (featureFitTolerance > 0)
            {
                ts.SetOrAdd(new ToleranceItem(Criteria.Type.MaxFitError, featureFitTolerance));
            }

            return ts.Any() ? ts : null;
        }

        /// <returns> tuple: item 1 is linear, item 2 is angular</returns>
        public override Tuple<double[], double[]> GetLinearAndAngularErrors(Construction construction)
        {
            if (construction == null)
            {
                return null; //We can't get anything from this.
            }

            var nominal = construction.GetNominalOrComputedNominal();
            var actual = construction.GetActualPhysicalToy();
            if (nominal == null || actual == null)
            {
                return null;
            }

            if (!nominal.Valid || !actual.Valid)
            {
                return null;
            }

            //Check to see if we should use the normal from the nominal to compute the error.
            if (actual is PointToy actualPoint && actualPoint.Valid)
            {
                if (nominal is PointToy nominalPoint && nominalPoint.Valid)
                {
                    // A single probe-compensated scalar is returned only when the nominal has a
                    // normal, the target offset is not zero within 1e-14, and the last successful
                    // build used SinglePoint.
                    if (nominalPoint.Normal != null &&
                        !actualPoint.GetTargetOffset().IsZeroWithinTolerance(1e-14) &&
                        this.LastConstructionMethod == ConstructionMethod.SinglePoint)
                    {
                        var err = ProbeOffsetHelper.GetDistanceCompensatedForProbe(new ProbeOffsetCompensationInput
                        {
                            probeCenter = actualPoint.Point,
                            probeOffset = actualPoint.GetTargetOffset(),
                            projectionResults = new PointAndNormal
                            {
                                point = nominalPoint.Point,
                                normal = nominalPoint.Normal
                            }
                        });

                        return new Tuple<double[], double[]>(new[] { err }, Array.Empty<double>());
                    }
                }
            }

            //Get error vector between to the two points in world space
            var coordinateCriteria = new CriteriaCoordinate
            {
                Nominal = nominal.GetNVector(),
                Actual = actual.GetNVector(),
            };
            coordinateCriteria.ComputeDelta();

            return new Tuple<double[], double[]>(new[] { coordinateCriteria.Delta.x, coordinateCriteria.Delta.y, coordinateCriteria.Delta.z }, Array.Empty<double>());
        }

        /// <summary>
        /// Lists the geometric tolerancing check toy types this behavior accepts.
        /// </summary>
        public override List<Type> ValidGdtCheckTypesForBehavior()
        {
            return new List<Type>
            {
                typeof(GDTCheckTruePositionToy),
                typeof(GDTCheckCompositeTruePositionToy),
                typeof(GDTCheckConcentricityToy)
            };
        }

        /// <summary>
        /// Converts a legacy point.
        /// </summary>
        public override void PostDeserialize()
        {
            // The base restoration runs first; then settings missing from older streams are
            // replaced so TypedSettings is usable.
            base.PostDeserialize();

            if (this.TypedSettings == null)
            {
                this.Settings = new PointBehaviorSettings();
            }

            // _schema is 0 when the stream lacked the field, so this runs for streams saved before
            // schema 1.
            if (_schema < FileSchema)
            {
                //Migrate user-chosen computation method from legacy to non-legacy here
                this.ConvertLegacyConstructionMethodToNonLegacy(desiredConstructionMethod, lastConstructionMethod, true);
            }

            // Stamped to the current schema so the object is saved as current and is not migrated
            // again.
            _schema = FileSchema;
        }

        /// <summary>
        /// True for Auto and for the two methods that copy target offsets and probing directions
        /// from their input points.
        /// </summary>
        public override bool CanUseTargets =>
            this.DesiredConstructionMethod == ConstructionMethod.Auto ||
            this.DesiredConstructionMethod == ConstructionMethod.FitToPoints ||
            this.DesiredConstructionMethod == ConstructionMethod.SinglePoint;

        /// <summary>
        /// Clouds are usable only when extraction is chosen explicitly or may be inferred by Auto.
        /// </summary>
        public override bool CanUseClouds =>
            this.DesiredConstructionMethod == ConstructionMethod.Auto ||
            this.DesiredConstructionMethod == ConstructionMethod.ExtractFromCloud;

        public override bool SinglePointMeasurement
        {
            get
            {
                if (this.DesiredConstructionMethod == ConstructionMethod.SinglePoint)
                {
                    return true;
                }

                // Under Auto, a behavior that has not yet built successfully (Unknown, as set at
                // the start of BuildIt) counts as single-point, as does one whose last build used
                // SinglePoint.
                if (this.DesiredConstructionMethod == ConstructionMethod.Auto &&
                    (this.LastConstructionMethod == ConstructionMethod.Unknown ||
                    this.LastConstructionMethod == ConstructionMethod.SinglePoint))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns the shared static set, so changes made through this property affect every point
        /// behavior.
        /// </summary>
        public override HashSet<ConstructionMethod> SelectableConstructionMethods => PointBehavior.AvailableConstructionMethods;

        /// <summary>
        /// User-visible name of this behavior.
        /// </summary>
        public override string DescriptiveName => Strings.Point;

        /// <summary>
        /// Null whenever Settings holds something other than PointBehaviorSettings, so callers use
        /// null-conditional access.
        /// </summary>
        public PointBehaviorSettings TypedSettings => Settings as PointBehaviorSettings;
    }
}
