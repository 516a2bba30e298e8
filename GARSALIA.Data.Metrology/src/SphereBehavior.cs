/*
 * Builds the measured sphere for a construction and reports how it compares with the nominal
 * sphere. BuildIt reads the input toys under a lock on the construction and rejects invalid ones.
 * It then takes the method chosen by PickComputationMethod and fits to points, extracts from
 * clouds around a filter or nominal sphere, or fits directly to a capped sample of cloud points
 * with outlier rejection. The result is written into the construction's actual SphereToy.
 * GetCriteriaSetInFrame and GenerateDefaultToleranceSet use overlapping Criteria.Type tags so
 * tolerances can pair with criteria. PostDeserialize restores missing settings and converts the
 * construction method stored by files older than FileSchema.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.CADAlignment;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using GARSALIA.Logging;


namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class SphereBehavior : GeometryBehavior
    {
        [NonSerialized]
        private const int FileSchema = 1;

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("SphereBehavior");

        public override string DescriptiveName => Strings.Sphere;

        /// <summary>
        /// Settings is set here so TypedSettings is usable on a freshly created behavior, before
        /// any deserialization path runs.
        /// </summary>
        public SphereBehavior()
        {
            Settings = new SphereBehaviorSettings();
        }

        /// <summary>
        /// This class will create a new instance of the type of construction this is describing.
        /// </summary>
        /// <returns></returns>
        public override MetrologyBuildingToy MakeToy()
        {
            return new SphereToy();
        }

        /// <summary>
        /// Yields null when Settings holds some other settings type; PostDeserialize replaces a
        /// null result with fresh SphereBehaviorSettings.
        /// </summary>
        public SphereBehaviorSettings TypedSettings => Settings as SphereBehaviorSettings;

        #region Construction

        #region Serialization
        /// <summary>
        /// Streams that lack this optional field deserialize it as 0, because field initializers do
        /// not run during serialization-based construction, so 0 &lt; FileSchema marks them as
        /// legacy in PostDeserialize.
        /// </summary>
        [OptionalField(VersionAdded = 1)]
        private int _schema = FileSchema;

        /// <summary>
        /// Legacy method enum kept only so older files still deserialize; its stored values are
        /// handed to ConvertLegacyConstructionMethodToNonLegacy when the schema is old.
        /// </summary>
        private enum SphereConstructionMethod
        {
            Unknown,
            Auto,
            FitToPoints,
            ExtractFromCloud,
            FitToCloud
        }

        SphereConstructionMethod desiredConstructionMethod = SphereConstructionMethod.Auto;
        private SphereConstructionMethod lastConstructionMethod;
        #endregion

        /// <summary>
        /// One static set is shared by every instance and returned as is by
        /// SelectableConstructionMethods.
        /// </summary>
        [NonSerialized]
        private static readonly HashSet<ConstructionMethod> AvailableConstructionMethods = new HashSet<ConstructionMethod> { ConstructionMethod.Auto, ConstructionMethod.FitToPoints, ConstructionMethod.FitToCloud, ConstructionMethod.ExtractFromCloud };

        /// <summary>
        /// Targets only make sense for Auto and FitToPoints; the cloud methods take their data from
        /// clouds, as CanUseClouds below reflects.
        /// </summary>
        public override bool CanUseTargets => DesiredConstructionMethod == ConstructionMethod.Auto || DesiredConstructionMethod == ConstructionMethod.FitToPoints;

        /// <summary>
        /// Clouds are accepted here for Auto, ExtractFromCloud and FitToCloud.
        /// </summary>
        public override bool CanUseClouds => DesiredConstructionMethod == ConstructionMethod.Auto || DesiredConstructionMethod == ConstructionMethod.ExtractFromCloud || DesiredConstructionMethod == ConstructionMethod.FitToCloud;

        public override HashSet<ConstructionMethod> SelectableConstructionMethods => AvailableConstructionMethods;

        //We get called here when the input data has changed.
        //This is the actual workhorse that creates the output geometry and compares it with nominal.
        public override bool BuildIt(InputBucket data, Construction construction, List<SpawnedChange> spawnedChanges)
        {
            List<Toy> constructionInputToys;
            lock (construction)
            {// this is the section of usage when the construction was valid and has been invalidated, but HasBeenRebuilt has not yet been called.
             // The construction is still in tact, so we need to lock this section to protect out datastructure from behind read
                constructionInputToys = data.GetChildToysAndDrillContainers();
            }

            // Any invalid input stops the build with a reason recorded on the construction, before
            // a method is even chosen.
            if (CheckForInvalidConstructionInputs(constructionInputToys))
            {
                construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_inputs);
                return false;
            }

            var inputConstructionMethod = PickComputationMethod(constructionInputToys);

            // Every method except ExtractFromCloud discards the feature extraction cloud left by
            // an earlier extraction and also requires valid physical inputs; extraction skips that
            // physical check.
            if (inputConstructionMethod != ConstructionMethod.ExtractFromCloud)
            {
                //used it for extract. bit now we need to abondon it.
                construction.DeleteFeatureExtractionCloud();

                if (data.AreAnyPhysicalInputsInvalid(constructionInputToys))
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_inputs);
                    return false;
                }
            }

            // Points are gathered for every method: FitToPoints fits them, and after any
            // successful branch they are used to find a sole instrument if none was set.
            var inputPoints = DataExtractionHelpers.ExtractPointsOrReduciblePoints(constructionInputToys);

            // Starts as a default sphere; each of the three branches below either fills it or
            // returns false.
            Sphere sphere = new Sphere();

            if (inputConstructionMethod == ConstructionMethod.FitToPoints)
            {
                // No fit type for the sphere means the build fails without setting a reason.
                GeometryFit fit = GeometryFit.MakeProperFitType(sphere);

                if (fit == null)
                {
                    return false;
                }

                // Input points and the radial settings from TypedSettings.Radial are loaded before
                // the fit guesses its starting parameters.
                GeometryFitHelper.PushDataIntoFit(inputPoints, fit);
                GeometryFitHelper.PushRadialSettingsIntoFit(TypedSettings.Radial, fit);

                if (!fit.GuessAndRunFit())
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                    return false;
                }

                sphere = (Sphere)fit.GetGeometryFromParams();
                // Fit results and per-point errors are kept on the construction for reporting,
                // such as the max fit error criterion.
                construction.LastFitResults = fit.GetFitResults();
                construction.LastErrorSet = GeometryFitHelper.GetErrorSet(fit);
                parentConstruction.MakeVectorGroupForFitToPointsIfNeeded(fit.points);

                logger.Info(string.Format("Sphere COVERAGE = {0}", fit.GetCoverageFactor()));
            }
            else if (inputConstructionMethod == ConstructionMethod.ExtractFromCloud)
            {
                // Cloud methods are refused when the entitlement blocks cloud operations.
                if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.License_does_not_include_cloud_operations);
                    return false;
                }

                logger.Info("Extracting sphere from clouds....");

                Stopwatch extractionSw = Stopwatch.StartNew();
                Stopwatch perfSw = Stopwatch.StartNew();

                // The filter or nominal sphere seeds the extraction, so without one extraction
                // cannot start.
                var filter = construction.GetFilterGeometryOrNominal() as SphereToy;
                if (filter == null)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_nominal_geometry);
                    return false;
                }

                var cloudInputs = Construction.PickCloudsForExtraction(constructionInputToys).ToList();

                if (!cloudInputs.Any())
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_cloud_data);
                    return false;
                }

                var extraction = new SphereExtraction(filter.SphereGeom);
                TypedSettings?.CloudExtractionSettings?.ApplyToExtractionClassParameters(extraction);

                // Only cloud points inside the extraction's world bounding box are collected, one
                // parallel task per cloud, into a thread-safe list because the tasks append
                // concurrently.
                var localBox = extraction.GetBoundingBoxInWorld();
                var localPoints = new GarsaliaThreadSafeList<NPoint>();

                var poptions = new ParallelOptions { MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads() };
                Parallel.ForEach(cloudInputs, poptions, cloudToy => { localPoints.AddRange(cloudToy.GetPointsInBoundingBox(localBox)); });

                logger.Debug(string.Format("  Cloud Spatial GetInBox {0}", perfSw.Elapsed));
                perfSw.Restart();

                extraction.SetData(localPoints);

                // Too few usable points makes extraction fail, reported as insufficient data.
                if (!extraction.ExtractGeometry())
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                    return false;
                }

                logger.Debug(string.Format("  Extraction {0}", perfSw.Elapsed));
                perfSw.Restart();

                sphere = (Sphere)extraction.extractedGeometryInWorld;
                construction.LastFitResults = extraction.extractionResults;
                construction.LastErrorSet = GeometryFitHelper.GetErrorSet(extraction.extractionFitErrors);

                // Set from the clouds here; the later check after the branches only fills it when
                // it is still null.
                construction.SoleInputInstrument = MetrologyBuildingToy.GetSoleInstrument(cloudInputs);

                // The extraction cloud is cleared before refilling so it holds only the points
                // from this extraction.
                CloudToy extractionCloud = construction.GetFeatureExtractionCloudOrAdd();
                extractionCloud.Clear();
                extractionCloud.AddPoints(extraction.extractionPointsInWorld);
                TypedConstruction?.SetExtractionPointsForGDT(extraction.extractionPointsInWorldForGDT);

                logger.Info(string.Format("Sphere result: {0}, TOTAL TIME: {1}", construction.LastFitResults, extractionSw.Elapsed));
            }
            else if (inputConstructionMethod == ConstructionMethod.FitToCloud)
            {
                if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.License_does_not_include_cloud_operations);
                    return false;
                }

                // Outlier tolerance and the point cap come from FitToCloudSettings; unlike the
                // extraction branch, no filter sphere is needed.
                var tol = TypedSettings.FitToCloudSettings.OutlierSigmaTolerance;
                var maxPoints = TypedSettings.FitToCloudSettings.MaxPointsToFit;
                var cloudInputs = Construction.PickCloudsForExtraction(constructionInputToys).ToList();

                if (!cloudInputs.Any())
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_cloud_data);
                    return false;
                }

                var fit = new SphereFit();

                // At most maxPoints clipped cloud points become fit points, which bounds the cost
                // of fitting large clouds.
                foreach (var p in CloudDataHelper.GetLimitedNumberOfClippedCloudPoints(cloudInputs, maxPoints))
                {
                    fit.points.Add(new FitPoint { pt = p.GetNVector() });
                }

                if (!fit.GuessAndRunFit())
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                    return false;
                }

                // RemoveOutliers returns how many points it rejected; only when that count is
                // above zero is the fit run again, with RunFit instead of a fresh guess.
                int changed = fit.RemoveOutliers(tol);
                if (changed > 0)
                {

                    logger.Debug(string.Format("Fit to cloud - rejected {0}", changed));

                    if (!fit.RunFit())
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                        return false;
                    }
                }

                // Set copies the fitted values into the sphere created above.
                sphere.Set(fit.GetGeometryFromParams() as Sphere);

                construction.LastFitResults = fit.GetFitResults();
                construction.LastErrorSet = GeometryFitHelper.GetErrorSet(fit);
                parentConstruction.MakeVectorGroupForFitToPointsIfNeeded(fit.points);
            }

            // Recorded only when a branch succeeds; every failure path returns earlier and leaves
            // the previous value.
            LastConstructionMethod = inputConstructionMethod;

            // If no SphereToy is obtained, the geometry is not stored but the build still reports
            // success.
            var newToy = construction.GetActualPhysicalToyOrAdd() as SphereToy;

            if (newToy != null)
            {
                newToy.SphereGeom = sphere;
                newToy.Name = construction.Name + " " + Strings.Actual;

                if (construction.SoleInputInstrument == null)
                    construction.SoleInputInstrument = MetrologyBuildingToy.GetSoleInstrument(inputPoints);
            }

            return true; //we were successful
        }

        /// <summary>
        /// In Auto, cloud input leads to ExtractFromCloud when a filter or nominal sphere exists
        /// and to FitToCloud when none does; without cloud input it is FitToPoints. Any other
        /// desired method is returned unchanged, e.g. FitToCloud stays FitToCloud even without
        /// clouds.
        /// </summary>
        public ConstructionMethod PickComputationMethod(List<Toy> inputToys)
        {
            if (DesiredConstructionMethod == ConstructionMethod.Auto)
            {
                //We auto extract if there is a cloud, otherwise we do the fit to points because clouds also give us points.
                if (IsCloudExtractionIndicatedByInput(inputToys))
                {
                    if (parentConstruction.GetFilterGeometryOrNominal() == null)
                        return ConstructionMethod.FitToCloud;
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

        #endregion

        /// <summary>
        /// Without a parent construction nothing can be measured, so null is returned and an error
        /// is logged.
        /// </summary>
        public override CriteriaSet GetCriteriaSetInFrame(NTransform frameOfReference)
        {
            if (parentConstruction == null)
            {
                logger.Error("GetCriteriaSetInFrame - parent constructon not set!!");
                return null;
            }

            // Criteria from the base class are kept and the sphere criteria are appended; a new
            // set is used when the base gives none.
            CriteriaSet critempty = base.GetCriteriaSetInFrame(frameOfReference);
            if (critempty == null)
                critempty = new CriteriaSet();

            var nominal = parentConstruction.GetNominal();
            var actual = parentConstruction.GetActualPhysicalToy();

            var criX = new CriteriaCoordinate();

            // Nominal and actual centers are filled only from valid toys, and both toys must
            // implement INVector for the casts to succeed.
            if (nominal != null && nominal.Valid)
                criX.Nominal = ((INVector)nominal).GetNVector();

            if (actual != null && actual.Valid)
                criX.Actual = ((INVector)actual).GetNVector();

            criX.ComputeDelta();

            // The center delta is split into X, Y, Z and magnitude lengths in the given frame of
            // reference.
            CriteriaLength origX, origY, origZ, origMag; criX.GetComponentCriteriaInFrame(frameOfReference, out origX, out origY, out origZ, out origMag);
            origX.Name = Strings.Center + " " + Strings.X; origX.Tag = Criteria.Type.OriginX;
            origY.Name = Strings.Center + " " + Strings.Y; origY.Tag = Criteria.Type.OriginY;
            origZ.Name = Strings.Center + " " + Strings.Z; origZ.Tag = Criteria.Type.OriginZ;
            origMag.Name = Strings.Distance; origMag.Tag = Criteria.Type.OriginMag;

            CriteriaLength r;
            CriteriaAngle angleTheta;
            CriteriaLength rIgnore, tIgnore;

            //Turns out telling people Phi doesn't really doing anything for them.
            criX.GetComponentCriteriaCylindricInFrame(frameOfReference, out r, out angleTheta, out rIgnore, out tIgnore);
            angleTheta.UnwrapAngles(false); //we just use the true angles here rather than path continuous.

            // Only r and theta from the cylindric split are reported; the other two outputs are
            // ignored.
            r.Name = Strings.Center + " " + Strings.r; r.Tag = Criteria.Type.OriginR;
            angleTheta.Name = Strings.Center + " " + Strings.theta; angleTheta.Tag = Criteria.Type.OriginTheta;

            var cRadius = new CriteriaLength { Name = Strings.Radius, Tag = Criteria.Type.Radius };
            var cDia = new CriteriaLength { Name = Strings.Diameter, Tag = Criteria.Type.Diameter };

            var nRadius = nominal as IRadius;
            var aRadius = actual as IRadius;

            if (nRadius != null && nominal.Valid)
            {
                cRadius.Nominal = nRadius.Radius;
                // Diameter is derived from radius, e.g. radius 5 gives diameter 10, so both
                // criteria follow the same source.
                cDia.Nominal = cRadius.Nominal * 2;
            }

            if (aRadius != null && actual.Valid)
            {
                cRadius.Actual = aRadius.Radius;
                cDia.Actual = cRadius.Actual * 2;
            }

            cRadius.ComputeDelta();
            cDia.ComputeDelta();

            // Items are appended in this order: center X, Y, Z, distance, diameter, r, theta, and
            // then max fit error when needed.
            critempty.Items.Add(origX);
            critempty.Items.Add(origY);
            critempty.Items.Add(origZ);
            critempty.Items.Add(origMag);

            critempty.Items.Add(cDia);
            critempty.Items.Add(r);
            critempty.Items.Add(angleTheta);
            AddMaxFitErrorToCriteriaSetIfNeeded(critempty);

            return critempty;
        }

        /// <summary>
        /// A tolerance is added only for each positive argument, and null is returned when none
        /// applies. E.g. lengthTolerance 0.1 with the other two at 0 yields six items: OriginX,
        /// OriginY, OriginZ, OriginMag, OriginR and Diameter.
        /// </summary>
        public override ToleranceSet GenerateDefaultToleranceSet(double lengthTolerance, double angleTolerance, double featureFitTolerance)
        {
            var ts = new ToleranceSet();

            if (lengthTolerance > 0)
            {
                ts.SetOrAdd(new ToleranceItem(Criteria.Type.OriginX, lengthTolerance));
                ts.SetOrAdd(new ToleranceItem(Criteria.Type.OriginY, lengthTolerance));
                ts.SetOrAdd(new ToleranceItem(Criteria.Type.OriginZ, lengthTolerance));
                ts.SetOrAdd(new ToleranceItem(Criteria.Type.OriginMag, lengthTolerance));
                ts.SetOrAdd(new ToleranceItem(Criteria.Type.OriginR, lengthTolerance));
                ts.SetOrAdd(new ToleranceItem(Criteria.Type.Diameter, lengthTolerance));
            }

            if (angleTolerance > 0)
            {
                ts.SetOrAdd(new ToleranceItem(Criteria.Type.OriginTheta, angleTolerance));
            }

            if (featureFitTolerance > 0)
            {
                ts.SetOrAdd(new ToleranceItem(Criteria.Type.MaxFitError, featureFitTolerance));
            }

            // Returning null rather than an empty set signals that no default tolerances apply.
            return ts.Any() ? ts : null;
        }

        /// <summary>
        /// For the short run we will just use the origin/a point.
        /// </summary>
        /// <returns></returns>
        public override Tuple<double[], double[]> GetLinearAndAngularErrors(Construction construction)
        {
            // Both toys must exist, be valid and reduce to a point, otherwise the result is null.
            var nom = construction?.GetNominal();
            var act = construction?.GetActualPhysicalToy();

            if (nom == null || act == null)
                return null;

            if (!nom.Valid || !act.Valid)
                return null;

            var nomPt = (nom as IPointReducible)?.GetReduciblePoint();
            var actPt = (act as IPointReducible)?.GetReduciblePoint();

            if (nomPt == null || actPt == null)
                return null;

            // Nominal minus actual, e.g. nominal (1, 2, 3) and actual (1, 2, 2.5) gives (0, 0,
            // 0.5); the angular array is always empty.
            var err = nomPt - actPt;
            return new Tuple<double[], double[]>(new[] { err.x, err.y, err.z }, new double[] { });
        }

        /// <summary>
        /// Base restoration runs first, then settings are recreated if they are missing or of
        /// another type.
        /// </summary>
        public override void PostDeserialize()
        {
            base.PostDeserialize();

            if (TypedSettings == null)
            {
                Settings = new SphereBehaviorSettings();
            }

            // Only files with an older schema have their legacy construction method converted to
            // the current form.
            if (_schema < FileSchema)
            {
                this.ConvertLegacyConstructionMethodToNonLegacy(desiredConstructionMethod, lastConstructionMethod);
            }

            // The schema is stamped to the current version so the conversion runs once and a later
            // save records the new value.
            _schema = FileSchema;
        }

        /// <summary>
        /// Adds the sphere-specific GD&amp;T check types to whatever list the base class returns.
        /// </summary>
        public override List<Type> ValidGdtCheckTypesForBehavior()
        {
            var ret = base.ValidGdtCheckTypesForBehavior();

            ret.Add(typeof(GDTCheckDiameterToy));
            ret.Add(typeof(GDTCheckRadiusToy));
            ret.Add(typeof(GDTCheckCircularityToy));
            ret.Add(typeof(GDTCheckTruePositionToy));
            ret.Add(typeof(GDTCheckCompositeTruePositionToy));
            ret.Add(typeof(GDTCheckConcentricityToy));
            ret.Add(typeof(GDTCheckCircularRunoutToy));

            return ret;
        }

        /// <summary>
        /// A sphere is always allowed to act as a datum.
        /// </summary>
        public override bool CanBeDatum => true;
    }
}
