/*
 * Builds a slot feature for a construction, either by fitting it to measured points or by
 * extracting it from point clouds around a nominal slot, and then reports its criteria, default
 * tolerances and position and orientation errors. BuildIt chooses the method through
 * PickComputationMethod, writes the resulting Slot into the construction's actual toy, and records
 * fit results, error sets and the input instrument on the construction. SlotBehaviorSettings
 * supplies the slot type and the planar and radial fit settings, and SlotCloudExtractionSettings
 * supplies the parameters applied to a SlotExtraction. A schema number stored with the behavior
 * lets PostDeserialize convert construction-method fields written by older files.
 */
#pragma warning disable 612,618     //Serializable legacy definitions given hidden attribute

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class SlotBehavior : GeometryBehavior, ISingleInputPlanable
    {
        /// <summary>
        /// Construction-method values kept so older serialized behaviors can still be read;
        /// PostDeserialize passes the fields of this type to
        /// ConvertLegacyConstructionMethodToNonLegacy, while the properties below use the base
        /// ConstructionMethod.
        /// </summary>
        private enum SlotConstructionMethod
        {
            Unknown = 0,
            Auto = 1,
            FitToPoints = 2,
            ExtractFromCloud = 3
        }

        private const int FileSchema = 1;

        /// <summary>
        /// Streams written before this field existed leave it at 0, because deserialization does
        /// not run field initializers; that 0 is what marks a file as needing legacy conversion.
        /// </summary>
        [OptionalField(VersionAdded = 1)]
        private int _schema = FileSchema;

        public override string DescriptiveName => Strings.Slot;

        /// <summary>
        /// Null when Settings holds another type; PostDeserialize replaces a missing value with a
        /// new SlotBehaviorSettings.
        /// </summary>
        public SlotBehaviorSettings TypedSettings => Settings as SlotBehaviorSettings;

        private SlotConstructionMethod desiredConstructionMethod = SlotConstructionMethod.Auto;
        private SlotConstructionMethod lastConstructionMethod;

        public SlotBehavior()
        {
            Settings = new SlotBehaviorSettings();
        }

        /// <summary>
        /// Values are copied into this behavior's existing settings object rather than sharing the
        /// source's. Returns false when the source is not a SlotBehavior or has no settings.
        /// </summary>
        public override bool SetSettings(object sourceBehavior)
        {
            var source = (sourceBehavior as SlotBehavior)?.Settings;
            if (source == null)
            {
                return false;
            }

            TypedSettings.Set(source);
            return true;
        }

        /// <summary>
        /// The new toy takes its slot type from the settings, so it matches what BuildIt writes
        /// later.
        /// </summary>
        public override MetrologyBuildingToy MakeToy()
        {
            var toy = new SlotToy();
            if (TypedSettings != null)
            {
                toy.SlotGeom.SlotType = TypedSettings.SlotType;
            }

            return toy;
        }

        /// <summary>
        /// Auto allows both targets and clouds because the real choice is made at build time from
        /// the inputs.
        /// </summary>
        public override bool CanUseTargets =>
            DesiredConstructionMethod == ConstructionMethod.Auto ||
            DesiredConstructionMethod == ConstructionMethod.FitToPoints;

        public override bool CanUseClouds =>
            DesiredConstructionMethod == ConstructionMethod.Auto ||
            DesiredConstructionMethod == ConstructionMethod.ExtractFromCloud;

        /// <summary>
        /// One static set is returned to every caller, so all slot behaviors share the same
        /// instance.
        /// </summary>
        [NonSerialized] private static readonly HashSet<ConstructionMethod> AvailableConstructionMethods =
            new HashSet<ConstructionMethod>
            {
                ConstructionMethod.Auto,
                ConstructionMethod.FitToPoints,
                ConstructionMethod.ExtractFromCloud
            };

        public override HashSet<ConstructionMethod> SelectableConstructionMethods => AvailableConstructionMethods;

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("SlotBehavior");

        /// <summary>
        /// Returns false when the slot cannot be built, in most cases after setting
        /// ReasonComputationIsInvalid. The slot type is pushed onto any existing actual toy first,
        /// so it is updated even if the build later fails.
        /// </summary>
        public override bool BuildIt(InputBucket data, Construction construction, List<SpawnedChange> spawnedChanges)
        {
            var unFilteredSlotToy = construction.GetActualPhysicalToy() as SlotToy;
            if (unFilteredSlotToy != null)
            {
                unFilteredSlotToy.SlotGeom.SlotType = TypedSettings.SlotType;
            }
            List<Toy> childToys;
            // Child toys are read while holding the construction's lock.
            lock (construction)
            {
                childToys = data.GetChildToysAndDrillContainers();
            }

            if (CheckForInvalidConstructionInputs(childToys))
            {
                construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_inputs);
                return false;
            }

            var computationMethod = PickComputationMethod(childToys);
            // Leaving cloud mode discards any extraction cloud from an earlier run; the check for
            // invalid physical inputs applies only outside the cloud path.
            if (computationMethod != ConstructionMethod.ExtractFromCloud)
            {
                construction.DeleteFeatureExtractionCloud();

                if (data.AreAnyPhysicalInputsInvalid(childToys))
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_inputs);
                    return false;
                }
            }

            // The plane input is optional; when present, it is passed to the fit or used as the
            // extraction projection plane.
            var plane = construction.GetSingleInputPlaneToy();
            var points = DataExtractionHelpers.ExtractPointsOrReduciblePoints(childToys);

            // This default Slot is what reaches the actual toy if neither branch below assigns
            // one.
            var slot = new Slot();
            // Branch construct based on construction type
            if (computationMethod == ConstructionMethod.FitToPoints)
            {
                // ensure we have a valid fit type
                var fit = GeometryFit.MakeProperFitType(slot);
                if (fit == null)
                {
                    return false;
                }

                // push points into the fit and settings
                GeometryFitHelper.PushDataIntoFit(points, fit, plane?.BoundedPlaneGeom);
                // Planar settings go in through a SlotFit cast and radial settings through the
                // general fit.
                GeometryFitHelper.PushPlanarSettingsIntoFit(TypedSettings.Planar, fit as SlotFit);
                GeometryFitHelper.PushRadialSettingsIntoFit(TypedSettings.Radial, fit);

                // With a plane input, the fit ignores the slot's offset from that plane.
                if (plane != null)
                {
                    var typedFit = fit as PlanarGeometryFit;
                    if (typedFit != null)
                    {
                        typedFit.IgnorePlanarOffset = true;
                    }
                }

                ((SlotFit)fit).slotGeom.SlotType = TypedSettings.SlotType;

                // The slot type was set on the fit's geometry just before this, so the fit runs
                // with the configured type.
                var success = fit.GuessAndRunFit();

                if (!success)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                    return false;
                }

                slot = (Slot)fit.GetGeometryFromParams();

                construction.LastFitResults = fit.GetFitResults();
                construction.LastErrorSet = GeometryFitHelper.GetErrorSet(fit);

                parentConstruction.MakeVectorGroupForFitToPointsIfNeeded(fit.points);
            }
            else if (computationMethod == ConstructionMethod.ExtractFromCloud)
            {
                // Cloud extraction is refused when the entitlement blocks cloud operations, before
                // any cloud data is read.
                if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.License_does_not_include_cloud_operations);
                    return false;
                }

                logger.Info($"Extracting Slot from clouds....");

                // wTotal times the whole extraction for the final info line; wSingle is restarted
                // after each stage, so each debug line reports only that stage.
                var wTotal = Stopwatch.StartNew();
                var wSingle = Stopwatch.StartNew();

                // nominal MUST exist and be the correct type
                var nominal = construction.GetFilterGeometryOrNominal() as SlotToy;
                // The nominal slot seeds the SlotExtraction, so without a SlotToy nominal this
                // returns false without setting a reason.
                if (nominal == null)
                {
                    return false;
                }

                // get clouds
                var cloudToys = Construction.PickCloudsForExtraction(childToys).ToList();
                if (!cloudToys.Any())
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_cloud_data);
                    return false;
                }

                var extraction = new SlotExtraction(nominal.SlotGeom);

                if (plane != null)
                {
                    extraction.projectionPlaneInWorld = plane.BoundedPlaneGeom;
                }

                // With no settings, the extractor keeps the parameters it derived from the nominal
                // slot in its constructor.
                TypedSettings?.CloudExtractionSettings?.ApplyToExtractionClassParameters(extraction);

                // Only points inside the extractor's world bounding box are gathered. Clouds are
                // queried in parallel up to the configured thread count, and the thread-safe list
                // accepts concurrent AddRange calls, so point order depends on thread timing.
                var boundingBoxWorld = extraction.GetBoundingBoxInWorld();
                var localPoints = new GarsaliaThreadSafeList<NPoint>();
                var po = new ParallelOptions { MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads() };
                Parallel.ForEach(cloudToys, po,
                    cloudToy =>
                    {
                        localPoints.AddRange(cloudToy.GetPointsInBoundingBox(boundingBoxWorld));
                    }
                    );
                logger.Debug($"  Cloud Spatial GetInBox {wSingle.Elapsed}");
                wSingle.Restart();

                extraction.SetData(localPoints);
                var success = extraction.ExtractGeometry();
                if (!success)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                    return false;
                }

                logger.Debug($"  Extraction {wSingle.Elapsed}");
                wSingle.Restart();

                // Results and errors come from the extractor, not from a GeometryFit.
                slot = (Slot)extraction.extractedGeometryInWorld;
                construction.LastFitResults = extraction.extractionResults;
                construction.LastErrorSet = GeometryFitHelper.GetErrorSet(extraction.extractionFitErrors);

                // In this branch the instrument is taken from the clouds; the block after the
                // branches falls back to points and plane only if this leaves it null.
                construction.SoleInputInstrument = MetrologyBuildingToy.GetSoleInstrument(cloudToys);

                // The feature extraction cloud is cleared and refilled with the points the
                // extractor used, or deleted when there are none, so it never holds points from a
                // previous build.
                if (extraction.extractionPointsInWorld != null)
                {
                    var cloud = construction.GetFeatureExtractionCloudOrAdd();
                    cloud.Clear();
                    cloud.AddPoints(extraction.extractionPointsInWorld);
                }
                else
                {
                    construction.DeleteFeatureExtractionCloud();
                }

                if (extraction.extractionPointsInWorldForGDT != null)
                {
                    TypedConstruction?.SetExtractionPointsForGDT(extraction.extractionPointsInWorldForGDT);
                }

                // Reverse if needed
                if (TypedSettings?.Planar.ReverseDirection == true)
                {
                    // The reversal flips only the returned slot's normal, after the fit results
                    // and error set have already been stored.
                    slot.ReverseNormalDirection();
                }

                logger.Info($"Slot result: {construction.LastFitResults}, TOTAL TIME: {wTotal.Elapsed}");
            }

            // make result and stick toys in construction
            LastConstructionMethod = computationMethod;

            // LastConstructionMethod records the method actually used, which is never Auto because
            // PickComputationMethod resolves it. The actual toy is created if missing and receives
            // the new slot and a name derived from the construction.
            var actual = construction.GetActualPhysicalToyOrAdd() as SlotToy;
            if (actual != null)
            {
                actual.SlotGeom = slot;
                actual.Name = construction.Name + " " + Strings.Actual;

                // Instrument sources are the extracted points plus the plane, if any.
                if (construction.SoleInputInstrument == null)
                {
                    var instrumentSources = new List<PhysicalToy>();
                    instrumentSources.AddRange(points);
                    if (plane != null)
                    {
                        instrumentSources.Add(plane);
                    }

                    construction.SoleInputInstrument = MetrologyBuildingToy.GetSoleInstrument(instrumentSources);
                }
            }

            return true;
        }

        /// <summary>
        /// Auto resolves to ExtractFromCloud when the inputs indicate cloud extraction and
        /// otherwise to FitToPoints, so Auto is never returned for an Auto setting; any other
        /// desired method is returned unchanged.
        /// </summary>
        public ConstructionMethod PickComputationMethod(List<Toy> inputToys)
        {
            if (DesiredConstructionMethod == ConstructionMethod.Auto)
            {
                if (IsCloudExtractionIndicatedByInput(inputToys))
                {
                    return ConstructionMethod.ExtractFromCloud;
                }

                return ConstructionMethod.FitToPoints;
            }

            return DesiredConstructionMethod;
        }

        public override bool AutoExtractNearbyNominal(GeometryBase actualGeom)
        {
            return AutoExtractNearbyNominalWorker(actualGeom);
        }

        /// <summary>
        /// Builds nominal-versus-actual criteria: center position in Cartesian and cylindrical
        /// components in the given frame, distance to the nominal axis, length, width and axis
        /// angle, plus max fit error when applicable. Returns null without a parent construction.
        /// </summary>
        public override CriteriaSet GetCriteriaSetInFrame(NTransform frameOfReference)
        {
            if (parentConstruction == null)
            {
                logger.Error("GetCriteriaSetInFrame - parent constructon not set!!");
                return null;
            }

            var critset = base.GetCriteriaSetInFrame(frameOfReference) ?? new CriteriaSet();

            var nominal = parentConstruction.GetNominal();
            var actualPhysicalToy = parentConstruction.GetActualPhysicalToy();

            //Build a coordinate with Nominal, Actual, and Delta
            var xyzCoordinate = new CriteriaCoordinate();
            // Positions are filled only from valid toys; ComputeDelta is still called when either
            // side is missing.
            if (nominal?.Valid == true) { xyzCoordinate.Nominal = nominal.GetNVector(); }
            if (actualPhysicalToy?.Valid == true) { xyzCoordinate.Actual = actualPhysicalToy.GetNVector(); }
            xyzCoordinate.ComputeDelta();

            //Apply the current nts frame of reference and get the criteria set out
            xyzCoordinate.GetComponentCriteriaInFrame(frameOfReference, out var ptX, out var ptY, out var ptZ, out var ptMag);
            ptX.Name = Strings.Center + " " + Strings.X; ptX.Tag = Criteria.Type.OriginX;
            ptY.Name = Strings.Center + " " + Strings.Y; ptY.Tag = Criteria.Type.OriginY;
            ptZ.Name = Strings.Center + " " + Strings.Z; ptZ.Tag = Criteria.Type.OriginZ;
            ptMag.Name = Strings.Distance; ptMag.Tag = Criteria.Type.OriginMag;

            //Build a cylindric coordinate with Nominal, Actual, and Delta
            xyzCoordinate.GetComponentCriteriaCylindricInFrame(frameOfReference, out var ptR, out var ptTheta, out var ptRadial, out var ptThetaMag);
            ptTheta.UnwrapAngles(false); //No wrapping for slots. Keep negative linear differences negative.
            ptR.Name = Strings.Center + " " + Strings.r; ptR.Tag = Criteria.Type.OriginR;
            ptTheta.Name = Strings.Center + " " + Strings.theta; ptTheta.Tag = Criteria.Type.OriginTheta;

            // angle between - always get these in global

            NUnitVector nominalAxis = null;
            var angleBetween = new CriteriaAngle { Name = Strings.Angle_Between, Tag = Criteria.Type.AngleBetween, Nominal = 0 };
            // The actual angle is set only when both toys expose a direction and both are valid.
            // Otherwise nominalAxis stays null and the distance-to-axis criterion is left without
            // values. Because AngleBetweenIgnoreSign ignores sign, a reversed axis is not reported
            // as a large angle.
            if (nominal is IDirection nomDir)
            {
                if (actualPhysicalToy is IDirection actualDir)
                {
                    if ((nominal.Valid == true) && (actualPhysicalToy.Valid == true))
                    {
                        nominalAxis = nomDir.GetDirection();
                        var actualAxis = actualDir.GetDirection();
                        angleBetween.Actual = nominalAxis.AngleBetweenIgnoreSign(actualAxis);
                        angleBetween.ComputeDelta();
                    }
                }
            }

            //Length and Width
            var lengthCriteria = new CriteriaLength { Name = Strings.Length, Tag = Criteria.Type.Length };
            var widthCriteria = new CriteriaLength { Name = Strings.Width, Tag = Criteria.Type.Width };

            var nominalSlot = (nominal as SlotToy)?.SlotGeom;
            var actualSlot = (actualPhysicalToy as SlotToy)?.SlotGeom;

            // Length and width are read from each side only when that side is a valid SlotToy.
            if (nominalSlot != null && nominal.Valid == true)
            {
                lengthCriteria.Nominal = nominalSlot.Length;
                widthCriteria.Nominal = nominalSlot.Width;
            }

            if (actualSlot != null && actualPhysicalToy.Valid == true)
            {
                lengthCriteria.Actual = actualSlot.Length;
                widthCriteria.Actual = actualSlot.Width;
            }

            lengthCriteria.ComputeDelta();
            widthCriteria.ComputeDelta();

            //Distance to axis
            var distToAxisCriteria = new CriteriaLength { Name = Strings.Distance_To_Axis, Tag = Criteria.Type.DistanceToAxis };
            // The actual center's distance from the nominal axis line through the nominal center,
            // measured against a nominal of 0.
            if (xyzCoordinate.Nominal != null && nominalAxis != null && xyzCoordinate.Actual != null)
            {
                var distToAxis = xyzCoordinate.Actual.DistanceFromAxisToPoint(xyzCoordinate.Nominal, nominalAxis);
                distToAxisCriteria.Actual = distToAxis;
                distToAxisCriteria.Nominal = 0;
                distToAxisCriteria.ComputeDelta();
            }

            //Add all the criteria
            critset.Items.Add(ptX);
            critset.Items.Add(ptY);
            critset.Items.Add(ptZ);
            critset.Items.Add(ptMag);
            critset.Items.Add(distToAxisCriteria);
            critset.Items.Add(lengthCriteria);
            critset.Items.Add(widthCriteria);
            critset.Items.Add(angleBetween);
            critset.Items.Add(ptR);
            critset.Items.Add(ptTheta);
            AddMaxFitErrorToCriteriaSetIfNeeded(critset);

            return critset;
        }

        /// <summary>
        /// Each tolerance group is added only for a positive input. For example, lengthTolerance
        /// 0.05 with angle and fit tolerances of 0 yields the eight length items at 0.05 and
        /// nothing else. OriginR uses the length tolerance and OriginTheta the angle tolerance.
        /// Returns null when no group applies.
        /// </summary>
        public override ToleranceSet GenerateDefaultToleranceSet(double lengthTolerance, double angleTolerance, double featureFitTolerance)
        {
            var tolset = new ToleranceSet();
            if (lengthTolerance > 0)
            {
                tolset.SetOrAdd(new ToleranceItem(Criteria.Type.OriginX, lengthTolerance));
                tolset.SetOrAdd(new ToleranceItem(Criteria.Type.OriginY, lengthTolerance));
                tolset.SetOrAdd(new ToleranceItem(Criteria.Type.OriginZ, lengthTolerance));
                tolset.SetOrAdd(new ToleranceItem(Criteria.Type.OriginMag, lengthTolerance));
                tolset.SetOrAdd(new ToleranceItem(Criteria.Type.OriginR, lengthTolerance));

                tolset.SetOrAdd(new ToleranceItem(Criteria.Type.Length, lengthTolerance));
                tolset.SetOrAdd(new ToleranceItem(Criteria.Type.Width, lengthTolerance));
                tolset.SetOrAdd(new ToleranceItem(Criteria.Type.DistanceToAxis, lengthTolerance));
            }

            if (angleTolerance > 0)
            {
                tolset.SetOrAdd(new ToleranceItem(Criteria.Type.AngleBetween, angleTolerance));
                tolset.SetOrAdd(new ToleranceItem(Criteria.Type.OriginTheta, angleTolerance));
            }

            if (featureFitTolerance > 0)
            {
                tolset.SetOrAdd(new ToleranceItem(Criteria.Type.MaxFitError, featureFitTolerance));
            }

            return tolset.Any() ? tolset : null;
        }

        /// <summary>
        /// Returns null unless nominal and actual both exist, are valid and have frames. Linear
        /// errors are only the x and y of the actual origin in the nominal slot's local frame, so
        /// offset along the nominal z-axis is not included. Example: a nominal frame at the world
        /// origin with unrotated axes and an actual origin at (0.2, -0.1, 0.5) gives linear errors
        /// [0.2, -0.1]. Angular errors are the two z-axis deviations followed by the x-axis angle.
        /// </summary>
        public override Tuple<double[], double[]> GetLinearAndAngularErrors(Construction construction)
        {
            var nominal = construction?.GetNominal();
            var actual = construction?.GetActual() as PhysicalToy;

            if (nominal == null || actual == null)
                return null;

            if (!(nominal.Valid && actual.Valid))
                return null;

            //By definition, the Error NTransform equals Actual NTransform * inverse(Nominal NTransform), which means
            //1) to go from Nominal to Actual space, first apply Nominal NTransform, then apply Error NTransform
            //Then, take the vector error from the origin of the error NTransform (which is the origin of the Nominal NTransform) to the origin
            //of the Actual NTransform and compare it to the Nominal to Actual plane to get the linear error.
            //To get the angular errors, find the angular deviations in different planes between the z-axis vector of the
            //Nominal and Actual NTransforms.
            //Finally, compute the angle between the x-axes of the Nominal and Actual NTransforms.

            var nominalTransform = nominal.GetGeometry()?.Frame;
            var actualTransform = actual.GetGeometry()?.Frame;
            if (nominalTransform == null || actualTransform == null)
                return null;

            // Get the angle between the nominal slot's x-axis and the actual slot's x-axis
            var angleBetween = nominalTransform.GetXAxis().AngleBetween(actualTransform.GetXAxis());

            // Express the actual slot's origin in the nominal slot's (local) frame
            var actualOrigin = !nominalTransform * actualTransform.GetTranslation();

            // Find the angular differences between the z-axes in different planes
            var deviations = actualTransform.GetZAxis().GetAngularDeviationFromZAxisInFrame(nominalTransform);

            var linearErrorsResult = new[] { actualOrigin.x, actualOrigin.y };
            var angularErrorsResult = new[] { deviations.Item1, deviations.Item2, angleBetween };
            return new Tuple<double[], double[]>(linearErrorsResult, angularErrorsResult);
        }

        /// <summary>
        /// Order matters: settings are restored first, legacy method fields are converted only for
        /// streams with no schema number, and the schema is then stamped so the next load is not
        /// treated as legacy.
        /// </summary>
        public override void PostDeserialize()
        {
            base.PostDeserialize();

            if (TypedSettings == null)
            {
                Settings = new SlotBehaviorSettings();
            }

            if (_schema < 1)
            {
                ConvertLegacyConstructionMethodToNonLegacy(desiredConstructionMethod, lastConstructionMethod);
            }

            _schema = FileSchema;
        }

        /// <summary>
        /// Adds true position, composite true position and concentricity to the check types the
        /// base behavior allows.
        /// </summary>
        public override List<Type> ValidGdtCheckTypesForBehavior()
        {
            var testTypes = base.ValidGdtCheckTypesForBehavior();
            testTypes.Add(typeof(GDTCheckTruePositionToy));
            testTypes.Add(typeof(GDTCheckCompositeTruePositionToy));
            testTypes.Add(typeof(GDTCheckConcentricityToy));

            return testTypes;
        }
    }

    /// <summary>
    /// Slot construction settings. SlotType is given to toys, fits and extraction. Planar is pushed
    /// into fits and its ReverseDirection flag is read after cloud extraction. Radial is pushed
    /// into fits.
    /// </summary>
    [Serializable]
    public class SlotBehaviorSettings : GeometryConstructionBehaviorSettings
    {
        public Slot.TypeOfSlot SlotType { get; set; }

        public GeometryPlanarSettings Planar = new GeometryPlanarSettings();
        public GeometryRadialSettings Radial = new GeometryRadialSettings();

        public SlotBehaviorSettings()
        {
            SetDefaults();    //Called because this is not a product of deserialization
        }
        public SlotBehaviorSettings(SlotBehaviorSettings source)
        {
            Set(source);
        }

        /// <summary>
        /// A null or differently typed extraction settings object is replaced with default slot
        /// extraction settings before the cast, losing its previous values.
        /// </summary>
        public SlotCloudExtractionSettings TypedCloudExtractionSettings
        {
            get
            {
                if (!(CloudExtractionSettings is SlotCloudExtractionSettings))
                {
                    CloudExtractionSettings = new SlotCloudExtractionSettings();   //Make sure we have a valid one
                }
                return (SlotCloudExtractionSettings)CloudExtractionSettings;
            }
        }

        /// <summary>
        /// Slot-specific values are copied only from a SlotBehaviorSettings source. Planar and
        /// Radial are copied into this object's existing instances, so the two objects never share
        /// them.
        /// </summary>
        public override void Set(ConstructionBehaviorSettings source)
        {
            base.Set(source);
            var typedSource = source as SlotBehaviorSettings;
            if (typedSource != null)
            {
                SlotType = typedSource.SlotType;
                Planar.Set(typedSource.Planar);
                Radial.Set(typedSource.Radial);
            }
        }

        /// <summary>
        /// Runs before deserialized values are applied, so streams lacking these fields get
        /// SlotType Slot, slot extraction settings and new radial settings; the constructor also
        /// calls it after field initializers have run.
        /// </summary>
        [OnDeserializing]
        new protected void SetDefaults(StreamingContext c = new StreamingContext())
        {
            base.SetDefaults(c);
            SlotType = Slot.TypeOfSlot.Slot;
            CloudExtractionSettings = new SlotCloudExtractionSettings();
            Radial = new GeometryRadialSettings();
        }
    }

    [Serializable]
    public class SlotCloudExtractionSettings : GeometryConstructionCloudExtractionSettings
    {
        /// <summary>
        /// The chosen method is copied first and then overridden with Auto in automatic mode.
        /// Offsets and bandwidths are pushed only in manual mode; in automatic mode the extractor
        /// keeps the values it computed itself.
        /// </summary>
        public override void ApplyToExtractionClassParameters(GeometryExtraction extractor)
        {
            base.ApplyToExtractionClassParameters(extractor);

            var slotExtraction = extractor as SlotExtraction;
            if (slotExtraction != null)
            {
                slotExtraction.desiredExtractionMethod = DesiredExtractionMethod;

                if (Automatic)
                {
                    slotExtraction.desiredExtractionMethod = SlotExtraction.SlotExtractionMethod.Auto;
                }
                else
                {
                    slotExtraction.radialOffset = RadialOffset;
                    slotExtraction.radialBandWidth = RadialBandwith;
                    slotExtraction.depthOffset = DepthOffset;
                    slotExtraction.depthBandWidth = DepthBandwith;
                }
            }
        }

        /// <summary>
        /// Field defaults stay in use until SetParametersAutomatically replaces them from a nominal
        /// slot.
        /// </summary>
        public SlotExtraction.SlotExtractionMethod DesiredExtractionMethod = SlotExtraction.SlotExtractionMethod.Thick;
        public double RadialOffset = 0.1, RadialBandwith = 0.1, DepthOffset = 0.1, DepthBandwith = 0.4;

        /// <summary>
        /// Automatic values are read from a SlotExtraction built on the nominal, so they are
        /// whatever that extractor derives from the slot's geometry; a non-slot nominal leaves them
        /// unchanged after the base call.
        /// </summary>
        public override void SetParametersAutomatically(GeometryBase nominal)
        {
            base.SetParametersAutomatically(nominal);

            var mySlot = nominal as Slot;
            if (mySlot == null)
            {
                return;
            }

            var slotExtractor = new SlotExtraction(mySlot);

            RadialOffset = slotExtractor.radialOffset;
            RadialBandwith = slotExtractor.radialBandWidth;
            DepthOffset = slotExtractor.depthOffset;
            DepthBandwith = slotExtractor.depthBandWidth;
        }
    }
}
