/*
 * Builds a cone feature for a construction and compares it with its nominal. BuildIt reads the
 * input toys and rejects invalid inputs. It then uses PickComputationMethod to choose one of three
 * paths: a point fit, extraction from clouds seeded by a filter or nominal cone, or a direct fit
 * to sampled cloud points. It stores the resulting Cone in the construction's actual ConeToy.
 * GetCriteriaSetInFrame reports position, axis-angle and included-angle deltas under criteria
 * tags, and GenerateDefaultToleranceSet fills tolerances for those same tags. PostDeserialize
 * restores missing settings and converts data saved under an older schema.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting.Geometry;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
	[Serializable]
	public class ConeBehavior : GeometryBehavior
	{
        /// <summary>
        /// Value that PostDeserialize writes into _schema after loading, so an object that is saved
        /// again no longer goes through the legacy conversion.
        /// </summary>
        private const int FileSchema = 1;
        /// <summary>
        /// Methods offered to the user for a cone. SelectableConstructionMethods returns this one
        /// shared set for every instance.
        /// </summary>
        [NonSerialized]
        private static readonly HashSet<ConstructionMethod> AvailableConstructionMethods = new HashSet<ConstructionMethod>
        {
            ConstructionMethod.Auto,
            ConstructionMethod.FitToPoints,
            ConstructionMethod.FitToCloud,
            ConstructionMethod.ExtractFromCloud,
        };
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("ConeBehavior");

        public override string DescriptiveName
        {
            get { return Strings.Cone; }
        }

        /// <summary>
        /// Null when Settings holds another settings type; BuildIt's point and cloud-fit paths read
        /// members from it without checking.
        /// </summary>
        public ConeBehaviorSettings TypedSettings
        {
            get { return Settings as ConeBehaviorSettings; }
        }

        /// <summary>
        /// Data saved before this field existed deserializes with _schema at 0, because field
        /// initializers do not run during formatter deserialization; PostDeserialize uses that 0 to
        /// trigger the legacy conversion.
        /// </summary>
        [OptionalField(VersionAdded = 1)]
        private int _schema = 1;
        /// <summary>
        /// Legacy form of the construction method. Within this class it exists only so the two
        /// fields below can be passed to ConvertLegacyConstructionMethodToNonLegacy.
        /// </summary>
        private enum ConeConstructionMethod
        {
            Unknown,
            Auto,
            FitToPoints,
            ExtractFromCloud,
            FitToCloud,
        }

        /// <summary>
        /// These fields are read in this class only by PostDeserialize, when _schema shows old
        /// data; the current choice is DesiredConstructionMethod.
        /// </summary>
        private ConeConstructionMethod desiredConstructionMethod = ConeConstructionMethod.Auto;
        private ConeConstructionMethod lastConstructionMethod;

		/// <summary>
		/// PostDeserialize creates the same default settings when a loaded object has none.
		/// </summary>
		public ConeBehavior()
		{
			Settings = new ConeBehaviorSettings();
		}

        public override MetrologyBuildingToy MakeToy()
        {
            return new ConeToy();
        }

        /// <summary>
        /// True only for the methods that may fit discrete point targets: Auto and FitToPoints.
        /// </summary>
        public override bool CanUseTargets
        {
            get
            {
                return (DesiredConstructionMethod == ConstructionMethod.Auto ||
                        DesiredConstructionMethod == ConstructionMethod.FitToPoints);
            }
        }

        /// <summary>
        /// Auto, ExtractFromCloud and FitToCloud report cloud input.
        /// </summary>
        public override bool CanUseClouds
        {
            get
            {
                return (DesiredConstructionMethod == ConstructionMethod.Auto ||
                        DesiredConstructionMethod == ConstructionMethod.ExtractFromCloud ||
                        DesiredConstructionMethod == ConstructionMethod.FitToCloud);
            }
        }

        public override HashSet<ConstructionMethod> SelectableConstructionMethods { get { return AvailableConstructionMethods; } }

        /// <summary>
        /// Returns true once a cone is stored, or when no ConeToy is available to hold it. Most
        /// failures set ReasonComputationIsInvalid before returning false. A null fit object from
        /// MakeProperFitType returns false without a reason. Some steps act on the construction
        /// argument and others on the parentConstruction field.
        /// </summary>
        public override bool BuildIt(InputBucket data, Construction construction, List<SpawnedChange> spawnedChanges)
        {

            List<Toy> inputToys;
            // The child-toy read happens under the construction's lock, so it is serialized with
            // any other code that locks the same construction object.
            lock (construction)
            {
                inputToys = data.GetChildToysAndDrillContainers();
            }

            // This check runs before a method is chosen, so bad inputs fail on every path,
            // including Auto.
            if (CheckForInvalidConstructionInputs(inputToys))
            {
                construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_inputs);
                return false;
            }

            ConstructionMethod curMethod = PickComputationMethod(inputToys);

            // Methods other than extraction drop any extraction cloud left by an earlier run and
            // check physical inputs. The extraction path skips this physical-input check.
            if (curMethod != ConstructionMethod.ExtractFromCloud)
            {
                construction.DeleteFeatureExtractionCloud();
                if (data.AreAnyPhysicalInputsInvalid(inputToys))
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Invalid_inputs);
                    return false;
                }
            }

            // Gathered on every path, but only the FitToPoints branch uses these points.
            List<PointToy> points = DataExtractionHelpers.ExtractPointsOrReduciblePoints(inputToys);

            // If curMethod matches none of the three branches, this default Cone is what gets
            // saved to the toy.
            var cone = new Cone();
            if (curMethod == ConstructionMethod.FitToPoints)
            {
                var coneFit = GeometryFit.MakeProperFitType(cone);
                if (coneFit == null)
                {
                    return false;
                }
                GeometryFitHelper.PushDataIntoFit(points, coneFit, null);
                // Radial settings from TypedSettings shape the fit before it is guessed and run.
                GeometryFitHelper.PushRadialSettingsIntoFit(TypedSettings.Radial, coneFit);
                if (!coneFit.GuessAndRunFit(null))
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                    return false;
                }
                cone = (Cone)coneFit.GetGeometryFromParams();
                construction.LastFitResults = coneFit.GetFitResults();
                construction.LastErrorSet = GeometryFitHelper.GetErrorSet(coneFit);
                // The vector group is built on parentConstruction from the fit's own point list.
                parentConstruction.MakeVectorGroupForFitToPointsIfNeeded(coneFit.points);
                construction.SoleInputInstrument = MetrologyBuildingToy.GetSoleInstrument(points);
            }
            else if (curMethod == ConstructionMethod.ExtractFromCloud)
            {
                // Both cloud paths stop here when the entitlement blocks cloud operations, before
                // any cloud is read.
                if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.License_does_not_include_cloud_operations);
                    return false;
                }

                logger.Info("Extracting Cone from clouds....");
                var timerTotal   = Stopwatch.StartNew();
                var timerSegment = Stopwatch.StartNew();
                // Extraction needs a cone-shaped seed; a filter or nominal that is not a ConeToy
                // counts as missing.
                var filterOrNominal = construction.GetFilterGeometryOrNominal() as ConeToy;
                if (filterOrNominal == null)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_nominal_geometry);
                    return false;
                }

                var clouds = Construction.PickCloudsForExtraction(inputToys).ToList();
                if (!clouds.Any())
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_cloud_data);
                    return false;
                }

                // The extractor starts from the seed cone's geometry. Settings are then applied to
                // it, so the bounding box below is taken after any manual parameters are in place.
                var extractor = new ConeExtraction(filterOrNominal.ConeGeom);

                if (TypedSettings != null && TypedSettings.CloudExtractionSettings != null)
                {
                    TypedSettings.CloudExtractionSettings.ApplyToExtractionClassParameters(extractor);
                }

                var bbox = extractor.GetBoundingBoxInWorld();

                // Each cloud contributes only its points inside the box. Clouds run in parallel
                // into a thread-safe list, so the order of points across clouds is not fixed.
                var localPoints = new GarsaliaThreadSafeList<NPoint>();

                var parallelOptions = new ParallelOptions{MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads()};
                Parallel.ForEach(clouds, parallelOptions, (cloudToy) =>
                {
                    localPoints.AddRange(cloudToy.GetPointsInBoundingBox(bbox));
                });
                // timerSegment measures each stage and is restarted after logging; timerTotal
                // covers the whole extraction.
                logger.Debug($"  Cloud Spatial GetInBox {timerSegment.Elapsed}");
                timerSegment.Restart();

                extractor.SetData(localPoints);
                if (!extractor.ExtractGeometry())
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                    return false;
                }
                logger.Debug($"  Extraction {timerSegment.Elapsed}");
                timerSegment.Restart();
                cone = (Cone)extractor.extractedGeometryInWorld;
                construction.LastFitResults = extractor.extractionResults;
                construction.LastErrorSet = GeometryFitHelper.GetErrorSet(extractor.extractionFitErrors);
                construction.SoleInputInstrument = MetrologyBuildingToy.GetSoleInstrument(clouds);
                
                // The stored extraction cloud is reused or created, then cleared, so it holds only
                // this run's extraction points.
                var extractionCloud = construction.GetFeatureExtractionCloudOrAdd();
                extractionCloud.Clear();
                extractionCloud.AddPoints(extractor.extractionPointsInWorld);
                // Points for GDT checks are stored only when TypedConstruction is non-null.
                TypedConstruction?.SetExtractionPointsForGDT(extractor.extractionPointsInWorldForGDT);
                logger.Info($"Cone result: {construction.LastFitResults}, TOTAL TIME: {timerTotal.Elapsed}");

            }
			else if (curMethod == ConstructionMethod.FitToCloud)
            {
                if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.License_does_not_include_cloud_operations);
                    return false;
                }

                var outlierSigmaTolerance = TypedSettings.FitToCloudSettings.OutlierSigmaTolerance;
                var maxPoints             = TypedSettings.FitToCloudSettings.MaxPointsToFit;
                // The same sigma tolerance is used for the outlier pass after the first fit.
                var outlierToleranceSub   = outlierSigmaTolerance;

                var clouds = Construction.PickCloudsForExtraction(inputToys).ToList();
                if (!clouds.Any())
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Missing_cloud_data);
                    return false;
                }

                var coneFit = new ConeFit();
                // At most maxPoints clipped points from all clouds become fit points.
                foreach (var point in CloudDataHelper.GetLimitedNumberOfClippedCloudPoints(clouds, maxPoints))
                {
                    coneFit.points.Add(new FitPoint() { pt = point.GetNVector() });
                }

                if (!coneFit.GuessAndRunFit(null))
                {
                    construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                    return false;
                }
                // After the first fit, outliers beyond the tolerance are removed. A refit happens
                // only if some were rejected. For example, rejectCount 0 keeps the first fit,
                // while rejectCount 12 refits the remaining points and fails if that refit fails.
                int rejectCount = coneFit.RemoveOutliers(outlierToleranceSub);
                if (rejectCount > 0)
                {
					logger.Debug($"Fit to cloud - rejected {rejectCount}");
                    if (!coneFit.RunFit(null))
                    {
                        construction.ReasonComputationIsInvalid = Strings.GetKey(() => Strings.Insufficient_Data);
                        return false;
                    }
                }
                // Set copies the fitted cone's values into the Cone created earlier.
                cone.Set(coneFit.GetGeometryFromParams() as Cone);
                construction.LastFitResults = coneFit.GetFitResults();
                construction.LastErrorSet = GeometryFitHelper.GetErrorSet(coneFit);
                parentConstruction.MakeVectorGroupForFitToPointsIfNeeded(coneFit.points);
			}

            // Records the resolved method, for example FitToCloud rather than Auto.
            LastConstructionMethod = curMethod;

            // Save cone to toy
            var coneToy = construction.GetActualPhysicalToyOrAdd() as ConeToy;
            // When the actual toy is not a ConeToy, nothing is stored, but BuildIt still returns
            // true.
            if (coneToy != null)
            {
                coneToy.ConeGeom = cone;
                coneToy.Name = construction.Name + " " + Strings.Actual;
            }
            return true;
        }

        /// <summary>
        /// Any explicit method is returned unchanged. Auto resolves from the inputs: clouds with no
        /// filter or nominal give FitToCloud, clouds with one give ExtractFromCloud, and anything
        /// else gives FitToPoints. Here the filter check uses parentConstruction.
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
                return ConstructionMethod.FitToPoints;
            }
            return DesiredConstructionMethod;
        }

        public override bool AutoExtractNearbyNominal(GeometryBase actualGeom)
        {
            return AutoExtractNearbyNominalWorker(actualGeom);
        }

        /// <summary>
        /// Returns null only when parentConstruction is unset. Otherwise it adds nine cone items to
        /// the base set, or to a new set when the base returns null, and may also add a
        /// max-fit-error item.
        /// </summary>
        public override CriteriaSet GetCriteriaSetInFrame(NTransform frameOfReference)
        {
            if (parentConstruction == null)
            {
                logger.Error("GetCriteriaSetInFrame - parent constructon not set!!");
                return null;
            }

            var newSet = base.GetCriteriaSetInFrame(frameOfReference) ?? new CriteriaSet();

            var nominal = parentConstruction.GetNominal();
            var actual  = parentConstruction.GetActualPhysicalToy();
            var deltaP  = new CriteriaCoordinate();
            // A missing or invalid nominal or actual leaves that side unset; ComputeDelta and the
            // component split still run.
            if ((nominal != null) && nominal.Valid)
            {
                deltaP.Nominal = nominal.GetNVector();
            }
            if ((actual != null) && actual.Valid)
            {
                deltaP.Actual = actual.GetNVector();
            }
            deltaP.ComputeDelta();

            deltaP.GetComponentCriteriaInFrame(frameOfReference, out CriteriaLength dx, out CriteriaLength dy, out CriteriaLength dz, out CriteriaLength dm);
            dx.Name = Strings.Vertex + " " + Strings.X; dx.Tag = Criteria.Type.OriginX;
            dy.Name = Strings.Vertex + " " + Strings.Y; dy.Tag = Criteria.Type.OriginY;
            dz.Name = Strings.Vertex + " " + Strings.Z; dz.Tag = Criteria.Type.OriginZ;
            dm.Name = Strings.Distance;                dm.Tag = Criteria.Type.OriginMag;
            // Of the cylindrical components, only r and theta are named and added; the other two
            // outputs are discarded.
            deltaP.GetComponentCriteriaCylindricInFrame(frameOfReference, out CriteriaLength dr, out CriteriaAngle dtheta, out CriteriaLength dRho, out CriteriaLength _);
            dtheta.UnwrapAngles(false);
            dr.Name    = Strings.Vertex + " " + Strings.r;      dr.Tag    = Criteria.Type.OriginR;
            dtheta.Name  = Strings.Vertex + " " + Strings.theta;  dtheta.Tag  = Criteria.Type.OriginTheta;

            // Angle Between
            var dir = new CriteriaAngle
            {
                Name    = Strings.Angle_Between,
                Tag     = Criteria.Type.AngleBetween,
                Nominal = 0
            };
            // The axis angle is computed only when both toys expose IDirection and are valid. With
            // Nominal fixed at 0, the delta equals the actual angle between the axes.
            var nomDir = nominal as IDirection;
            if (nomDir != null)
            {
                var actDir = actual as IDirection;
                if ((actDir != null) && nominal.Valid && actual.Valid)
                {
                    var nomVec = nomDir.GetDirection();
                    var actVec = actDir.GetDirection();
                    dir.Actual = nomVec.AngleBetweenIgnoreSign(actVec);
                    dir.ComputeDelta();
                }
            }

            // Included Angle
            var angle = new CriteriaAngle{Name = Strings.Included_Angle, Tag = Criteria.Type.IncludedAngle};
            // The half angle is the included angle divided by 2 on each side; for example, an
            // included angle of 60 gives a half angle of 30.
            var halfAngle = new CriteriaAngle{Name = Strings.Included_Half_Angle, Tag = Criteria.Type.IncludedHalfAngle};
            var nomCone = (nominal as ConeToy)?.ConeGeom;
            var actCone = (actual  as ConeToy)?.ConeGeom;
            if ((nomCone != null) && nominal.Valid)
            {
                angle.Nominal = nomCone.IncludedAngle;
                halfAngle.Nominal = nomCone.IncludedAngle / 2;
            }
            if ((actCone != null) && actual.Valid)
            {
                angle.Actual      = actCone.IncludedAngle;
                halfAngle.Actual  = actCone.IncludedAngle / 2;
            }
            angle.ComputeDelta();
            halfAngle.ComputeDelta();

            // Items go in this fixed order: position X, Y, Z, included angle, half angle,
            // distance, axis angle, then cylindrical r and theta.
            newSet.Items.Add(dx);
            newSet.Items.Add(dy);
            newSet.Items.Add(dz);
            newSet.Items.Add(angle);
            newSet.Items.Add(halfAngle);
            newSet.Items.Add(dm);

            newSet.Items.Add(dir);
            newSet.Items.Add(dr);
            newSet.Items.Add(dtheta);

            AddMaxFitErrorToCriteriaSetIfNeeded(newSet);

            return newSet;
        }

        /// <summary>
        /// Only positive tolerances add items, and SetOrAdd keys them by criteria type. For
        /// example, length 0.05 with angle and fit tolerance both 0 gives five items, OriginX
        /// through OriginR. If all three are 0, the method returns null instead of an empty set.
        /// </summary>
        public override ToleranceSet GenerateDefaultToleranceSet(double lengthTolerance, double angleTolerance, double featureFitTolerance)
        {
            var toleranceSet = new ToleranceSet();

            if (lengthTolerance > 0.0)
            {
                toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginX, lengthTolerance));
                toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginY, lengthTolerance));
                toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginZ, lengthTolerance));
                toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginMag, lengthTolerance));
                toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginR, lengthTolerance));
            }

            if (angleTolerance > 0.0)
            {
                toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.AngleBetween, angleTolerance));
                toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.IncludedAngle, angleTolerance));
                toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.IncludedHalfAngle, angleTolerance));
                toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.OriginTheta, angleTolerance));
            }

            if (featureFitTolerance > 0.0)
            {
                toleranceSet.SetOrAdd(new ToleranceItem(Criteria.Type.MaxFitError, featureFitTolerance));
            }

            return toleranceSet.Any() ? toleranceSet : null;
        }

        /// <summary>
        /// Returns null unless nominal and actual are both valid IRay toys and the nominal has a
        /// transform. Otherwise the first array holds the actual ray's start point mapped through
        /// !xform, and the second holds two angular deviations of its direction measured in that
        /// frame.
        /// </summary>
        public override Tuple<double[], double[]> GetLinearAndAngularErrors(Construction construction)
        {
            var nominal = construction?.GetNominal();
            var actual = construction?.GetActualPhysicalToy();

            if (!(nominal is IRay) || !(actual is IRay))
            {
                return null;
            }

            if (!nominal.Valid || !actual.Valid)
            {
                return null;
            }

            var xform = nominal.Transform;

            if (xform == null)
            {
                return null;
            }

            Ray act = ((IRay)actual).GetRay();

            var p1 = !xform * act.startPoint;

            var (dtheta, dphi) = act.normal.GetAngularDeviationFromZAxisInFrame(xform, false);

            return new Tuple<double[], double[]>(new[] { p1.x, p1.y, p1.z }, new[] { dtheta, dphi });
        }

        /// <summary>
        /// Base restoration runs first. Missing or mistyped settings are then replaced with
        /// defaults. Old data with _schema below 1 has its legacy method fields converted, and
        /// _schema is then stamped with the current value.
        /// </summary>
        public override void PostDeserialize()
        {
            base.PostDeserialize();
            if (TypedSettings == null)
            {
                Settings = new ConeBehaviorSettings();
            }

            if (_schema < 1)
            {
                this.ConvertLegacyConstructionMethodToNonLegacy(desiredConstructionMethod, lastConstructionMethod, true);
            }

            _schema = FileSchema;
        }

        /// <summary>
        /// Extends the base list with ten GDT check types that are allowed on a cone.
        /// </summary>
        public override List<Type> ValidGdtCheckTypesForBehavior()
        {
            var baseTypes = base.ValidGdtCheckTypesForBehavior();
            baseTypes.Add(typeof(GDTCheckStraightnessToy));
            baseTypes.Add(typeof(GDTCheckCircularityToy));
            baseTypes.Add(typeof(GDTCheckPerpendicularityToy));
            baseTypes.Add(typeof(GDTCheckParallelismToy));
            baseTypes.Add(typeof(GDTCheckAngularityToy));
            baseTypes.Add(typeof(GDTCheckTruePositionToy));
            baseTypes.Add(typeof(GDTCheckCompositeTruePositionToy));
            baseTypes.Add(typeof(GDTCheckConcentricityToy));
            baseTypes.Add(typeof(GDTCheckCircularRunoutToy));
            baseTypes.Add(typeof(GDTCheckTotalRunoutToy));
            return baseTypes;
        }

        /// <summary>
        /// A cone may always serve as a datum.
        /// </summary>
        public override bool CanBeDatum => true;
    }
}
