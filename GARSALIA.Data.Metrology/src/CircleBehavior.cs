/*
 * Builds a measured circle from a construction's input toys and reports how it compares with its
 * nominal. BuildIt resets the last results, then PickComputationMethod and
 * PickCircleConstructionMethod choose one of six methods: fitting to points, extracting from point
 * clouds, a single probe point on a plane, or intersecting a plane, cylinder or cone pair. The
 * chosen branch writes the circle to the construction's actual CircleToy and may also set
 * lastComputedNominal and lastCircularity. GetLastFormCheckResult and GetCriteriaSetInFrame later
 * read lastCircularity, so their circularity values describe the most recent BuildIt. The
 * remaining members derive vector groups, criteria, default tolerances and position and angle
 * errors from the nominal and actual toys, and restore settings after deserialization.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology.Constructions;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology {
	/// <summary>
	/// Instance fields such as _schema, the two stored method fields and lastCircularity are not
	/// marked NonSerialized, so they travel with the serialized behavior.
	/// </summary>
	[Serializable]
	public class CircleBehavior : GeometryBehavior, ISingleInputPlanable {
		/// <summary>
		/// Yields null when Settings holds some other type; PostDeserialize replaces a null result
		/// with fresh CircleBehaviorSettings.
		/// </summary>
		public CircleBehaviorSettings TypedSettings => Settings as CircleBehaviorSettings;

		/// <summary>
		/// The methods offered for selection; one static set is shared by every instance and
		/// returned directly by SelectableConstructionMethods.
		/// </summary>
		[NonSerialized]
		private static readonly HashSet<ConstructionMethod> AvailableConstructionMethods =
			new HashSet<ConstructionMethod> {
				ConstructionMethod.Auto,
				ConstructionMethod.SinglePointCircle,
				ConstructionMethod.FitToPoints,
				ConstructionMethod.ExtractFromCloud,
				ConstructionMethod.CylinderPlaneIntersection,
				ConstructionMethod.ConePlaneIntersection,
				ConstructionMethod.ConeCylinderIntersection
			};

		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CircleBehavior");

		/// <summary>
		/// Starting with circle-specific settings keeps TypedSettings non-null for a newly created
		/// behavior.
		/// </summary>
		public CircleBehavior() {
			Settings = new CircleBehaviorSettings();
		}

		public override string DescriptiveName => Strings.Circle;
		/// <summary>
		/// Only Auto and the two point-based methods accept targets; the intersection methods and
		/// cloud extraction do not.
		/// </summary>
		public override bool CanUseTargets {
			get {
				return DesiredConstructionMethod == ConstructionMethod.Auto ||
				       DesiredConstructionMethod == ConstructionMethod.FitToPoints ||
				       DesiredConstructionMethod == ConstructionMethod.SinglePointCircle;
			}
		}

		/// <summary>
		/// Clouds are accepted only when the method is still Auto or explicitly ExtractFromCloud.
		/// </summary>
		public override bool CanUseClouds {
			get {
				return DesiredConstructionMethod == ConstructionMethod.Auto ||
				       DesiredConstructionMethod == ConstructionMethod.ExtractFromCloud;
			}
		}
		public override bool SinglePointMeasurement {
			get {
				return DesiredConstructionMethod == ConstructionMethod.SinglePointCircle;
			}
		}

		/// <summary>
		/// Returns a set containing all the acceptable methods for this toy building instruction, to be used when
		/// the user is asked which construction he'd like to use.
		/// </summary>
		public override HashSet<ConstructionMethod> SelectableConstructionMethods => AvailableConstructionMethods;

		public override MetrologyBuildingToy MakeToy() {
			return new CircleToy();
		}

		/// <summary>
		/// Null until a BuildIt run records a successful circularity evaluation; each BuildIt
		/// starts by clearing the value.
		/// </summary>
		public override (double, GDTSimpleFormCheckType)? GetLastFormCheckResult() {
			if (!lastCircularity.HasValue) {
				return null;
			}

			return (lastCircularity.Value, GDTSimpleFormCheckType.Circularity);
		}

		/// <summary>
		/// Set only by the FitToPoints and ExtractFromCloud branches of BuildIt, and only when the
		/// circularity evaluation succeeds, so the single-point and intersection methods always
		/// leave it null.
		/// </summary>
		private double? lastCircularity;

		/// <summary>
		/// Stored form of the method choice; PostDeserialize passes the two fields of this type to
		/// a conversion when _schema is below FileSchema.
		/// </summary>
		private enum CircleConstructionMethod {
			Unknown = 0,
			Auto = 1,
			FitToPoints = 2,
			SinglePointCircle = 3,
			ExtractFromCloud = 4,
			CylinderPlaneIntersection = 5, // 2 toys (cylinder and plane)
			ConePlaneIntersection = 6,     // 2 toys (cone and plane)
		}

		/// <summary>
		/// Current schema number, also used as VersionAdded for _schema.
		/// </summary>
		[NonSerialized]
		private const int FileSchema = 1;

		/// <summary>
		/// Deserialization does not run field initializers, so a stream without this optional field
		/// leaves it at 0, which PostDeserialize reads as older than FileSchema.
		/// </summary>
		[OptionalField(VersionAdded = FileSchema)]
		private int _schema = FileSchema;

		private CircleConstructionMethod desiredConstructionMethod = CircleConstructionMethod.Auto;
		private CircleConstructionMethod lastConstructionMethod;

		/// <summary>
		/// Calculates any results that require nominal and actual features to be specified.
		/// </summary>
		public override void ComputeResultsRequiringNominalAndActual(Construction construction) {
			// Base results are computed first; the vector groups below are refreshed only when an
			// actual toy exists.
			base.ComputeResultsRequiringNominalAndActual(construction);
			var actual = construction.GetActualPhysicalToy();
			if (actual != null) {
				var nominal = construction.GetNominalOrComputedNominal();
				// The group is cleared and OnVectorsChanged is raised even with no nominal, so a
				// vector from an earlier run does not linger.
				if (TypedSettings.MakeVectorGroupForNominalAxisToActualCenter) {
					var vectorGroup = construction.GetVectorGroupResult1OrAdd();
					vectorGroup.Name = Strings.Nominal_Axis_to_Actual_Center;
					vectorGroup.Clear();
					if (nominal != null) {
						// The nominal's position and direction define an unbounded axis line;
						// MakeLine returns the segment between the actual center and that line,
						// and the item starts at its second end point with a delta running to the
						// first.
						Line derived = new Line(new Ray(nominal.GetPosition(), nominal.GetDirection(), null));
						LineFactory.MakeLine(actual.GetReduciblePoint(), derived, out Line tempLine,
							out string tempErrorString);
						tempLine.GetEndPoints(out var pointInAxis, out var actualPosition);
						var v1I = new VectorGroupItem();
						v1I.Origin = actualPosition;
						v1I.Delta = (pointInAxis - actualPosition).ToFreeVector();
						v1I.IsDeltaPositive = true;
						vectorGroup.Vectors.Add(v1I);
					}

					vectorGroup.OnVectorsChanged();
				}

				// The delta is actual center minus nominal center, drawn from the nominal: nominal
				// (0,0,0) and actual (0.1,0,-0.05) give a vector (0.1,0,-0.05) at the origin.
				if (TypedSettings.MakeVectorGroupForNominalCenterToActualCenter) {
					var vectorGroup = construction.GetVectorGroupResult2OrAdd();
					vectorGroup.Name = Strings.Nominal_Center_to_Actual_Center;
					vectorGroup.Clear();
					if (nominal != null) {
						var v1I = new VectorGroupItem();
						v1I.Origin = nominal.GetReduciblePoint();
						v1I.IsDeltaPositive = true;
						v1I.Delta = (actual.GetReduciblePoint() - nominal.GetReduciblePoint()).ToFreeVector();
						vectorGroup.Vectors.Add(v1I);
					}

					vectorGroup.OnVectorsChanged();
				}
			}
		}

		/// <summary>
		/// Take the input toys, and based on whether we have planes, cylinders, or points, choose what building
		/// method should be used.
		/// </summary>
		/// <param name="inputToys">the toys to be used as input</param>
		/// <returns>for now, it returns the building method code</returns>
		private ConstructionMethod PickComputationMethod(List<Toy> inputToys) {
			// An explicit choice wins even when the inputs do not fit it; mismatches then show up
			// as count checks failing inside BuildIt.
			if (DesiredConstructionMethod != ConstructionMethod.Auto) {
				return DesiredConstructionMethod;
			}

			// A cloud indication is tested before any toy patterns, so it takes precedence over
			// plane, cylinder or cone combinations.
			if (IsCloudExtractionIndicatedByInput(inputToys)) {
				return ConstructionMethod.ExtractFromCloud;
			}

			var physToySets = DataExtractionHelpers.GetNominalAndActualToys(inputToys);
			var nominalPhysToys = physToySets.nominal;
			var actualPhysToys = physToySets.actual;

			// Nominal inputs decide before actual ones, and FitToPoints is the fallback. For
			// example, nominal plane plus cylinder with only actual points gives
			// CylinderPlaneIntersection. Because the default starts as FitToPoints and is only
			// replaced by non-Unknown values, Auto mode never yields Unknown.
			var nominalMethod = PickCircleConstructionMethod(nominalPhysToys);
			var actualMethod = PickCircleConstructionMethod(actualPhysToys);
			var defaultMethod = ConstructionMethod.FitToPoints;
			if (nominalMethod != ConstructionMethod.Unknown) {
				defaultMethod = nominalMethod;
			}
			else if (actualMethod != ConstructionMethod.Unknown) {
				defaultMethod = actualMethod;
			}

			return defaultMethod;
		}

		/// <summary>
		/// Based on data in an input list, either return SinglePointCircle, CylinderPlaneIntersection, ConePlaneIntersection,
		/// ConeCylinderIntersection, or Unknown.
		/// </summary>
		private static ConstructionMethod PickCircleConstructionMethod(List<PhysicalToy> inputToys) {
			// Tests run in a fixed order and each needs counts of exactly one, so one plane, one
			// cylinder and one cone give CylinderPlaneIntersection, while two planes and one
			// cylinder fall through. Points are counted through IPointReducible.
			var bestMatchMethod = ConstructionMethod.Unknown;
			var planes = inputToys.GetSpecificToys<PlaneToy>();
			var cylinders = inputToys.GetSpecificToys<CylinderToy>();
			var points = inputToys.GetSpecificToys<IPointReducible>();
			var cones = inputToys.GetSpecificToys<ConeToy>();

			if (planes.Count == 1 && cylinders.Count == 1) {
				bestMatchMethod = ConstructionMethod.CylinderPlaneIntersection;
			}
			else if (planes.Count == 1 && cones.Count == 1) {
				bestMatchMethod = ConstructionMethod.ConePlaneIntersection;
			}
			else if (cylinders.Count == 1 && cones.Count == 1) {
				bestMatchMethod = ConstructionMethod.ConeCylinderIntersection;
			}
			else if (planes.Count == 1 && points.Count == 1) {
				bestMatchMethod = ConstructionMethod.SinglePointCircle;
			}

			return bestMatchMethod;
		}

		public override bool BuildIt(InputBucket data, Construction construction, List<SpawnedChange> spawnedChanges) {
			// Clearing both results first means any early return leaves no method or circularity
			// from a previous run.
			LastConstructionMethod = ConstructionMethod.Unknown;
			lastCircularity = null;
			var building = construction.GetMetrologyBuilding();
			// The building supplies the GDT evaluation method and the units feed the circularity
			// checks, so both are required before any work.
			if (building == null) {
				return false;
			}

			var buildingUnits= construction.GetBuildingUnits();
			if (buildingUnits == null) {
				return false;
			}

			// For each vector group: when enabled, an existing one is only emptied here and
			// refilled by ComputeResultsRequiringNominalAndActual; when disabled, it is deleted.
			if (TypedSettings.MakeVectorGroupForNominalAxisToActualCenter) {
				construction.GetVectorGroupResult1()?.Clear();
			}
			else {
				construction.DeleteVectorGroupResult1();
			}

			if (TypedSettings.MakeVectorGroupForNominalCenterToActualCenter) {
				construction.GetVectorGroupResult2()?.Clear();
			}
			else {
				construction.DeleteVectorGroupResult2();
			}
			List<Toy> constructionInputs;
			// The inputs are read while holding the construction's monitor, so this read is
			// serialized with any other code that locks the same object.
			lock (construction) {
				constructionInputs = data.GetChildToysAndDrillContainers();
			}

			if (CheckForInvalidConstructionInputs(constructionInputs)) {
				construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_inputs);
				return false;
			}

			// Decide which method of construction to use, if more than one exists
			// (example - an intersection of two flat cylinders can yield an ellipse or a circle;
			// the programmer has to decide which construction method applies. In this case
			// we choose the one which more closely describes the method that the metrologist uses
			// to measure a circle, which is by fitting it to selected points on a feature.)
			var constructionMethod = PickComputationMethod(constructionInputs);
			// Given the Auto logic above, this failure arises only when the desired method itself
			// is Unknown.
			if (constructionMethod == ConstructionMethod.Unknown) {
				construction.ReasonComputationIsInvalid =
					Strings.GetKey(() => Strings.Could_not_determine_computation_method);
				return false;
			}
			// Dropping the feature extraction cloud whenever another method is used keeps points
			// from an earlier extraction from being kept alongside the new result.
			if (constructionMethod != ConstructionMethod.ExtractFromCloud) {
				construction.DeleteFeatureExtractionCloud();
			}

			// split input toys into actual and nominal sets
			( List<PhysicalToy> nominalInputToys, List<PhysicalToy> actualInputToys)
				= constructionInputs.GetNominalAndActualToys();

			var actualToys = actualInputToys.OfType<Toy>().ToList();

			var nominalInputList = nominalInputToys.ToList<Toy>();

			// One invalid physical input discards all actual inputs, so later count checks fail,
			// such as Missing_a_single_plane or Missing_a_single_point.
			if (data.AreAnyPhysicalInputsInvalid(actualToys)) {
				actualToys.Clear();
			}

			// This plane comes from the construction's single-input plane setting, not from the
			// plane toys among the inputs.
			var actualPlaneToy = construction.GetSingleInputPlaneToy();
			var actualPointsInBounds = actualToys.ExtractPointsOrReduciblePoints();
			var actualPlaneInputs = actualToys.GetSpecificToys<IPlanar>();
			var actualConeInputs = actualToys.GetSpecificToys<ConeToy>();
			var actualCylinderInputs = actualToys.GetSpecificToys<CylinderToy>();

			// The same all-or-nothing rule applies to the nominal inputs; clearing them only
			// suppresses the optional computed nominal in the branches below.
			if (data.AreAnyPhysicalInputsInvalid(nominalInputList)) {
				nominalInputList.Clear();
			}

			var nominalPointsInBounds = nominalInputList.ExtractPointsOrReduciblePoints();
			var nominalPlaneInputs = nominalInputList.GetSpecificToys<IPlanar>();
			var nominalConeInputs = nominalInputList.GetSpecificToys<ConeToy>();
			var nominalCylinderInputs = nominalInputList.GetSpecificToys<CylinderToy>();


			// The reversal is applied once, after every branch; FitToPoints turns it off, so
			// fitted circles are never reversed here.
			var reverseDirection = TypedSettings?.Planar.ReverseDirection ?? false;
			var newCircle = new Circle();

			if (constructionMethod == ConstructionMethod.FitToPoints) {
				reverseDirection = false;
				var fit = GeometryFit.MakeProperFitType(newCircle);
				if (fit == null) {
					return false;
				}

				// With at least as many nominal points as actual ones, the nominal points are
				// fitted separately and kept as the computed nominal only when their max fit error
				// is within FitComputedNominalTolerance. A missing result set is compared as 10.0,
				// so it passes only when that tolerance is at least 10.0.
				if (nominalPointsInBounds.Count >= actualPointsInBounds.Count) {
					var pretendFit = GeometryFit.MakeProperFitType(newCircle);
					GeometryFitHelper.PushDataIntoFit(nominalPointsInBounds, pretendFit);
					if (pretendFit.GuessAndRunFit()) {
						if ((pretendFit.GetFitResults()?.Max ?? 10.0) <= FitComputedNominalTolerance) {
							lastComputedNominal = new CircleToy {
								CircleGeom = (Circle) pretendFit.GetGeometryFromParams()
							};
						}
					}
				}


				// The fit has to be a CircleFit because planar, radial and algorithm settings are
				// set through that type.
				var cFit = fit as CircleFit;
				if (cFit == null) {
					return false;
				}

				// The single-input plane, if any, is passed with the points so the fit can use its
				// bounded geometry.
				GeometryFitHelper.PushDataIntoFit(actualPointsInBounds, fit, actualPlaneToy?.BoundedPlaneGeom);
				GeometryFitHelper.PushPlanarSettingsIntoFit(TypedSettings.Planar, cFit);
				GeometryFitHelper.PushRadialSettingsIntoFit(TypedSettings.Radial, cFit);
				cFit.desiredFitType = TypedSettings.DesiredFitAlgorithm;
				// ignore planar offset if we have a single plane as input, since mnp2 can't decide how to
				// orient a circle to fit, let alone find the center of the circle.
				if (actualPlaneToy != null) {
					cFit.IgnorePlanarOffset = true;
				}

				// Any fit failure is reported as insufficient data.
				if (!fit.GuessAndRunFit()) {
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
					return false;
				}

				newCircle = (Circle) fit.GetGeometryFromParams();

				// The computed nominal takes the actual's normal convention and axis sense, so
				// nominal and actual describe the circle with the same orientation.
				var nomCircle = lastComputedNominal?.GetGeometry() as Circle;
				if (nomCircle != null) {
					nomCircle.InwardPositiveNormals = newCircle.InwardPositiveNormals;
					nomCircle.FlipZAxisToMatchDesired(newCircle.GetAxis());
				}

				// Fit results and the error set are stored on the construction for later
				// reporting.
				construction.LastFitResults = fit.GetFitResults();
				construction.LastErrorSet = GeometryFitHelper.GetErrorSet(fit);

				// Each fitted point keeps its probing direction and offset for the form check;
				// Select is lazy and runs inside the evaluation.
				var gdtPositions = fit.points.Select(fitPt => (new GDTMeasurement(fitPt.pt, fitPt.probingDir, fitPt.offset)));

				var fitResults = 0.0;
				var resultStr = "";
				var methodCode = building.SettingsBucket.GDTEvaluationMethod;
				// On success the circularity is kept for criteria and GetLastFormCheckResult; on
				// failure only a warning is logged and lastCircularity stays null.
				if (ProviderStubHub.GDTAnalysis.EvaluateSimpleFormCheck(
						GDTSimpleFormCheckType.Circularity,
						gdtPositions,
						newCircle,
						buildingUnits,
						methodCode,
						ref fitResults,
						ref resultStr)) {
					lastCircularity = fitResults;
				}
				else {
					logger.Warn($"CircleBehavior: Circularity check failed: {resultStr}");
				}

				logger.Info($@"Circle COVERAGE = {fit.GetCoverageFactor()}");
				// Coverage is logged for diagnostics, and the fitted points are handed to the
				// parent construction for its optional vector group.
				parentConstruction.MakeVectorGroupForFitToPointsIfNeeded(fit.points);
			}
			else if (constructionMethod == ConstructionMethod.ExtractFromCloud) {
				// Cloud operations stop here with a licensing reason when the entitlement blocks
				// them.
				if (ProviderStubHub.Entitlement.IsBlockingCloudOperations) {
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.License_does_not_include_cloud_operations);
					return false;
				}
				logger.Info("Extracting circle from clouds....");
				var totalTimer = Stopwatch.StartNew();
				var timer = Stopwatch.StartNew();
				// Extraction is seeded from a circle, either the filter geometry or the nominal;
				// any other toy type ends the build.
				var nominalCircle = construction.GetFilterGeometryOrNominal() as CircleToy;
				if (nominalCircle == null) {
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_nominal_geometry);
					return false;
				}

				var clouds = Construction.PickCloudsForExtraction(constructionInputs).ToList();

				if (!clouds.Any()) {
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_cloud_data);
					return false;
				}

				var extractor = new CircleExtraction(nominalCircle.CircleGeom);
				// With a single-input plane, its geometry is handed to the extractor as the
				// projection plane.
				if (actualPlaneToy != null) {
					extractor.projectionPlaneInWorld = actualPlaneToy.BoundedPlaneGeom;
				}

				TypedSettings?.CloudExtractionSettings?.ApplyToExtractionClassParameters(extractor);

				// Only cloud points inside the extractor's world bounding box are collected, which
				// limits how much data the extraction reads.
				var boundBoxWorld = extractor.GetBoundingBoxInWorld();

				var localPoints = new GarsaliaThreadSafeList<NPoint>();

				var po = new ParallelOptions { MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads() };

				// Clouds are read in parallel into a thread-safe list, so the order of points
				// across clouds can differ between runs.
				Parallel.ForEach(clouds, po, cloudToy =>
					{
						localPoints.AddRange(cloudToy.GetPointsInBoundingBox(boundBoxWorld));
					});
				logger.Debug($"  Cloud Spatial GetInBox grabbed {localPoints.Count} in {timer.Elapsed}");
				timer.Restart();

				extractor.SetData(localPoints);
				if (!extractor.ExtractGeometry()) {
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
					return false;
				}

				logger.Debug($"  Extraction {timer.Elapsed}");
				timer.Restart();
				newCircle = (Circle)extractor.extractedGeometryInWorld;
				construction.LastFitResults = extractor.extractionResults;
				construction.LastErrorSet = GeometryFitHelper.GetErrorSet(extractor.extractionFitErrors);
				construction.SoleInputInstrument = MetrologyBuildingToy.GetSoleInstrument(clouds);
				// Extracted points are stored as plain points; without any, the cloud is removed
				// so it cannot show stale data.
				if (extractor.extractionPointsInWorld != null) {
					// Extracted points may or may not have associated normals, so just store plain points in a CloudToy
					var feCloud = construction.GetFeatureExtractionCloudOrAdd();
					feCloud.Clear();
					feCloud.AddPoints(extractor.extractionPointsInWorld);
				}
				else {
					construction.DeleteFeatureExtractionCloud();
				}

				// also, GDT evaluations may use previously extracted clouds, which had vector data cached in them.
				// so add sufficient vector information to these points.  Clouds that simply hold a series of unassociated
				// points can't be used as inputs for evaluations that require vector information, such as a flatness check.
				if (extractor.extractionPointsInWorldForGDT != null) {
					// These measurements carry no probing direction and a zero offset, unlike
					// those built in the fit branch.
					var gdtMeasurements = extractor.extractionPointsInWorldForGDT.Select(fitPt =>
						(new GDTMeasurement(fitPt.ToNVector(), null, 0)));

					var fitResults = 0.0;
					var resultStr = "";
					var methodCode = building.SettingsBucket.GDTEvaluationMethod;
					if (ProviderStubHub.GDTAnalysis.EvaluateSimpleFormCheck(
							GDTSimpleFormCheckType.Circularity,
							gdtMeasurements,
							newCircle,
							buildingUnits,
							methodCode,
							ref fitResults,
							ref resultStr)) {
						lastCircularity = fitResults;
					}
					else {
						logger.Warn($"CircleBehavior: Circularity check failed: {resultStr}");
					}

					// The extracted GDT points are passed to the typed construction, and nothing
					// happens when that is null.
					TypedConstruction?.SetExtractionPointsForGDT(extractor.extractionPointsInWorldForGDT);
				}

				logger.Info($"Circle result: {construction.LastFitResults}, TOTAL TIME: {totalTimer.Elapsed}");
			}
			else if (constructionMethod == ConstructionMethod.SinglePointCircle) {
				// The projection plane comes either from the nominal circle or from an actual
				// plane input. Only the second path tries to compute a nominal.
				if (TypedSettings.UseNominalCircleForSinglePointCircleProjectionPlane) {
					var nominalCirclePlane = construction.GetNominal() as IPlanar;
					if (nominalCirclePlane == null) {
						construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_planar_nominal);
						return false;
					}

					if (actualPointsInBounds.Count != 1) {
						construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_point);
						return false;
					}

					// Builds the circle from the plane, the single point and its target offset; a
					// failure is reported as the point's distance to the plane exceeding the probe
					// radius.
					if (!GARSALIA.Geometry.CircleFactory.MakeCircle(
							nominalCirclePlane.GetPlane(),
							actualPointsInBounds.First().Point,
							actualPointsInBounds.First().GetTargetOffset(),
							out newCircle,
							out _)) {
						construction.ReasonComputationIsInvalid = Strings.GetKey(() =>
							Strings.Point_to_plane_distance_exceeds_probe_radius);
						return false;
					}
				}
				else {
					// The computed nominal is optional: if nominal inputs are missing or
					// MakeCircle fails, the build carries on with the actual inputs.
					if (nominalPlaneInputs.Count == 1 &&
					    nominalPointsInBounds.Count == 1 &&
					    GARSALIA.Geometry.CircleFactory.MakeCircle(nominalPlaneInputs.First().GetPlane(),
						    nominalPointsInBounds.First().Point,
						    nominalPointsInBounds.First().GetTargetOffset(),
						    out var computedNominalCircle,
						    out _)) {
						lastComputedNominal = new CircleToy { CircleGeom = computedNominalCircle };
					}

					if (actualPlaneInputs.Count != 1) {
						construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_plane);
						return false;
					}

					if (actualPointsInBounds.Count != 1) {
						construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_point);
						return false;
					}

					if (!GARSALIA.Geometry.CircleFactory.MakeCircle(actualPlaneInputs.First().GetPlane(),
						    actualPointsInBounds.First().Point,
						    actualPointsInBounds.First().GetTargetOffset(),
						    out newCircle,
						    out _)) {
						construction.ReasonComputationIsInvalid = Strings.GetKey(() =>
							Strings.Point_to_plane_distance_exceeds_probe_radius);
						return false;
					}
				}
			}
			else if (constructionMethod == ConstructionMethod.CylinderPlaneIntersection) {
				// Same pattern as the other intersections: the nominal circle is built when
				// possible, then exactly one actual cylinder and one actual plane are required.
				if (nominalCylinderInputs.Count == 1 && nominalPlaneInputs.Count == 1 &&
				    GARSALIA.Geometry.CircleFactory.MakeCircle(nominalPlaneInputs.First().GetPlane(),
					    nominalCylinderInputs.First().CylinderGeom,
					    out var computedNominalCircle,
					    out _)) {
					lastComputedNominal = new CircleToy { CircleGeom = computedNominalCircle };
				}

				if (actualCylinderInputs.Count != 1) {
					construction.ReasonComputationIsInvalid =
						Strings.GetKey(() => Strings.Missing_a_single_cylinder);
					return false;
				}

				if (actualPlaneInputs.Count != 1) {
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_plane);
					return false;
				}

				// A failed intersection ends the build with Intersection_not_found, and the actual
				// toy keeps its earlier geometry.
				if (!GARSALIA.Geometry.CircleFactory.MakeCircle(actualPlaneInputs.First().GetPlane(),
					    actualCylinderInputs.First().CylinderGeom,
					    out newCircle,
					    out _)) {
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Intersection_not_found);
					return false;
				}
			}
			else if (constructionMethod == ConstructionMethod.ConePlaneIntersection) {
				// The nominal cone and plane are intersected only when exactly one of each is
				// present.
				if (nominalConeInputs.Count == 1 && nominalPlaneInputs.Count == 1 &&
				    GARSALIA.Geometry.CircleFactory.MakeCircle(nominalPlaneInputs.First().GetPlane(),
					    nominalConeInputs.First().ConeGeom,
					    out var computedNominalCircle,
					    out _)) {
					lastComputedNominal = new CircleToy { CircleGeom = computedNominalCircle };
				}

				if (actualConeInputs.Count != 1) {
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_cone);
					return false;
				}

				if (actualPlaneInputs.Count != 1) {
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_plane);
					return false;
				}

				if (!GARSALIA.Geometry.CircleFactory.MakeCircle(actualPlaneInputs.First().GetPlane(),
					    actualConeInputs.First().ConeGeom,
					    out newCircle,
					    out _)) {
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Intersection_not_found);
					return false;
				}
			}
			else if (constructionMethod == ConstructionMethod.ConeCylinderIntersection) {
				// For the cone-cylinder case, MakeCircle takes the cone geometry first and the
				// cylinder second, for both nominal and actual.
				if (nominalConeInputs.Count == 1 && nominalCylinderInputs.Count == 1 &&
				    GARSALIA.Geometry.CircleFactory.MakeCircle(nominalConeInputs.First().ConeGeom,
					    nominalCylinderInputs.First().CylinderGeom,
					    out var computedNominalCircle,
					    out _)) {
					lastComputedNominal = new CircleToy { CircleGeom = computedNominalCircle };
				}

				if (actualConeInputs.Count != 1) {
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_a_single_cone);
					return false;
				}

				if (actualCylinderInputs.Count != 1) {
					construction.ReasonComputationIsInvalid =
						Strings.GetKey(() => Strings.Missing_a_single_cylinder);
					return false;
				}

				if (!GARSALIA.Geometry.CircleFactory.MakeCircle(actualConeInputs.First().ConeGeom,
					    actualCylinderInputs.First().CylinderGeom,
					    out newCircle,
					    out _)) {
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Intersection_not_found);
					return false;
				}
			}

			if (reverseDirection) {
				newCircle.ReverseNormalDirection();
			}

			// The method is recorded only once a circle has been produced.
			LastConstructionMethod = constructionMethod;
			var toy = construction.GetActualPhysicalToyOrAdd() as CircleToy;
			if (toy != null) {
				toy.CircleGeom = newCircle;
				toy.Name = $@"{construction.Name} {Strings.Actual}";
				// Cloud extraction may already have set the sole instrument; otherwise it is
				// derived from the actual physical inputs.
				if (construction.SoleInputInstrument == null) {
					construction.SoleInputInstrument = MetrologyBuildingToy.GetSoleInstrument(actualInputToys.OfType<PhysicalToy>());
				}
			}


			return true;
		}

		/// <summary>
		/// Delegates to the shared worker with the actual geometry.
		/// </summary>
		public override bool AutoExtractNearbyNominal(GeometryBase actualGeom) {
			return AutoExtractNearbyNominalWorker(actualGeom);
		}

		/// <summary>
		/// Returns a result set for the parent construction in the frame of reference specified.
		/// </summary>
		public override CriteriaSet GetCriteriaSetInFrame(NTransform frameOfReference) {
			// Criteria come from the parent construction, so without one the method logs an error
			// and returns null.
			if (parentConstruction == null) {
				logger.Error("GetCriteriaSetInFrame - parent constructon not set!!");
				return null;
			}

			// Circle-specific items are appended to the base set, or to a new set when the base
			// returns none.
			var set = (base.GetCriteriaSetInFrame(frameOfReference) ?? new CriteriaSet());
			var nominal = parentConstruction.GetNominalOrComputedNominal();
			var actual = parentConstruction.GetActualPhysicalToy();

			var coorData = new CriteriaCoordinate();
			// Only valid toys supply coordinates; delta and components are computed from whichever
			// side is present.
			if (nominal != null && nominal.Valid) {
				coorData.Nominal = nominal.GetNVector();
			}

			if (actual != null && actual.Valid) {
				coorData.Actual = actual.GetNVector();
			}

			coorData.ComputeDelta();
			CriteriaLength xComp;
			CriteriaLength yComp;
			CriteriaLength zComp;
			CriteriaLength magComp;

			// The center's x, y, z and distance deltas are expressed in the given frame and
			// labelled with origin tags.
			coorData.GetComponentCriteriaInFrame(frameOfReference, out xComp, out yComp, out zComp, out magComp);
			xComp.Name = $"{Strings.Center} {Strings.X}";
			xComp.Tag = Criteria.Type.OriginX;
			yComp.Name = $"{Strings.Center} {Strings.Y}";
			yComp.Tag = Criteria.Type.OriginY;
			zComp.Name = $"{Strings.Center} {Strings.Z}";
			zComp.Tag = Criteria.Type.OriginZ;
			magComp.Name = Strings.Distance;
			magComp.Tag = Criteria.Type.OriginMag;
			CriteriaLength rComp;
			CriteriaAngle thetaComp;
			CriteriaLength cylRComp;
			CriteriaLength cylZComp;
			// Cylindrical components of the center are computed too; only r and theta are named
			// and added to the set.
			coorData.GetComponentCriteriaCylindricInFrame(frameOfReference, out rComp, out thetaComp, out cylRComp,
				out cylZComp);
			thetaComp.UnwrapAngles(false);
			rComp.Name = $"{Strings.Center} {Strings.r}";
			rComp.Tag = Criteria.Type.OriginR;
			thetaComp.Name = $"{Strings.Center} {Strings.theta}";
			thetaComp.Tag = Criteria.Type.OriginTheta;
			NUnitVector nominalAxis = null;
			// only show 0 for both nominal and actual if there are nominals and actuals
			CriteriaAngle criteriaAngleBetweenName = new CriteriaAngle
				{ Name = Strings.Angle_Between, Tag = Criteria.Type.AngleBetween, Nominal = 0.0 };
			if (nominal is IDirection nomID) {
				if (actual is IDirection actID) {
					if (nominal.Valid && actual.Valid) {
						nominalAxis = nomID.GetDirection();
						var actualAxis = actID.GetDirection();
						criteriaAngleBetweenName.Actual = nominalAxis.AngleBetweenIgnoreSign(actualAxis);
						criteriaAngleBetweenName.ComputeDelta();
					}
				}
			}

			var criteriaRadius = new CriteriaLength { Name = Strings.Radius, Tag = Criteria.Type.Radius };
			var criteriaDiameter = new CriteriaLength { Name = Strings.Diameter, Tag = Criteria.Type.Diameter };
			// Diameter is twice the radius on each side: a radius of 5.02 gives 10.04.
			if (nominal is IRadius nomRadius && nominal.Valid) {
				criteriaRadius.Nominal = nomRadius.Radius;
				criteriaDiameter.Nominal = criteriaRadius.Nominal * 2;
			}

			if (actual is IRadius actualRadius && actual.Valid) {
				criteriaRadius.Actual = actualRadius.Radius;
				criteriaDiameter.Actual = criteriaRadius.Actual * 2;
			}

			criteriaRadius.ComputeDelta();
			criteriaDiameter.ComputeDelta();


			CriteriaLength criteriaCircularity = new CriteriaLength
				{ Name = Strings.Circularity, Tag = Criteria.Type.Circularity, Nominal = 0.0 };
			// Circularity has nominal 0 and takes its actual value from the latest BuildIt only.
			if (lastCircularity.HasValue) {
				criteriaCircularity.Actual = lastCircularity;
				criteriaCircularity.ComputeDelta();
			}

			CriteriaLength distanceToAxis = new CriteriaLength
				{ Name = Strings.Distance_To_Axis, Tag = Criteria.Type.DistanceToAxis};
			// The nominal axis is set only in the angle block above, so distance to axis is filled
			// only when both toys are directional and valid.
			if (coorData.Nominal != null && nominalAxis != null && coorData.Actual != null) {
				double distToAxis =
					coorData.Actual.DistanceFromAxisToPoint(coorData.Nominal, nominalAxis);
				distanceToAxis.Actual = distToAxis;
				distanceToAxis.Nominal = 0;
				distanceToAxis.ComputeDelta();
			}

			// The set keeps items in the order they are added here.
			set.Items.Add(xComp);
			set.Items.Add(yComp);
			set.Items.Add(zComp);
			set.Items.Add(criteriaDiameter);
			set.Items.Add(criteriaCircularity);
			set.Items.Add(distanceToAxis);
			set.Items.Add(magComp);
			set.Items.Add(criteriaAngleBetweenName);
			set.Items.Add(rComp);
			set.Items.Add(thetaComp);
			AddMaxFitErrorToCriteriaSetIfNeeded(set);
			return set;
		}


		public override ToleranceSet GenerateDefaultToleranceSet(double lengthTolerance, double angleTolerance,
			double featureFitTolerance) {
			// Each group is added only for a positive tolerance. For example, length 0.05 with
			// angle and fit 0 adds eight length items; all three at or below 0 return null.
			var toleranceSet = new ToleranceSet();
			if (lengthTolerance > 0) {
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginX, lengthTolerance));
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginY, lengthTolerance));
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginZ, lengthTolerance));
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginMag, lengthTolerance));
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginR, lengthTolerance));
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.Diameter, lengthTolerance));
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.Circularity, lengthTolerance));
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.DistanceToAxis, lengthTolerance));
			}

			if (angleTolerance > 0) {
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.AngleBetween, angleTolerance));
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginTheta, angleTolerance));
			}

			if (featureFitTolerance > 0) {
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.MaxFitError, featureFitTolerance));
			}

			if (toleranceSet.Any()) {
				return toleranceSet;
			}

			return null;
		}

		/// <summary>
		/// Returns position and direction error values.
		/// </summary>
		/// <param name="construction">Construction to measure</param>
		/// <returns>double[] - values for position and direction error.</returns>
		public override Tuple<double[], double[]> GetLinearAndAngularErrors(Construction construction) {
			// Null is returned for a missing or invalid nominal or actual, or when the nominal has
			// no transform.
			var nominal = construction?.GetNominalOrComputedNominal();
			var actual = construction?.GetActual() as PhysicalToy;
			if (nominal == null || actual == null) {
				return null;
			}

			if (!nominal.Valid || !actual.Valid) {
				return null;
			}

			var centerPosition = actual.GetPosition();
			var centerDirection = actual.GetDirection();
			var centerNominalTransform = nominal.Transform;
			if (centerNominalTransform == null) {
				return null;
			}

			// The actual center is mapped through the negated nominal transform and only its x and
			// y are returned; the direction yields two angular deviations in the nominal frame.
			var nominalCenterPosition = (!centerNominalTransform) * centerPosition;
			var (item1, item2) =
				centerDirection.GetAngularDeviationFromZAxisInFrame(centerNominalTransform);
			var thetaAngle = item1;
			var phiAngle = item2;
			return new Tuple<double[], double[]>(new[] { nominalCenterPosition.x, nominalCenterPosition.y },
				new[] { thetaAngle, phiAngle });
		}

		public override void PostDeserialize() {
			// The settings are restored before the schema check, and _schema is then set to the
			// current number.
			base.PostDeserialize();
			if (TypedSettings == null) {
				Settings = new CircleBehaviorSettings();
			}

			if (_schema < FileSchema) {
				ConvertLegacyConstructionMethodToNonLegacy(desiredConstructionMethod, lastConstructionMethod);
			}

			_schema = FileSchema;
		}

		/// <summary>
		/// Circle-specific GDT checks are appended to the base list.
		/// </summary>
		public override List<Type> ValidGdtCheckTypesForBehavior() {
			var validTypes = base.ValidGdtCheckTypesForBehavior();
			validTypes.Add(typeof(GDTCheckDiameterToy));
			validTypes.Add(typeof(GDTCheckRadiusToy));
			validTypes.Add(typeof(GDTCheckCircularityToy));
			validTypes.Add(typeof(GDTCheckCylindricityToy));
			validTypes.Add(typeof(GDTCheckTruePositionToy));
			validTypes.Add(typeof(GDTCheckCompositeTruePositionToy));
			validTypes.Add(typeof(GDTCheckConcentricityToy));
			validTypes.Add(typeof(GDTCheckCircularRunoutToy));
			validTypes.Add(typeof(GDTCheckTotalRunoutToy));
			return validTypes;
		}

		public override bool CanBeDatum => true;
	}
}
