using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
	/// <summary>
	/// Builds a torus by least-squares fit to measured points, or to a cloud with one round of
	/// outlier rejection, and reports centre, radii and axis-angle criteria against the nominal.
	/// </summary>
	[Serializable]
	public class TorusBehavior : GeometryBehavior
	{
		[NonSerialized]
		private static readonly HashSet<ConstructionMethod> AvailableConstructionMethods
			= new HashSet<ConstructionMethod> {
				ConstructionMethod.Auto,
				ConstructionMethod.FitToPoints,
				ConstructionMethod.FitToCloud,
				};

		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("TorusBehavior");
		[NonSerialized]
		private const int FileSchema = 1;      //2021-03-26 Converting ConstructionMethod from an attribute on each behavior to a generic behavior feature
													//Files with schema ver < 1 did not include _schema so they will initially show as 0

		//2021-03-31 - Converting ConstructionMethod from an attribute on each behavior to a generic behavior feature
		//2021-04-22 - DO NOT MODIFY HISTORIC ENUM VALUES, see comments in GeometryBehavior.cs
		private enum TorusConstructionMethod
		{
			// ReSharper disable UnusedMember.Local
			Unknown = 0,
			// ReSharper restore UnusedMember.Local
			FitToPoints = 1,
			Auto = 2,
			FitToCloud = 3,
		}

		//2021-03-26 Converting ConstructionMethod from an attribute on each behavior to a generic behavior feature
		private TorusConstructionMethod lastConstructionMethod;

		public override string DescriptiveName => Strings.Torus;

		public TorusBehaviorSettings TypedSettings => Settings as TorusBehaviorSettings;

		// At 2021-03-31, this is the only non-obsolete-legacy value that is serialized by us separate from the standard settings serialization.
		// If more fields are added to this class, then converting legacy values will get much harder due to how things are initialized, several later.
		// We also may have to reconsider the schema number assigning convention, because MemoryStream to disk versions and BinaryFormatter use separate counts.
		[OptionalField(VersionAdded = 1)] //2021-03-26 Converting ConstructionMethod from an attribute on each behavior to a generic behavior feature
				//Files with schema ver < 1 did not include _schema so the value will initially be set to 0 (and then changed to 1)
		private int _schema = FileSchema;

		private TorusConstructionMethod desiredConstructionMethod = TorusConstructionMethod.Auto;

		public TorusBehavior()
		{
			this.Settings = new TorusBehaviorSettings();
		}

		public override MetrologyBuildingToy MakeToy()
		{
			return new TorusToy();
		}

		public override bool CanUseTargets => true;
		public override bool CanUseClouds => true;
		public override HashSet<ConstructionMethod> SelectableConstructionMethods //2021-03-31 - Converting ConstructionMethod from an attribute on each behavior to a generic behavior feature
			=> AvailableConstructionMethods;

		//2021-01-25 - Make sure FitTorus misbehavior is fixed, move from toy to behavior, clean
		public override bool BuildIt(InputBucket data, Construction construction, List<SpawnedChange> spawnedChanges)
		{
			// Cleared first so that any early return leaves the last method as unknown, not the
			// method of an earlier successful build.
			LastConstructionMethod = ConstructionMethod.Unknown;

			//Inputs required
			List<Toy> inputToys;
			lock (construction)
			{
				inputToys = data.GetChildToysAndDrillContainers();
			}
			if (CheckForInvalidConstructionInputs(inputToys))
			{
				construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_inputs);
				return false;
			}

			//Check if any inputs are missing or not valid
			if (data.AreAnyPhysicalInputsInvalid(inputToys))
			{
				construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_inputs);
				return false;
			}

			ConstructionMethod method = PickComputationMethod(inputToys);

			var points = DataExtractionHelpers.ExtractPointsOrReduciblePoints(inputToys);

			Torus resultTorus = new Torus();
			// A method outside both branches still reaches the code below and stores an unfitted
			// default torus.
			if (method == ConstructionMethod.FitToPoints)
			{
				GeometryFit fit = GeometryFit.MakeProperFitType(resultTorus);
				// No fit type exists for this geometry, so the build fails without giving a
				// reason.
				if (fit == null)
				{
					return false;
				}
				GeometryFitHelper.PushDataIntoFit(points, fit);
				GeometryFitHelper.PushRadialSettingsIntoFit(TypedSettings.Radial, fit);
				if (!fit.GuessAndRunFit())
				{
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
					return false;
				}

				resultTorus = (Torus)fit.GetGeometryFromParams();
				construction.LastFitResults = fit.GetFitResults();
				construction.LastErrorSet = GeometryFitHelper.GetErrorSet(fit);
				parentConstruction.MakeVectorGroupForFitToPointsIfNeeded(fit.points);
			}
			else if (method == ConstructionMethod.FitToCloud)
			{
				// Code originally copied from TorusToy, then cleaned up
				var outlierSigmaTolerance = TypedSettings.FitToCloudSettings.OutlierSigmaTolerance;
				var maxPointsToFit = TypedSettings.FitToCloudSettings.MaxPointsToFit;

				List<CloudToy> clouds = Construction.PickCloudsForExtraction(inputToys).ToList();

				// Cloud fitting needs at least one cloud among the inputs; without one the build
				// fails with a missing-cloud reason.
				if (!clouds.Any())
				{
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_cloud_data);
					return false;
				}

				var fit = new TorusFit();
				// Limits the point count to the configured maximum so large clouds do not make the
				// fit too slow.
				foreach (NPoint p in clouds.GetLimitedNumberOfClippedCloudPoints(maxPointsToFit))
				{
					fit.points.Add(new FitPoint() { pt = p.GetNVector() });
				}

				if (!fit.GuessAndRunFit())
				{
					construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
					return false;
				}

				// Outliers are judged against the first fit, so a second fit runs only when at
				// least one point was dropped; if none were, the first result stands.
				var removed = fit.RemoveOutliers(outlierSigmaTolerance);
				if (removed > 0)
				{
					logger.Debug($"Fit to cloud - rejected {removed}");
					// The refit can fail once points are removed, for example when too few remain,
					// and then the build fails as insufficient data.
					if (!fit.RunFit())
					{
						construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
						return false;
					}
				}

				resultTorus.Set(fit.GetGeometryFromParams() as Torus);
				construction.LastFitResults = fit.GetFitResults();
				construction.LastErrorSet = GeometryFitHelper.GetErrorSet(fit);
				parentConstruction.MakeVectorGroupForFitToPointsIfNeeded(fit.points);
			}

			//2021-03-31 - Converting ConstructionMethod from an attribute on each behavior to a generic behavior feature
			LastConstructionMethod = method;
			TorusToy theTorusToy = construction.GetActualPhysicalToyOrAdd() as TorusToy;
			if (theTorusToy != null)
			{
				theTorusToy.TorusGeom = resultTorus;
				// Only one actual toy is expected here, so the name is the construction name plus
				// the actual suffix with no index.
				theTorusToy.Name = construction.Name + " " + Strings.Actual; // we know there is only one, if any Cloud went to zero count actual instrument is null

				construction.SoleInputInstrument = MetrologyBuildingToy.GetSoleInstrument(points);
			}
			return true;
		}

		public ConstructionMethod PickComputationMethod(List<Toy> inputToys)
		{
			// In auto mode clouds take priority; any input that calls for cloud extraction selects
			// the cloud fit over the point fit.
			if (DesiredConstructionMethod == ConstructionMethod.Auto)
			{
				if (IsCloudExtractionIndicatedByInput(inputToys))
				{
					return ConstructionMethod.FitToCloud;
				}

				return ConstructionMethod.FitToPoints;
			}

			return DesiredConstructionMethod;
		}

		public override CriteriaSet GetCriteriaSetInFrame(NTransform frameOfReference)
		{
			if (parentConstruction == null)
			{
				logger.Error("GetCriteriaSetInFrame - parent constructon not set!!");
				return null;
			}

			CriteriaSet set = base.GetCriteriaSetInFrame(frameOfReference) ?? new CriteriaSet();

			var nominal = parentConstruction.GetNominal();
			var actual = parentConstruction.GetActualPhysicalToy();
			var pline = new CriteriaCoordinate();
			if (nominal != null && nominal.Valid)
			{
				pline.Nominal = ((INVector)nominal).GetNVector();
			}
			if (actual != null && actual.Valid)
			{
				pline.Actual = ((INVector)actual).GetNVector();
			}
			pline.ComputeDelta();
			pline.GetComponentCriteriaInFrame(frameOfReference, out var criteriaX, out var criteriaY, out var criteriaZ, out var criteriaMag);
			criteriaX.Name = Strings.Center + " " + Strings.X;
			criteriaX.Tag = Criteria.Type.OriginX;
			criteriaY.Name = Strings.Center + " " + Strings.Y;
			criteriaY.Tag = Criteria.Type.OriginY;
			criteriaZ.Name = Strings.Center + " " + Strings.Z;
			criteriaZ.Tag = Criteria.Type.OriginZ;
			criteriaMag.Name = Strings.Distance;
			criteriaMag.Tag = Criteria.Type.OriginMag;

			pline.GetComponentCriteriaCylindricInFrame(frameOfReference, out var criteriaR, out var criteriaTheta, out var criteriaThetaX, out var criteriaThetaZ);
			// Unwraps theta so that nominal and actual near the plus or minus pi seam give a small
			// delta, not one near a full turn.
			criteriaTheta.UnwrapAngles();
			criteriaR.Name = Strings.Center + " " + Strings.r;
			criteriaR.Tag = Criteria.Type.OriginR;
			criteriaTheta.Name = Strings.Center + " " + Strings.theta;
			criteriaTheta.Tag = Criteria.Type.OriginTheta;

			// Nominal is zero because the angle measured is between the nominal and actual axes,
			// with sign ignored, so a flipped axis reads as zero.
			CriteriaAngle axisAngle = new CriteriaAngle {
				Name = Strings.Angle_Between,
				Tag = Criteria.Type.AngleBetween,
				Nominal = 0.0
			};
			// ReSharper disable once SuspiciousTypeConversion.Global
			if (nominal is IDirection direction)
			{
				var direction2 = actual as IDirection;
				// ReSharper disable once SuspiciousTypeConversion.Global
				if (direction2 != null && nominal.Valid && actual.Valid)
				{
					var nominalDirection = direction.GetDirection();
					var actualDirection = direction2.GetDirection();
					axisAngle.Actual = nominalDirection.AngleBetweenIgnoreSign(actualDirection);
					axisAngle.ComputeDelta();
				}
			}
			CriteriaLength criteriaMajRadius = new CriteriaLength {
				Name = Strings.Major_Radius,
				Tag = Criteria.Type.Radius,
			};
			// The major radius is read through the radius interface, while the minor radius needs
			// the concrete torus geometry.
			var nominalRadius = nominal as IRadius;
			var actualRadius = actual as IRadius;
			if (nominalRadius != null && nominal.Valid)
			{
				criteriaMajRadius.Nominal = nominalRadius.Radius;
			}
			if (actualRadius != null && actual.Valid)
			{
				criteriaMajRadius.Actual = actualRadius.Radius;
			}
			criteriaMajRadius.ComputeDelta();

			CriteriaLength criteriaMinRadius = new CriteriaLength {
				Name = Strings.Minor_Radius,
				Tag = Criteria.Type.MinorRadius,
			};
			var nominalTorus = nominal != null ? nominal.GetGeometry() as Torus : null;
			var actualTorus = actual != null ? actual.GetGeometry() as Torus : null;
			if (nominalTorus != null && nominal.Valid)
			{
				criteriaMinRadius.Nominal = nominalTorus.MinorRadius;
			}
			if (actualTorus != null && actual.Valid)
			{
				criteriaMinRadius.Actual = actualTorus.MinorRadius;
			}
			criteriaMinRadius.ComputeDelta();

			set.Items.Add(criteriaX);
			set.Items.Add(criteriaY);
			set.Items.Add(criteriaZ);
			set.Items.Add(criteriaMag);
			set.Items.Add(criteriaMajRadius);
			set.Items.Add(criteriaMinRadius);
			set.Items.Add(axisAngle);
			set.Items.Add(criteriaR);
			set.Items.Add(criteriaTheta);

			AddMaxFitErrorToCriteriaSetIfNeeded(set);

			return set;
		}

		public override ToleranceSet GenerateDefaultToleranceSet(double lengthTolerance, double angleTolerance, double featureFitTolerance)
		{
			var toleranceSet = new ToleranceSet();
			// A zero or negative tolerance adds no items for that group, so those criteria stay
			// untoleranced.
			if (lengthTolerance > 0.0)
			{
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginX, lengthTolerance));
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginY, lengthTolerance));
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginZ, lengthTolerance));
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginMag, lengthTolerance));
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginR, lengthTolerance));
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.Radius, lengthTolerance));
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.MinorRadius, lengthTolerance));
			}

			if (angleTolerance > 0.0)
			{
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.AngleBetween, angleTolerance));
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginTheta, angleTolerance));
			}

			if (featureFitTolerance > 0.0)
			{
				toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.MaxFitError, featureFitTolerance));
			}

			// Returns null, not an empty set, when no tolerance is above zero.
			return toleranceSet.Any() ? toleranceSet : null;
		}

		public override void PostDeserialize() //2021-03-26 Converting ConstructionMethod from an attribute on each behavior to a generic behavior feature
		{
			base.PostDeserialize();

			// Older files may hold no settings or settings of another type, so fresh torus
			// settings replace them.
			if (TypedSettings == null)
			{
				Settings = new TorusBehaviorSettings();
			}

			//How to do the below switch is quite dependent on the schema number, one massive headache of using OptionalField
			if (_schema < 1)
			{
				this.ConvertLegacyConstructionMethodToNonLegacy(desiredConstructionMethod, lastConstructionMethod, 
					incrementLastConstructionMethod: false);
			}

			// Stamped after conversion so that a later save and load does not convert again.
			_schema = FileSchema;
		}
	}

	[Serializable]
	public class TorusBehaviorSettings : GeometryConstructionBehaviorSettings
	{
		public GeometryRadialSettings Radial = new GeometryRadialSettings();
		public TorusBehaviorSettings()
		{
			this.SetDefaults(new StreamingContext());
		}

		public TorusBehaviorSettings(TorusBehaviorSettings source)
		{
			Set(source);
		}

		public override void Set(ConstructionBehaviorSettings source)
		{
			base.Set(source);
			var sourceTypedSettings = source as TorusBehaviorSettings;
			if (sourceTypedSettings != null)
			{
				Radial.Set(sourceTypedSettings.Radial);
			}
		}

		/// <summary>
		/// Runs before field values are read in, so fields missing from older files keep their
		/// defaults.
		/// </summary>
		[OnDeserializing]
		protected new void SetDefaults(StreamingContext c = new StreamingContext())
		{
			base.SetDefaults(c);
			Radial = new GeometryRadialSettings();
		}
	}
}
