using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using GARSALIA.Logging;
using GARSALIA.Optimization;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Base for fitted geometric features: GD&amp;T criteria, max fit error tolerance, default
    /// GD&amp;T check types and automatic nominal lookup in CAD.
    /// </summary>
    [Serializable]
    public abstract class GeometryBehavior : ConstructionBehavior
    {
        public const double FitComputedNominalTolerance = 0.001;

        private int fileSchema = FileSchema;
        [NonSerialized]
        private const int FileSchema = 1;

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("GeometryBehavior");

        public override string DescriptiveName { get; }

        public PhysicalToy lastComputedNominal = null;

        /// <summary>
        /// Returns null when there are no GD&amp;T results, so derived classes must fall back to a
        /// new set.
        /// </summary>
        public override CriteriaSet GetCriteriaSetInFrame(NTransform frameOfReference)
        {
            if (TypedConstruction is { } tc)
            {
                var gdtResults = tc.GetGDTCriteriaResults();

                if ((gdtResults?.Count ?? 0) > 0)
                {
                    var ret = new CriteriaSet();

                    ret.Items.AddRange(gdtResults);

                    return ret;
                }
            }

            return null;
        }

        public override bool CanUseTargets => true;

        public override bool CanUseClouds => false;

        public GeometryConstruction TypedConstruction => parentConstruction as GeometryConstruction;

        /// <summary>
        /// Returns 0 both when no MaxFitError tolerance exists and when it has no high limit, so 0
        /// means no limit is set.
        /// </summary>
        public double GetMaxErrorOutTolerance()
        {
            var maxErrorTolItem = this.CriteriaTolerances.Find(Criteria.Type.MaxFitError);
            if (maxErrorTolItem == null)
            {
                return 0;
            }

            if (maxErrorTolItem.Tolerance?.UseHigh == true)
            {
                return maxErrorTolItem.Tolerance.HighTol;
            }

            return 0;
        }

        /// <summary>
        /// Default has no form check result; derived behaviors override.
        /// </summary>
        public virtual (double Value, GDTSimpleFormCheckType Type)? GetLastFormCheckResult()
        {
            return null;
        }

        #region VALIDITY

        /// <summary>
        /// Returns true if the construction inputs are invalid; currently all inputs are accepted.
        /// </summary>
        /// <param name="inputToys"></param>
        /// <returns></returns>
        public static bool CheckForInvalidConstructionInputs(List<Toy> inputToys)
        {
            return false;
        }

        /// <summary>
        /// Look for built in cloud extraction type inputs
        /// </summary>
        /// <param name="inputToys"></param>
        /// <returns></returns>
        public static bool IsCloudExtractionIndicatedByInput(List<Toy> inputToys)
        {
            return (inputToys.GetSpecificToys<CloudBundle>().Any() || inputToys.GetSpecificToys<CloudToy>().Any());
        }

        #endregion VALIDITY

        #region NOMINAL EXTRACTION METHODS

        /// <summary>
        /// Default is on the GeometryBehavior (and not base).
        /// </summary>
        /// <param name="actualGeom"></param>
        /// <returns></returns>
        public virtual bool AutoExtractNearbyNominal(GeometryBase actualGeom)
        {
            return false;
        }

        /// <summary>
        /// Shared code to attempt to retrieve a nominal from CAD.
        /// Called from the derived classes.
        /// </summary>
        /// <param name="actualGeom"></param>
        /// <returns></returns>
        protected bool AutoExtractNearbyNominalWorker(GeometryBase actualGeom)
        {
            if (actualGeom == null)
            {
                return false;
            }
            MetrologyBuilding building = parentConstruction?.GetMetrologyBuilding();

            if (building == null)
            {
                return false;
            }
            if (!building.SettingsBucket.AutoExtractNominalGeometryForMeasuredFeatures)
            {
                return false;
            }
            if (building.RelationshipAlignmentInProgress)
            {
                // Skipped during relationship alignment because positions are not yet stable.
                return false;   // interpoint distances may jump around drastically.
            }

            // Skip if we are not supposed to do this.
            var bhSettings = Settings as GeometryConstructionBehaviorSettings;
            if (bhSettings?.AttemptAutoNominalExtract != true)
            {
                return false;
            }

            // stop if we already have one.
            if (parentConstruction.GetNominal() != null)
            {
                return false;
            }

            // skip if input gadget has not done initial alignment...otherwise undo will not restore it to original position.
            if (parentConstruction.SoleInputInstrument?.HasBeenAligned != true)
            {
                logger.Warn("Extract Nearby Nominal Worker - Unable to proceed as instrument is not aligned");
                return false;
            }

            // See if we have anything yet.
            var watch = Stopwatch.StartNew();

            var allCadToys = building.Root.GetSpecificDescendentToys<CADToy>();

            // An empty CAD list ends the search; a null list is not caught here.
            if (allCadToys != null && !allCadToys.Any())
            {
                return false;
            }

            GeometryBase closestNominal = null;

            // Starting value only; any CAD match reporting a smaller distance replaces it, and the
            // smallest distance across all CAD toys wins.
            double minDist = 1000000; // large distance

            foreach (var cadToy in allCadToys)
            {
                var recommendedInfo = cadToy.Model.GetNominalForActualFeature(
                    building.Converter.BuildingUnits,
                    actualGeom,
                    1);

                var geom = recommendedInfo.Item1;
                var tol = recommendedInfo.Item2;

                if (geom != null
                    && tol < minDist)
                {
                    closestNominal = geom;
                    minDist = tol;
                }
            } // end foreach(( cadToy)

            if (closestNominal == null)
            {
                return false;
            }

            // Even the closest candidate is rejected unless it matches the actual within 0.25
            // length and 15 angle units.
            if (!closestNominal.IsEqualWithinTolerance(actualGeom, 0.25, 15, true))
            {
                return false;
            }

            var p = MetrologyBuilding.MakePhysicalToyFromGeometryBase(closestNominal);

            p.Name = this.parentConstruction.Name + " " + Strings.Nominal;
            this.parentConstruction.SetNominal(p);

            p.WasExtractedFromCad = true;

            logger.Info($"Auto nominal Extraction Succeeded for: {this.parentConstruction}. time = {watch.Elapsed},  Geom = {closestNominal}");
            // Cleared so later computes do not search CAD again for this feature.
            bhSettings.AttemptAutoNominalExtract = false;
            return true;
        }

        #endregion NOMINAL EXTRACTION METHODS

        public virtual List<Type> ValidGdtCheckTypesForBehavior()
        {
            return new List<Type> { typeof(GDTCheckLineProfileToy), typeof(GDTCheckSurfaceProfileToy), typeof(GDTCheckCompositeLineProfileToy), typeof(GDTCheckCompositeSurfaceProfileToy) };
        }

        public virtual bool CanBeDatum => false;

        /// <summary>
        /// Result is the intersection of each holder's valid check types, so only checks every
        /// selected feature allows survive; null holders are dropped and an empty input yields an
        /// empty list.
        /// </summary>
        public static List<Type> ValidGdtCheckTypesForGDTBucketHolders(IEnumerable<IGDTBucket> bucketHolders)
        {
            var bHolders = bucketHolders.Where(b => { return b != null; }).ToList();
            if (bHolders.Count == 0)
            {
                return new List<Type>();
            }

            var allValidTypes = bHolders[0].GetValidCheckTypesForGDTBucketHolder();

            for (int i = 1; i < bHolders.Count; i++)
            {
                allValidTypes = allValidTypes.Intersect(bHolders[i].GetValidCheckTypesForGDTBucketHolder()).ToList();
            }

            return allValidTypes;
        }

        public void AddMaxFitErrorToCriteriaSetIfNeeded(CriteriaSet set)
        {
            // Actual is null when there are no fit results, in which case the delta stays unset.
            var maxError = new CriteriaLength { Tag = Criteria.Type.MaxFitError, Name = Strings.Max_Fit_Error, Nominal = 0, Actual = parentConstruction.LastFitResults?.Max };
            maxError.ComputeDelta();
            set.Items.Add(maxError);
        }

        public override void SetDefaultTolerances(double criteriaToleranceLength, double criteriaToleranceAngle, double featureFitTolerance, double featureExtractionTolerance)
        {
            base.SetDefaultTolerances(criteriaToleranceLength, criteriaToleranceAngle, featureFitTolerance, featureExtractionTolerance);

            this.CriteriaTolerances.SetOrAdd(new ToleranceItem(Criteria.Type.MaxFitError, featureFitTolerance));
        }

        public override void PostDeserialize()
        {
            base.PostDeserialize();

            // Files before schema 1 kept the max error limit in Settings; it is moved into the
            // criteria tolerances when positive.
            if (fileSchema < 1)
            {
                if (Settings.MaxErrorOutTolerance > 0)
                {
                    this.CriteriaTolerances.SetOrAdd(new ToleranceItem(Criteria.Type.MaxFitError, Settings.MaxErrorOutTolerance));
                }
            }

            fileSchema = FileSchema;
        }
    }

    /// <summary>
    /// Construction for fitted geometry; owns a GD&amp;T check bucket stored as prescribed child
    /// 29.
    /// </summary>
    [Serializable]
    public class GeometryConstruction : Construction, IGDTBucket, IExportablePoints
    {
        private const int GDTChecksBucketChildID = 29;

        public List<NPoint> ExtractionPointsForGDT
        {
            get { return extractionPointsForGDT; }
            set { extractionPointsForGDT = value; }
        }

        List<NPoint> extractionPointsForGDT = null;

        public GeometryConstruction(GeometryBehavior behavior) : base(behavior)
        {
        }

        public GeometryConstruction(Construction source) : base(source)
        {
        }

        public GeometryBehavior TypedBehavior => Behavior as GeometryBehavior;

        public GeometryConstructionGDTBucket GetGDTBucket() => GetPrescribedChildsToy(GDTChecksBucketChildID) as GeometryConstructionGDTBucket;

        public GeometryConstructionGDTBucket GetGDTBucketOrAdd() => GetPrescribedChildsToyOrAdd(GDTChecksBucketChildID) as GeometryConstructionGDTBucket;

        public List<Type> GetValidCheckTypesForGDTBucketHolder() => this.TypedBehavior.ValidGdtCheckTypesForBehavior();

        #region INTERFACE IGDTBucketHolder

        /// <summary>
        /// Gets the locations measured by targets or clouds directly from the source gadget,
        /// and creates new toys to represent them. This allows them to be manipulated after
        /// the fact -- i.e. we can project the measured points onto a plane to produce a GDT check
        /// </summary>
        /// <returns></returns>
        public List<PointToy> GetMeasurementsForGDT()
        {
            logger.Info("GetMeasurementsForGDT for " + Name);

            var inputBucket = GetInputBucket();
            if (inputBucket == null)
            {
                return null;
            }

            List<Toy> rawInputs;

            // Locks on this instance so the idle thread does not change the input children while
            // they are read.
            lock (this)  // Yucky, but it needs to be done to keep this thread away from Idle thread.
            {
                rawInputs = inputBucket.GetChildToysAndDrillContainers();
            }

            var invalid = inputBucket.AreAnyPhysicalInputsInvalid(rawInputs);
            if (invalid)
            {
                return null;
            }

            #region USE PREEXTRACTED BUNDLE IF IT EXISTS

            // Pre-extracted points take precedence and are returned as new toys without plane
            // projection.
            if (this.ExtractionPointsForGDT != null)
            {
                var cloudPts = this.ExtractionPointsForGDT.Select(cloudPt =>
                {
                    return new PointToy { Point = cloudPt.ToNVector() };
                }).ToList();

                return cloudPts;
            }

            #endregion USE PREEXTRACTED BUNDLE IF IT EXISTS

            //
            // NOTE - This doesn't even look for fit-up...
            //
            List<PointToy> calculatedPoints = DataExtractionHelpers.ExtractPointsOrReduciblePoints(rawInputs);  // at time of this coding -- the reducible point can only be a target.

            // Uses ortho if planar...mostly focused on the Cloud side of the problem.
            var plane = GetSingleInputPlaneToy();

            for (int i = 0; i < calculatedPoints.Count; i++)
            {
                PointToy pt = calculatedPoints[i];

                if (pt is TargetToy tt)
                {
                    // A stale target is recomputed first so the downgraded point uses its current
                    // position; the spawned changes from that compute are discarded.
                    if (tt.Dirty)
                    {
                        var tempSpawned = new List<SpawnedChange>();
                        tt.Compute(tempSpawned);
                    }

                    calculatedPoints[i] = tt.DowngradeTargetToyToNewPointToy();
                }
                else
                {
                    // Copied so projecting onto the plane below does not move the caller's input
                    // point.
                    calculatedPoints[i] = new PointToy(pt);
                }

                if (plane != null)
                {
                    calculatedPoints[i].Point = plane.BoundedPlaneGeom.ProjectPointToPlane(calculatedPoints[i].Point);
                }

                if (i == 0) logger.Info($"     FIRST pt {i}, {calculatedPoints[i].Point}");
            }

            return calculatedPoints;
        }

        public List<CriteriaGDT> GetGDTCriteriaResults()
        {
            return GetGDTBucket()?.GetCriteriaResults();
        }

        #endregion INTERFACE IGDTBucketHolder

        public void SetExtractionPointsForGDT(List<NPoint> pts)
        {
            ExtractionPointsForGDT = pts;
        }

        #region FORMS REPORTING PARAMETERS

        public (double Value, GDTSimpleFormCheckType Type)? GetLastFormCheckResult()
        {
            return TypedBehavior.GetLastFormCheckResult();
        }

        #endregion FORMS REPORTING PARAMETERS

        public void SetAutoCloudExtractionSettingsFromNominal()
        {
            var nom = GetFilterGeometryOrNominal();

            if (nom != null)
            {
                (TypedBehavior.Settings as GeometryConstructionBehaviorSettings)?.CloudExtractionSettings?.SetParametersAutomatically(nom.GetGeometry());
            }

            return;

        }

        #region COMPUTATION

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("GeometryConstruction");

        // This is called for basically EVERY update...even if nothing changed.
        public override bool Compute(List<SpawnedChange> spawnedChanges, System.Threading.CancellationTokenSource cancelToken = null)
        {
            // Cleared on every compute so stale GDT points and computed nominals never survive
            // into this pass.
            ExtractionPointsForGDT = null;
            this.TypedBehavior.lastComputedNominal = null;

            bool ret = base.Compute(spawnedChanges, cancelToken);

            // This is a short CW circuit (and a little dirty), but since we are now starting
            // to allow certain features to be extracted in existence via targets directly from instruments -- 
            // i.e. no rough input feature needed for cloud extraction -- we need this bandaide.
            // Otherwise, we still will get nominals extracted even though the more immediate extraction failed.
            //
            if (this.ComputationValid)
            {
                var actualThing = this.GetActualPhysicalToy();
                if (actualThing != null && actualThing.Valid)
                {

                    if (this.TypedBehavior?.lastComputedNominal == null)
                    {
                        if (this.TypedBehavior?.AutoExtractNearbyNominal(actualThing.GetGeometry()) == true)
                        {
                            spawnedChanges.Add(new SpawnedChangeNominalExtracted(this));

                            GetBuilding()?.AddChangeToQueue(new MetrologyBuildingGeometryConstructionNominalAutoExtracted() { construction = this });

                            logger.Info($"Spawned change triggered -- we extracted a nominal for {this}");
                        }
                    }
                }
            }
            else    // we can't leave all the previous extracted cloud and deltas laying around -- 
            // this is the key to making sure user's see consistent behavior (say wrt to !ComputationValid)
            {
                DeleteFeatureExtractionCloud();
            }

            // Important to delete BEFORE the ComputeChecks() func -- but after making the decision
            // to extract a nominal above.
            if (this.TypedBehavior?.lastComputedNominal == null)
            {
                DeleteComputedNominal();
            }
            else
            {
                SetComputedNominal(this.TypedBehavior?.lastComputedNominal, true);
            }

            // Recompute and calculate gdt results -- this purely applies to actual data points, nominal features and checks. 
            GetGDTBucket()?.ComputeChecks(false);

            // Maximum CYA -- not sure if we ever call this from Compute ... if so this is important because CanCompute might be true and data might not be
            // in the correct place for the analysis functions.
            this.GetActualBehavior().ComputeResultsRequiringNominalAndActual(this);

            return ret;
        }

        public override List<Thing> ComputeByOnlyTransformingIfPossible(SpawnedChange spawn, IList<SpawnedChange> additionalSpawnedChanges)
        {
            var transformSpawns = base.ComputeByOnlyTransformingIfPossible(spawn, additionalSpawnedChanges);
            // An empty non-null list from the base means nothing to do; null means the base gave
            // nothing and this list starts fresh.
            if (transformSpawns != null && transformSpawns.Any() == false)
            {
                return null;
            }
            if (transformSpawns == null)
            {
                transformSpawns = new List<Thing>();
            }

            if (this.GetActualBehavior() is GeometryBehavior gb && gb.AutoExtractNearbyNominal(this.GetActualPhysicalToy()?.GetGeometry()) == true)
            {
                var p = this.GetNominal();
                if (p != null)
                {
                    transformSpawns.Add(p);

                    additionalSpawnedChanges.Add(new SpawnedChangeNominalExtracted(this));

                    logger.Info($"Spawned change triggered -- we extracted a nominal for {this}");
                }
            }

            // Recompute and calculate gdt results -- this purely applies to actual data points, nominal features and checks. 
            GetGDTBucket()?.ComputeChecks(true);

            // Maximum CYA -- not sure if we ever call this from Compute ... if so this is important because CanCompute might be true and data might not be
            // in the correct place for the analysis functions.
            this.GetActualBehavior().ComputeResultsRequiringNominalAndActual(this);

            return transformSpawns;
        }

        #endregion COMPUTATION

        public override Cubby MakePrescribedChild(int id)
        {
            Cubby c = null;

            // I think it makes most sense to have GDT Checks be one of the prescribed things.
            if (id == GDTChecksBucketChildID)
            {
                c = new Cubby(new GeometryConstructionGDTBucket { Name = Strings.GDT_Checks }, id);
                base.AddChild(c, true);
            }

            if (c == null)
            {
                c = base.MakePrescribedChild(id);
            }

            return c;
        }

        #region GEOMETRIC ESTIMATES

        public void SetSerialNumber(Guid serial)
        {
            this.SerialNumber = serial;
        }

        #endregion GEOMETRIC ESTIMATES

        #region IExportablePoints

        public (List<PointToy> ptToyList, List<NPoint> cloudPointList) GetPointsForExport()
        {
            var inputBucket = GetInputBucket();

            if (inputBucket == null)
            {
                return (null, null);
            }

            return inputBucket.GetPointsForExport();
        }

        #endregion IExportablePoints
    }
}
