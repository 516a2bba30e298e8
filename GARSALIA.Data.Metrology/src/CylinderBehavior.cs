/*
 * Builds a cylinder feature from measured inputs and reports it for inspection. BuildIt reads the
 * input toys and resolves a construction method: fit to discrete points, fit to point clouds, or
 * extract from clouds around a reference cylinder. It then computes the geometry, runs a
 * cylindricity form check on the two paths that support one, and writes the result into the
 * construction's actual toy. The cylindricity it stores is read later by GetLastFormCheckResult
 * and GetCriteriaSetInFrame, so both reflect only the most recent build. CylinderBehaviorSettings
 * holds the options BuildIt consults, and CylinderCloudExtractionSettings passes an edge offset to
 * the extractor.
 */
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting.Geometry;
using GARSALIA.GDT;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;


namespace GARSALIA.Data.Metrology
{
	/// <summary>
	/// Serializable behavior that turns a construction's inputs into a cylinder. The constructor
	/// puts a CylinderBehaviorSettings into Settings, and PostDeserialize restores one when
	/// Settings holds none, because BuildIt reads TypedSettings members without a null check on the
	/// point-fit and cloud-fit paths.
	/// </summary>
	[Serializable]
	public class CylinderBehavior : GeometryBehavior
	{
		/// <summary>
		/// Creates the toy type this behavior works with, a new empty CylinderToy.
		/// </summary>
		public override MetrologyBuildingToy MakeToy()
		{
			return new CylinderToy();
		}

		/// <summary>
		/// Cast view of Settings; yields null instead of throwing when Settings holds some other
		/// settings type.
		/// </summary>
		public CylinderBehaviorSettings TypedSettings { get { return Settings as CylinderBehaviorSettings; } }

		#region Backing Fields

		/// <summary>
		/// Current serialization schema; PostDeserialize compares _schema against it and then
		/// stamps _schema with it.
		/// </summary>
		[NonSerialized] private const int FileSchema = 1;
		/// <summary>
		/// OptionalField lets older streams without this field load; field initializers don't run
		/// during deserialization, so it is then zero, which PostDeserialize treats as a legacy
		/// stream needing migration.
		/// </summary>
		[OptionalField(VersionAdded = 1)] private int _schema = 1;

		// deprecated, moved to cylinder behavior settings
		private CylinderConstructionMethod desiredConstructionMethod = CylinderConstructionMethod.Auto;
		/// <summary>
		/// Read only by PostDeserialize, which passes it with desiredConstructionMethod to the
		/// legacy migration when _schema is below 1.
		/// </summary>
		private CylinderConstructionMethod lastConstructionMethod;

		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CylinderBehavior");

		#endregion Backing Fields

		#region Constructors

		public CylinderBehavior()
		{
			Settings = new CylinderBehaviorSettings();
		}

		#endregion Constructors

		#region Properties

		/// <summary>
		/// Choices offered for selection; Auto is resolved by PickComputationMethod into one of the
		/// other three at build time.
		/// </summary>
		[NonSerialized]
		private static readonly HashSet<ConstructionMethod> AvailableConstructionMethods = new HashSet<ConstructionMethod>
		{
			ConstructionMethod.Auto,
			ConstructionMethod.FitToPoints,
			ConstructionMethod.FitToCloud,
			ConstructionMethod.ExtractFromCloud,
		};

		public override string DescriptiveName { get { return Strings.Cylinder; } }

		/// <summary>
		/// Discrete targets are accepted only when the method can resolve to point fitting, that is
		/// Auto or FitToPoints.
		/// </summary>
		public override bool CanUseTargets { get { return DesiredConstructionMethod == ConstructionMethod.Auto || DesiredConstructionMethod == ConstructionMethod.FitToPoints; } }
		/// <summary>
		/// Clouds are accepted under Auto or either cloud-based method.
		/// </summary>
		public override bool CanUseClouds { get { return DesiredConstructionMethod == ConstructionMethod.Auto || DesiredConstructionMethod == ConstructionMethod.ExtractFromCloud || DesiredConstructionMethod == ConstructionMethod.FitToCloud; } }

		public override HashSet<ConstructionMethod> SelectableConstructionMethods { get { return AvailableConstructionMethods; } }

		/// <summary>
		/// Cylindricity from the latest successful form check; reset at the start of each build, so
		/// it stays null after an early failure, a FitToCloud build, or a failed check.
		/// </summary>
		private double? lastCylindricity;

		#endregion Properties

		/// <summary>
		/// Pairs the stored cylindricity with its check type, or returns null when the last build
		/// captured none.
		/// </summary>
		public override (double Value, GDTSimpleFormCheckType Type)? GetLastFormCheckResult()
		{
			if (!lastCylindricity.HasValue) 
				return null;

			return (lastCylindricity.Value, GDTSimpleFormCheckType.Cylindricity);
		}

		/// <summary>
		/// Computes a cylinder from the points and input toys.
		/// Stuffs the resulting cylinder into the actual toy, and then gives that actual toy
		/// to the output, according to the chosen ConstructionMethod
		/// </summary>
		/// <param name="data"></param>
		/// <param name="spawnedChanges">Changes made to Yellowfin features that spawned this computation</param>
		/// <returns></returns>
		public override bool BuildIt(InputBucket data, Construction construction, List<SpawnedChange> spawnedChanges)
		{
			// Resetting first means any early return leaves no method or cylindricity from the
			// previous build.
			LastConstructionMethod = ConstructionMethod.Unknown;
			lastCylindricity = null;

			var constructor = construction.GetMetrologyBuilding();
			if (constructor == null) return false;

			var units = construction.GetBuildingUnits();
			if (units == null) return false;

			List<Toy> inputToys;
			// Other code locking the same construction cannot run while the child list is being
			// read.
			lock (construction)
			{
				inputToys = data.GetChildToysAndDrillContainers();
			}

			// Invalid inputs abort before any method is chosen and record a reason on the
			// construction.
			if (CheckForInvalidConstructionInputs(inputToys))
			{
				construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_inputs);
				return false;
			}

			var cMethod = PickComputationMethod(inputToys);

			// Clean up extraction cloud if not extracting from cloud
			if (cMethod != ConstructionMethod.ExtractFromCloud)
			{
				construction.DeleteFeatureExtractionCloud();
			}

			// Inputs split into nominal and actual sets; when the invalid-input check returns true
			// for a set, that whole set is emptied rather than filtered.
			var (nominalInputs, actualInputs) = DataExtractionHelpers.GetNominalAndActualToys(inputToys);

			var nominals = nominalInputs.OfType<Toy>().ToList();
			var actuals = actualInputs.OfType<Toy>().ToList();

			if (data.AreAnyPhysicalInputsInvalid(nominals))
				nominals.Clear();

			var nomPts = DataExtractionHelpers.ExtractPointsOrReduciblePoints(nominals);
			var nomLines = nominals.GetSpecificToys<IPlanar>();

			if (data.AreAnyPhysicalInputsInvalid(actuals))
				actuals.Clear();

			var actPts = DataExtractionHelpers.ExtractPointsOrReduciblePoints(actuals);
			var actLines = actuals.GetSpecificToys<IPlanar>();

			/// START COMPUTATION

			Cylinder compGeom = new Cylinder();

			// Point fit path: a nominal-only fit is tried first when there are at least as many
			// nominal points as actual ones (8 nominal and 6 actual tries it, 4 and 6 skips it),
			// and its cylinder becomes lastComputedNominal only if its max error is within
			// FitComputedNominalTolerance.
			if (cMethod == ConstructionMethod.FitToPoints)
			{
				// first fit to nominal points in local coordinates
				var nomPointsFit = GeometryFit.MakeProperFitType(compGeom);

				if (nomPointsFit == null) return false;

				if (nomPts.Count >= actPts.Count)
				{
					var nominalFit = GeometryFit.MakeProperFitType(compGeom);

					GeometryFitHelper.PushDataIntoFit(nomPts, nominalFit);

					if (nominalFit.GuessAndRunFit())
					{
						var nominalFitMax = nominalFit.GetFitResults()?.Max ?? 10;

						if (nominalFitMax <= FitComputedNominalTolerance)
						{
							lastComputedNominal = new CylinderToy
							{
								CylinderGeom = (Cylinder)nominalFit.GetGeometryFromParams()
							};
						}
					}

				}

				// Despite its name, nomPointsFit is the fit that receives the actual points below;
				// fit is the same object seen as CylinderFit so the radial settings and algorithm
				// can be set on it.
				var fit = nomPointsFit as CylinderFit;

				if(fit == null) return false;

				// use all measured points for fit
				GeometryFitHelper.PushDataIntoFit(actPts, fit);
				GeometryFitHelper.PushRadialSettingsIntoFit(TypedSettings.Radial, fit);
				fit.desiredFitType = TypedSettings.DesiredFitAlgorithm;

				// A failed fit on the actual points ends the build with an insufficient-data
				// reason.
				if (!nomPointsFit.GuessAndRunFit())
				{
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
					return false;
				}

				compGeom = (Cylinder)nomPointsFit.GetGeometryFromParams();
				construction.LastFitResults = nomPointsFit.GetFitResults();
				construction.LastErrorSet = GeometryFitHelper.GetErrorSet(nomPointsFit);
				construction.SoleInputInstrument = MetrologyBuildingToy.GetSoleInstrument(actPts);

				/* Cylindricity Check - using local results from fit*/
				var points = nomPointsFit.points.Select(fitPt => new GDTMeasurement(fitPt.pt, fitPt.probingDir, fitPt.offset)); // in local space
				var measurand = 0.0;
				var errorMsg = "";
				if (ProviderStubHub.GDTAnalysis.EvaluateSimpleFormCheck(GDTSimpleFormCheckType.Cylindricity, points, compGeom, units, constructor.SettingsBucket.GDTEvaluationMethod, ref measurand, ref errorMsg))
				{
					lastCylindricity = measurand;
				}
				else
				{
					logger.Warn("CylinderBehavior: Cylindricity check failed: " + errorMsg);
				}

				logger.Info($"Cylinder COVERAGE = {nomPointsFit.GetCoverageFactor()}");

				// Make a vector group if we are using open points
				// Can only open points right now if we fit to points
				parentConstruction.MakeVectorGroupForFitToPointsIfNeeded(nomPointsFit.points);
			}
			else if (cMethod == ConstructionMethod.ExtractFromCloud)
			{
				// Cloud methods are refused when the entitlement blocks cloud operations, before
				// any cloud data is touched.
				if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
				{
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.License_does_not_include_cloud_operations);
					return false;
				}

				logger.Info("Extracting cylinder from clouds....");
				// sw0 times the whole extraction, while sw1 is restarted after each stage to log
				// per-stage timings.
				var sw0 = Stopwatch.StartNew();
				var sw1 = Stopwatch.StartNew();

				// Get geometry (nominal preferred)
				var cyl = construction.GetFilterGeometryOrNominal() as CylinderToy;
				// Extraction searches around a reference cylinder. Under Auto,
				// PickComputationMethod chooses FitToCloud when none exists, but an explicitly
				// chosen ExtractFromCloud reaches this point and stops here.
				if (cyl == null)
				{
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_nominal_geometry);
					return false;
				}

				GARSALIA.Fitting.Geometry.CylinderExtraction extractor = new GARSALIA.Fitting.Geometry.CylinderExtraction(cyl.CylinderGeom);
				// Settings are applied before the bounding box is requested, so extractor
				// parameters they change are in place when the box is computed.
				TypedSettings?.CloudExtractionSettings?.ApplyToExtractionClassParameters(extractor);

				// Fetch all points within bounding box
				var bbox = extractor.GetBoundingBoxInWorld();
				var cloudToys = Construction.PickCloudsForExtraction(inputToys).ToList();
				if (!cloudToys.Any())
				{
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_cloud_data);
					return false;
				}

				// Clouds are queried in parallel into a thread-safe list, so the order of points
				// from different clouds is not fixed between runs.
				var localPoints = new GarsaliaThreadSafeList<NPoint>();
				var parallelOptions = new ParallelOptions { MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads() };
				Parallel.ForEach(cloudToys, parallelOptions, cloudToy =>
				{
					localPoints.AddRange(cloudToy.GetPointsInBoundingBox(bbox));
				});
				logger.Debug($"  Cloud Spatial GetInBox {sw1.Elapsed}"); sw1.Restart();

				// feed into GARSALIA.Fitting for extraction of outliers
				extractor.SetData(localPoints);
				if (!extractor.ExtractGeometry())
				{
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
					return false;
				}
				logger.Debug($"  Extraction {sw1.Elapsed}"); sw1.Restart();

				// Extractor results are already in world coordinates, unlike the local-space
				// results of the point fit.
				compGeom = (Cylinder)extractor.extractedGeometryInWorld;
				construction.LastFitResults = extractor.extractionResults;
				construction.LastErrorSet = GeometryFitHelper.GetErrorSet(extractor.extractionFitErrors);
				construction.SoleInputInstrument = MetrologyBuildingToy.GetSoleInstrument(cloudToys);

				// Store off the points we used
				var localExtractionPoints = construction.GetFeatureExtractionCloudOrAdd();
				localExtractionPoints.Clear();
				localExtractionPoints.AddPoints(extractor.extractionPointsInWorld);

				/* Cylindricity Check - using world results from fit*/
				var points = extractor.extractionPointsInWorld.Select(fitPt => new GDTMeasurement(fitPt.ToNVector(), null, 0)); // in world space
				var measurand = 0.0;
				var errorMsg = "";
				if (ProviderStubHub.GDTAnalysis.EvaluateSimpleFormCheck(GDTSimpleFormCheckType.Cylindricity, points, compGeom, units, constructor.SettingsBucket.GDTEvaluationMethod, ref measurand, ref errorMsg))
				{
					lastCylindricity = measurand;
				}
				else
				{
					logger.Warn("CylinderBehavior: Cylindricity check failed: " + errorMsg);
				}

				// Set the points on the construction (only after form check is complete)
				TypedConstruction?.SetExtractionPointsForGDT(extractor.extractionPointsInWorldForGDT);

				logger.Info($"Cylinder result: {construction.LastFitResults}, TOTAL TIME: {sw0.Elapsed}");
			}
			else if (cMethod == ConstructionMethod.FitToCloud)
			{
				if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
				{
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.License_does_not_include_cloud_operations);
					return false;
				}

				// Cloud fit path needs no reference cylinder: it fits a sample of cloud points
				// bounded by MaxPointsToFit, rejects outliers using the sigma tolerance, and
				// refits once when any were removed.
				var tolerance = TypedSettings.FitToCloudSettings.OutlierSigmaTolerance;
				var numPts = TypedSettings.FitToCloudSettings.MaxPointsToFit;

				var cloudToys = Construction.PickCloudsForExtraction(inputToys).ToList();
				if (!cloudToys.Any())
				{
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_cloud_data);
					return false;
				}

				// Start out with iterative fit
				var cylFit = new CylinderFit();
				foreach (var pt in CloudDataHelper.GetLimitedNumberOfClippedCloudPoints(cloudToys, numPts))
				{
					cylFit.points.Add(new FitPoint() { pt = pt.GetNVector() });
				}

				// Run the fit using all of the points as initial conditions
				if (!cylFit.GuessAndRunFit())
				{
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
					return false;
				}

				// With zero rejections the first fit stands and no refit is run.
				var numRejected = cylFit.RemoveOutliers(tolerance);
				if (numRejected > 0)
				{
					logger.Debug($"Fit to cloud - rejected {numRejected}");

					// Re-run the fit without the rejected points
					if (!cylFit.RunFit())
					{
						construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
						return false;
					}
				}

				compGeom.Set(cylFit.GetGeometryFromParams() as Cylinder);

				construction.LastFitResults = cylFit.GetFitResults();
				construction.LastErrorSet = GeometryFitHelper.GetErrorSet(cylFit);

				// Make a vector group if we are using open points
				// Can only open points right now if we fit to points
				parentConstruction.MakeVectorGroupForFitToPointsIfNeeded(cylFit.points);
			}

			// Reversal applies to whichever method produced compGeom; null settings count as not
			// reversed.
			if (TypedSettings?.ReverseDirection ?? false)
				compGeom.Reverse();

			// Recorded only after geometry was produced, so any failed build leaves the method
			// Unknown.
			LastConstructionMethod = cMethod;

			// When the actual toy is not a CylinderToy, the result is not stored, yet the build
			// still reports success.
			var actualPhysical = construction.GetActualPhysicalToyOrAdd() as CylinderToy;
			if (actualPhysical != null)
			{
				actualPhysical.CylinderGeom = compGeom;
				actualPhysical.Name = $"{construction.Name} {Strings.Actual}";
				logger.Warn($"Cylinder {actualPhysical.Name} computed!  Axis: {compGeom.GetDirection()}");
			}

			return true;
		}

		/// <summary>
		/// Resolves Auto from the inputs. Cloud-indicating inputs give ExtractFromCloud when filter
		/// or nominal geometry exists, and FitToCloud when it doesn't; anything else gives
		/// FitToPoints. An explicit choice is returned unchanged even if the inputs don't suit it.
		/// </summary>
		public ConstructionMethod PickComputationMethod(List<Toy> inputToys)
		{
			if (DesiredConstructionMethod == ConstructionMethod.Auto)
			{
				if (IsCloudExtractionIndicatedByInput(inputToys))
				{
					if (parentConstruction.GetFilterGeometryOrNominal() == null)
					{
						return ConstructionMethod.FitToCloud;
					}

					return ConstructionMethod.ExtractFromCloud;
				}

				return ConstructionMethod.FitToPoints; // old base class default
			}

			return DesiredConstructionMethod;
		}

		/// <summary>
		/// Delegates to the shared worker with the actual geometry.
		/// </summary>
		public override bool AutoExtractNearbyNominal(GeometryBase actualGeom)
		{
			return AutoExtractNearbyNominalWorker(actualGeom);
		}

		/// <summary>
		/// Creates A <see cref="CriteriaSet"/> in the given <paramref name="frameOfReference"/>
		/// </summary>
		/// <param name="frameOfReference">This frame will be inverted when getting the <see cref="CriteriaSet"/></param>
		public override CriteriaSet GetCriteriaSetInFrame(NTransform frameOfReference)
		{
			// Without a parent there is no nominal or actual to compare, so null is returned
			// instead of an empty set.
			if (parentConstruction == null)
			{
				logger.Error("GetCriteriaSetInFrame - parent constructon not set!!");
				return null;
			}

			// Starts from the base class criteria, or from an empty set if the base returns none,
			// and appends the cylinder criteria to it.
			var set = base.GetCriteriaSetInFrame(frameOfReference) ?? new CriteriaSet();
			var nominal = parentConstruction.GetNominal();
			var actual = parentConstruction.GetActualPhysicalToy();

			// One coordinate criterion compares the nominal and actual position vectors; a side
			// stays unset when its toy is missing or invalid.
			var co = new CriteriaCoordinate();

			if (nominal != null && nominal.Valid)
				co.Nominal = nominal.GetNVector();
			if (actual != null && actual.Valid)
				co.Actual = actual.GetNVector();

			co.ComputeDelta();

			// position
			co.GetComponentCriteriaInFrame(frameOfReference, out var x, out var y, out var z, out var m);
			x.Name = Strings.Origin + " " + Strings.X;
			x.Tag = Criteria.Type.OriginX;
			y.Name = Strings.Origin + " " + Strings.Y;
			y.Tag = Criteria.Type.OriginY;
			z.Name = Strings.Origin + " " + Strings.Z;
			z.Tag = Criteria.Type.OriginZ;
			m.Name = Strings.Distance;
			m.Tag = Criteria.Type.OriginMag;

			// direction
			co.GetComponentCriteriaCylindricInFrame(frameOfReference, out var r, out var th, out var z2, out var m2);
			th.UnwrapAngles(); // don't need to unwrap again below
			r.Name = Strings.Origin + " " + Strings.r;
			r.Tag = Criteria.Type.OriginR;
			th.Name = Strings.Origin + " " + Strings.theta;
			th.Tag = Criteria.Type.OriginTheta;

			// radius
			var radius = new CriteriaLength
			{
				Name = Strings.Radius,
				Tag = Criteria.Type.Radius,
			};
			var diameter = new CriteriaLength
			{
				Name = Strings.Diameter,
				Tag = Criteria.Type.Diameter,
			};
			// Diameter is derived as twice the radius on each side, for example a radius of 5
			// gives a diameter of 10.
			if (nominal is IRadius nom && nominal.Valid)
			{
				radius.Nominal = nom.Radius;
				diameter.Nominal = radius.Nominal * 2;
			}

			if (actual is IRadius act && actual.Valid)
			{
				radius.Actual = act.Radius;
				diameter.Actual = radius.Actual * 2;
			}

			radius.ComputeDelta();
			diameter.ComputeDelta();

			// angle between
			var angleBetween = new CriteriaAngle
			{
				Name = Strings.Angle_Between,
				Tag = Criteria.Type.AngleBetween,
				Nominal = 0
			};

			if (nominal is IDirection nd)
			{
				if (actual is IDirection ad && nominal.Valid && actual.Valid)
				{
					NUnitVector nDir = nd.GetDirection(), aDir = ad.GetDirection();
					angleBetween.Actual = nDir.AngleBetweenIgnoreSign(aDir);
					angleBetween.ComputeDelta();
				}
			}

			// cylindricity - do not auto generate
			var cylindricity = new CriteriaLength
			{
				Name = Strings.Cylindricity,
				Tag = Criteria.Type.Cylindricity,
				Nominal = 0,
			};

			if (lastCylindricity.HasValue)
			{
				cylindricity.Actual = lastCylindricity;
				cylindricity.ComputeDelta();
			}

			// Diameter, cylindricity and the position criteria are appended after whatever the
			// base already supplied.
			set.Items.Add(angleBetween);
			set.Items.Add(diameter);
			set.Items.Add(cylindricity);
			set.Items.Add(m);
			set.Items.Add(x); set.Items.Add(y); set.Items.Add(z);
			set.Items.Add(r); set.Items.Add(th);

			// Quality values stored on behavior
			AddMaxFitErrorToCriteriaSetIfNeeded(set);

			return set;
		}

		/// <summary>
		/// Generates a set of tolerances for this construction
		/// </summary>
		/// <param name="lengthTolerance">The length tolerance</param>
		/// <param name="angleTolerance">The angle tolerance</param>
		/// <param name="featureFitTolerance">The feature fit tolerance</param>
		/// <returns>A ToleranceSet with the tolerances generated. If tolerance sets contains no tolerancves this method returns null</returns>
		public override ToleranceSet GenerateDefaultToleranceSet(double lengthTolerance, double angleTolerance, double featureFitTolerance)
		{
			// Each tolerance fills its own group of criteria: length covers origin components,
			// radial offset, diameter and cylindricity, and angle covers axis angle and theta. A
			// value of zero or less skips its group, so when all three are zero or less, the empty
			// set becomes null.
			var set = new ToleranceSet();

			if (lengthTolerance > 0)
			{
				set.SetOrAdd(new ToleranceItem(Criteria.Type.OriginX, lengthTolerance));
				set.SetOrAdd(new ToleranceItem(Criteria.Type.OriginY, lengthTolerance));
				set.SetOrAdd(new ToleranceItem(Criteria.Type.OriginZ, lengthTolerance));
				set.SetOrAdd(new ToleranceItem(Criteria.Type.OriginMag, lengthTolerance));
				set.SetOrAdd(new ToleranceItem(Criteria.Type.OriginR, lengthTolerance));
				set.SetOrAdd(new ToleranceItem(Criteria.Type.Diameter, lengthTolerance));
				set.SetOrAdd(new ToleranceItem(Criteria.Type.Cylindricity, lengthTolerance));
			}

			if (angleTolerance > 0)
			{
				set.SetOrAdd(new ToleranceItem(Criteria.Type.AngleBetween, angleTolerance));
				set.SetOrAdd(new ToleranceItem(Criteria.Type.OriginTheta, angleTolerance));
			}
			if (featureFitTolerance > 0)
			{
				set.SetOrAdd(new ToleranceItem(Criteria.Type.MaxFitError, featureFitTolerance));
			}

			return set.Any() ? set : null;
		}

		/// <summary>
		/// Needs valid ray-shaped nominal and actual toys and a nominal transform, or returns null.
		/// It applies !nxf to the actual axis midpoint and returns that point's x and y as linear
		/// errors. The angular errors are the actual axis normal's deviation from the z axis of the
		/// nominal frame.
		/// </summary>
		public override Tuple<double[], double[]> GetLinearAndAngularErrors(Construction construction)
		{
			var nominal = construction?.GetNominal();
			var actual = construction?.GetActualPhysicalToy();

			if (!(nominal is IRay) || !(actual is IRay act)) return null;
			if (!nominal.Valid || !actual.Valid) return null;

			var nxf = nominal.Transform;
			if (nxf == null) return null;

			var actRay = act.GetRay();

			var mpDiff = !nxf * actRay.GetMidPoint();

			// Arbitrary angle ordering here (assumes nominal z axis up is 90 degrees away from the actual axis)
			(var primaryAngle, var secondayAngle) = actRay.normal.GetAngularDeviationFromZAxisInFrame(nxf);

			return new Tuple<double[], double[]>(new[] { mpDiff.x, mpDiff.y }, new[] { primaryAngle, secondayAngle });
		}

		/// <summary>
		/// Order matters: base first, then settings restored, then legacy migration only for
		/// streams with _schema below 1. Stamping _schema last means a later save and reload skips
		/// the migration.
		/// </summary>
		public override void PostDeserialize()
		{
			base.PostDeserialize();

			// Data migration for cylinder behavior settings
			if (TypedSettings == null) Settings = new CylinderBehaviorSettings();

			if (_schema < 1) // migrate legacy construction method to new construction method if there is a mismatch
				ConvertLegacyConstructionMethodToNonLegacy(desiredConstructionMethod, lastConstructionMethod);

			_schema = FileSchema;
		}

		/// <summary>
		/// Adds the cylinder's GD&amp;T check toy types to whatever list the base call returns and
		/// hands that list back.
		/// </summary>
		public override List<Type> ValidGdtCheckTypesForBehavior()
		{
			var list = base.ValidGdtCheckTypesForBehavior();
			list.Add(typeof(GDTCheckDiameterToy));
			list.Add(typeof(GDTCheckRadiusToy));
			list.Add(typeof(GDTCheckStraightnessToy));
			list.Add(typeof(GDTCheckCircularityToy));
			list.Add(typeof(GDTCheckCylindricityToy));
			list.Add(typeof(GDTCheckPerpendicularityToy));
			list.Add(typeof(GDTCheckParallelismToy));
			list.Add(typeof(GDTCheckAngularityToy));
			list.Add(typeof(GDTCheckTruePositionToy));
			list.Add(typeof(GDTCheckCompositeTruePositionToy));
			list.Add(typeof(GDTCheckConcentricityToy));
			list.Add(typeof(GDTCheckCircularRunoutToy));
			list.Add(typeof(GDTCheckTotalRunoutToy));
			return list;
		}

		public override bool CanBeDatum
		{
			get { return true; }
		}

		/// <summary>
		/// Legacy enum read from older streams; its numeric values must stay fixed because
		/// serialized fields store them.
		/// </summary>
		private enum CylinderConstructionMethod
		{
			Unknown = 0,
			Auto = 1,
			FitToPoints = 2,
			ExtractFromCloud = 3,
			FitToCloud = 4,
		}
	}


	/// <summary>
	/// Per-cylinder options read by BuildIt: axis reversal, radial fit settings, fit algorithm and
	/// cylinder-specific cloud extraction settings.
	/// </summary>
	[Serializable]
	public class CylinderBehaviorSettings : GeometryConstructionBehaviorSettings
	{
		public CylinderBehaviorSettings()
		{
			SetDefaults();
		}

		/// <summary>
		/// Copy constructor; Set copies the base fields and, for a cylinder source, the cylinder
		/// fields.
		/// </summary>
		public CylinderBehaviorSettings(CylinderBehaviorSettings source)
		{
			Set(source);
		}

		public bool ReverseDirection;

		public GeometryRadialSettings Radial = new GeometryRadialSettings();
		/// <summary>
		/// When CloudExtractionSettings holds another type, it is replaced by a fresh cylinder
		/// instance, dropping the old values, before being returned.
		/// </summary>
		public CylinderCloudExtractionSettings TypedCloudExtractionSettings { get { if (!(CloudExtractionSettings is CylinderCloudExtractionSettings)) CloudExtractionSettings = new CylinderCloudExtractionSettings(); return (CylinderCloudExtractionSettings)CloudExtractionSettings; } }
		public CylinderFit.FitType DesiredFitAlgorithm;

		/// <summary>
		/// Cylinder fields are copied only when the source is cylinder settings; Radial is updated
		/// through its own Set rather than being replaced.
		/// </summary>
		public override void Set(ConstructionBehaviorSettings source)
		{
			base.Set(source);
			if (source is CylinderBehaviorSettings cylinderSource)
			{
				ReverseDirection = cylinderSource.ReverseDirection;
				Radial.Set(cylinderSource.Radial);
				DesiredFitAlgorithm = cylinderSource.DesiredFitAlgorithm;
			}
		}

		/// <summary>
		/// Runs as OnDeserializing, before stream values are applied, so fields missing from older
		/// streams keep these defaults; the default constructor calls it as well.
		/// </summary>
		[OnDeserializing]
		protected void SetDefaults(StreamingContext c = default(StreamingContext))
		{
			base.SetDefaults(c);
			ReverseDirection = false;

			CloudExtractionSettings = new CylinderCloudExtractionSettings();
			Radial = new GeometryRadialSettings();

			DesiredFitAlgorithm = CylinderFit.FitType.LeastSquares;
		}
	}


	[Serializable]
	public class CylinderCloudExtractionSettings : GeometryConstructionCloudExtractionSettings
	{
		public double LinearOffset = .1;

		/// <summary>
		/// Takes the edge offset the extractor computes for this nominal cylinder; a nominal that
		/// is not a cylinder leaves LinearOffset as it was after the base call.
		/// </summary>
		public override void SetParametersAutomatically(GeometryBase nominal)
		{
			base.SetParametersAutomatically(nominal);

			var baseGeom = nominal as Cylinder;
			if (baseGeom == null) return;

			GARSALIA.Fitting.Geometry.CylinderExtraction extraction = new GARSALIA.Fitting.Geometry.CylinderExtraction(baseGeom);
			LinearOffset = extraction.edgeLinearOffset;
		}

		/// <summary>
		/// The stored offset overrides the extractor's own value only when Automatic is off and the
		/// extractor is a cylinder extractor.
		/// </summary>
		public override void ApplyToExtractionClassParameters(GARSALIA.Fitting.Geometry.GeometryExtraction extractor)
		{
			base.ApplyToExtractionClassParameters(extractor);
			var cylinderExtraction = extractor as GARSALIA.Fitting.Geometry.CylinderExtraction;
			if (cylinderExtraction != null && !Automatic)
				cylinderExtraction.edgeLinearOffset = LinearOffset;
		}
	}
}
