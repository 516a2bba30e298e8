/*
 * Builds a paraboloid from a construction's child inputs and reports how it compares with its
 * nominal. BuildIt gathers the inputs under the construction lock, rejects invalid ones, and uses
 * PickComputationMethod to choose a point fit or a cloud fit. It then writes the fitted geometry
 * into the construction's actual ParaboloidToy, which MakeToy also creates. GetCriteriaSetInFrame
 * reads that actual and the nominal back to produce focal-point, focal-length and axis-angle
 * criteria, and GenerateDefaultToleranceSet supplies tolerances keyed to the same criteria types.
 * PostDeserialize uses the legacy enum fields and the schema number to upgrade older saved
 * objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using GARSALIA.Fitting.Geometry;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Behavior object that controls how geometry is computed.
    /// </summary>
    [Serializable]
    public class ParaboloidBehavior : GeometryBehavior
    {
        #region DataMembers

        /// <summary>
        /// Current schema number of this class, compared against _schema after deserialization.
        /// </summary>
        [NonSerialized]
        private const int FileSchema = 1;

        #endregion DataMembers

        /// <summary>
        /// Shared by every instance and returned as-is by SelectableConstructionMethods.
        /// </summary>
        [NonSerialized]
        private static readonly HashSet<ConstructionMethod> AvailableConstructionMethods =
            new HashSet<ConstructionMethod> {ConstructionMethod.Auto, ConstructionMethod.FitToPoints, ConstructionMethod.FitToCloud};

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ParaboloidBehavior");

        public override string DescriptiveName => Strings.Paraboloid;

        public ParaboloidBehaviorSettings TypedSettings => Settings as ParaboloidBehaviorSettings;

        /// <summary>
        /// Streams written before this field existed do not carry it, so it deserializes as 0,
        /// which is below FileSchema and triggers the legacy conversion in PostDeserialize.
        /// </summary>
        [OptionalField(VersionAdded = FileSchema)]
        private int _schema = FileSchema;


        /// <summary>
        /// Legacy method values, read only by the conversion in PostDeserialize.
        /// </summary>
        private enum ParaboloidConstructionMethod
        {
            Unknown,
            FitToPoints,
            Auto,
            FitToCloud
        }

        private ParaboloidConstructionMethod lastConstructionMethod;
        private ParaboloidConstructionMethod desiredConstructionMethod = ParaboloidConstructionMethod.Auto;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ParaboloidBehavior()
        {
            Settings = new ParaboloidBehaviorSettings();
        }

        public override bool CanUseTargets => true;
        public override bool CanUseClouds => true;

        public override HashSet<ConstructionMethod> SelectableConstructionMethods => AvailableConstructionMethods;
     
        public override MetrologyBuildingToy MakeToy()
        {
            return new ParaboloidToy();
        }

        /// <summary>
        /// Tries to compute the modeled geometry.
        /// </summary>
        /// <remarks>
        /// This function is weird in that it doesn't actually set the ModeledGeometry property
        /// on this object, but creates a new instance of the compatible geometry class and fills
        /// it with the necessary geometry data.  Mainly this is to avoid violating locking standards.
        /// </remarks>
        /// <param name="data">Input data bucket: contains input parameters and potentially input data.</param>
        /// <param name="construction">The construction we're building for</param>
        /// <param name="spawnedChanges">"to-do" list of changes to implement later, if we're changing the outside world.</param>
        /// <returns> True if geometry was built properly. True does not mean that the input satisfies the constraints; only that geometry was built.  No guarantees it's the geometry you want, either!</returns>
        public override bool BuildIt(InputBucket data, Construction construction, List<SpawnedChange> spawnedChanges)
        {
            // Reset first so that every early return below leaves the method as Unknown; it is set
            // to the real method only after a successful build.
            LastConstructionMethod = ConstructionMethod.Unknown;
            List<Toy> childToys;

            // Only the gathering of child inputs is locked; the fitting below runs outside the
            // lock.
            lock (construction)
                childToys = data.GetChildToysAndDrillContainers();

            if (GeometryBehavior.CheckForInvalidConstructionInputs(childToys))
            {
                construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_inputs);
                return false;
            }

            if (data.AreAnyPhysicalInputsInvalid(childToys))
            {
                construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_inputs);
                return false;
            }

            var method = PickComputationMethod(childToys);
            // Points are extracted for both methods because they also decide SoleInputInstrument
            // at the end, even after a cloud fit.
            var points = DataExtractionHelpers.ExtractPointsOrReduciblePoints(childToys);

            var g = new Paraboloid();

            // If the picked method is neither FitToPoints nor FitToCloud, neither branch runs and
            // the default-constructed Paraboloid is stored.
            if (ConstructionMethod.FitToPoints == method)
            {
                var fitToPoints = GeometryFit.MakeProperFitType(g);
                if (null == fitToPoints)
                    return false;

                GeometryFitHelper.PushDataIntoFit(points, fitToPoints, null);
                // Radial settings are pushed into the point fit only; the cloud fit below does not
                // receive them.
                GeometryFitHelper.PushRadialSettingsIntoFit(TypedSettings.Radial, fitToPoints);

                if (false == fitToPoints.GuessAndRunFit(null))
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                    return false;
                }

                g = (Paraboloid)fitToPoints.GetGeometryFromParams();
                construction.LastFitResults = fitToPoints.GetFitResults();
                construction.LastErrorSet = GeometryFitHelper.GetErrorSet(fitToPoints);

                parentConstruction.MakeVectorGroupForFitToPointsIfNeeded(fitToPoints.points);
            }
            else if (ConstructionMethod.FitToCloud == method)
            {
                var sigmaTol = TypedSettings.FitToCloudSettings.OutlierSigmaTolerance;
                var maxPtsToFit = TypedSettings.FitToCloudSettings.MaxPointsToFit;

                // Only the clouds that are picked for extraction are used, and having none at all
                // is reported as missing cloud data.
                var clouds = Construction.PickCloudsForExtraction(childToys).ToList();
                if (clouds.Any() == false)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_cloud_data);
                    return false;
                }

                var cloudFit = new ParaboloidFit();
                // The cloud points are capped at MaxPointsToFit before fitting, which bounds the
                // fit's cost on large clouds.
                var cloudPoints = CloudDataHelper.GetLimitedNumberOfClippedCloudPoints(clouds, maxPtsToFit);
                foreach (var cp in cloudPoints)
                    cloudFit.points.Add(new FitPoint() { pt = cp.GetNVector() });

                if (false == cloudFit.GuessAndRunFit(null))
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                    return false;
                }

                // Points beyond the sigma tolerance are removed after the first fit. The fit is
                // rerun only if at least one point was rejected; when none are, the first result
                // stands.
                int numRejected = cloudFit.RemoveOutliers(sigmaTol);

                if (numRejected > 0)
                {
                    logger.Debug($"Fit to cloud - rejected {numRejected}");

                    if (false == cloudFit.RunFit(null))
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                        return false;
                    }
                }

                // The fitted parameters are copied into g, so g is the geometry stored on the toy
                // below.
                g.Set(cloudFit.GetGeometryFromParams() as Paraboloid);
                construction.LastFitResults = cloudFit.GetFitResults();
                construction.LastErrorSet = GeometryFitHelper.GetErrorSet(cloudFit);

                parentConstruction.MakeVectorGroupForFitToPointsIfNeeded(cloudFit.points);
            }

            LastConstructionMethod = method;

            // The actual toy is fetched or created. If it is not a ParaboloidToy, nothing is
            // stored, but the build still reports success.
            var fittedGeom = construction.GetActualPhysicalToyOrAdd() as ParaboloidToy;
            if (null != fittedGeom)
            {
                fittedGeom.ParaboloidGeom = g;
                fittedGeom.Name = construction.Name + " " + Strings.Actual;
                construction.SoleInputInstrument = MetrologyBuildingToy.GetSoleInstrument(points);
            }
            return true;
        }

        /// <summary>
        /// Auto resolves to FitToCloud when the inputs call for cloud extraction, and to
        /// FitToPoints otherwise. Any explicitly desired method is returned unchanged, without
        /// checking it against the inputs.
        /// </summary>
        public ConstructionMethod PickComputationMethod(List<Toy> inputToys)
        {
            if (DesiredConstructionMethod == ConstructionMethod.Auto)
            {
                if (GeometryBehavior.IsCloudExtractionIndicatedByInput(inputToys))
                    return ConstructionMethod.FitToCloud;

                return ConstructionMethod.FitToPoints;
            }
            return DesiredConstructionMethod;
        }

        public override CriteriaSet GetCriteriaSetInFrame(NTransform frameOfReference)
        {
            // Returns null instead of an empty set when there is no parent construction to read
            // nominal and actual from.
            if (null == parentConstruction)
            {
                logger.Error("GetCriteriaSetInFrame - parent constructon not set!!");
                return null;
            }

            var criteria = base.GetCriteriaSetInFrame(frameOfReference) ?? new CriteriaSet();

            var nominal = parentConstruction.GetNominal();
            var actual = parentConstruction.GetActualPhysicalToy();

            // Holds the nominal and actual point vectors. Each side is filled only when that toy
            // exists and is valid, and the deltas are computed from whatever was filled.
            var compo = new CriteriaCoordinate();
            if ((null != nominal) && nominal.Valid)
                compo.Nominal = nominal.GetNVector();
            if ((null != actual) && actual.Valid)
                compo.Actual = actual.GetNVector();

            compo.ComputeDelta();

            CriteriaLength crX, crY, crZ, crMag;
            compo.GetComponentCriteriaInFrame(frameOfReference, out crX, out crY, out crZ, out crMag);
            crX.Name = Strings.Focal_Point + " " + Strings.X;
            crX.Tag = Criteria.Type.OriginX;

            crY.Name = Strings.Focal_Point + " " + Strings.Y;
            crY.Tag = Criteria.Type.OriginY;

            crZ.Name = Strings.Focal_Point + " " + Strings.Z;
            crZ.Tag = Criteria.Type.OriginZ;

            crMag.Name = Strings.Distance;
            crMag.Tag = Criteria.Type.OriginMag;

            CriteriaLength crR, crFocalLength;
            CriteriaAngle crT, crAngleBetween;
            // Only the radial and angular cylindrical components are kept; the other two outputs
            // are discarded because X, Y and Z are already reported above.
            compo.GetComponentCriteriaCylindricInFrame(frameOfReference, out crR, out crT, out _, out _);
            crT.UnwrapAngles(false);
            crR.Name = Strings.Focal_Point + " " + Strings.r;
            crR.Tag = Criteria.Type.OriginR;

            crT.Name = Strings.Focal_Point + " " + Strings.theta;
            crT.Tag = Criteria.Type.OriginTheta;

            // The nominal angle is fixed at 0. The actual value and delta are filled only when
            // both toys expose a direction and both are valid.
            crAngleBetween = new CriteriaAngle() { Name = Strings.Angle_Between, Tag = Criteria.Type.AngleBetween, Nominal = 0 };
            if (nominal is IDirection nomDir && actual is IDirection actDir && nominal.Valid && actual.Valid)
            {
                var a = nomDir.GetDirection();
                var b = actDir.GetDirection();

                // ignore sign
                crAngleBetween.Actual = a.AngleBetweenIgnoreSign(b);
                crAngleBetween.ComputeDelta();
            }

            crFocalLength = new CriteriaLength() { Name = Strings.Focal_Length, Tag = Criteria.Type.FocalLength };

            var nomConic = (nominal as ParaboloidToy)?.ParaboloidGeom;
            var fitConic = (actual as ParaboloidToy)?.ParaboloidGeom;

            // The focal length comes from each side's ParaboloidToy geometry, with the same
            // validity rule as the other criteria.
            if (null != nomConic && nominal.Valid)
                crFocalLength.Nominal = nomConic.FocalLength;
            if (null != fitConic && actual.Valid)
                crFocalLength.Actual = fitConic.FocalLength;
            crFocalLength.ComputeDelta();

            // The order of insertion is the order in which the criteria are listed. The max fit
            // error item, when added, comes last.
            criteria.Items.Add(crX);
            criteria.Items.Add(crY);
            criteria.Items.Add(crZ);
            criteria.Items.Add(crMag);
            criteria.Items.Add(crFocalLength);
            criteria.Items.Add(crAngleBetween);
            criteria.Items.Add(crR);
            criteria.Items.Add(crT);
            AddMaxFitErrorToCriteriaSetIfNeeded(criteria);

            return criteria;
        }

        /// <summary>
        /// Each tolerance group is added only when its value is positive. For example, a length
        /// tolerance of 0.1 with zero angle and fit tolerances yields the six length items and
        /// nothing else, while all three at 0 leaves the set empty.
        /// </summary>
        public override ToleranceSet GenerateDefaultToleranceSet(double lengthTolerance, double angleTolerance, double featureFitTolerance)
        {
            var set = new ToleranceSet();

            if (lengthTolerance > 0)
            {
                set.SetOrAdd(new ToleranceItem(Criteria.Type.OriginX, lengthTolerance));
                set.SetOrAdd(new ToleranceItem(Criteria.Type.OriginY, lengthTolerance));
                set.SetOrAdd(new ToleranceItem(Criteria.Type.OriginZ, lengthTolerance));
                set.SetOrAdd(new ToleranceItem(Criteria.Type.OriginMag, lengthTolerance));
                set.SetOrAdd(new ToleranceItem(Criteria.Type.OriginR, lengthTolerance));
                set.SetOrAdd(new ToleranceItem(Criteria.Type.FocalLength, lengthTolerance));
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

            // An empty set is returned as null, not as an empty set.
            return set.Any() ? set : null;
        }

        public override void PostDeserialize()
        {
            base.PostDeserialize();
            // Guarantees that TypedSettings is non-null after loading, even if the stream carried
            // no settings or settings of a different type.
            if (null == TypedSettings)
            {
                Settings = new ParaboloidBehaviorSettings();
            }
            // Only objects saved before the schema field existed have their legacy desired and
            // last methods converted. The schema is then stamped current, so the conversion
            // happens only once.
            if (_schema < FileSchema)
            {
                this.ConvertLegacyConstructionMethodToNonLegacy(desiredConstructionMethod, lastConstructionMethod, false);
            }
            _schema = FileSchema;
        }

        /// <summary>
        /// A new empty list is returned on each call, so no Gdt check types are valid for this
        /// behavior.
        /// </summary>
        public override List<Type> ValidGdtCheckTypesForBehavior()
        {
            return new List<Type>();
        }
    }
}
