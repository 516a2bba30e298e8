using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology.Import;
using GARSALIA.Data.Metrology.MetrologyBuilding_Toys;
using GARSALIA.Data.Metrology.Play_Toys;
using GARSALIA.Fitting;
using GARSALIA.Fitting.Geometry;
using GARSALIA.GDT;
using GARSALIA.Geometry;
using GARSALIA.Logging;
using GARSALIA.Meshing;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class MetrologyBuilding : Building
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("MetrologyBuilding");

        private DisplayConverter converter = new DisplayConverter(new DisplayFormatterTestDouble());

        public DisplayConverter Converter
        {
            get { return converter; }
            set { converter = value; }
        }

        private SettingsRepository settingsBucket = new SettingsRepository();

        public SettingsRepository SettingsBucket
        {
            get { return settingsBucket; }
            set { settingsBucket = value; }
        }

        public MetrologyBuilding()
        {
            WorldFrameToy worldFrameToy = new WorldFrameToy() { Name = Strings.World };

            // The world frame is placed under the root at tag 0 and used as the converter's
            // working frame.
            Root.GetToy().AddChild(new Cubby(worldFrameToy, 0), true);
            converter.WorkingFrameToy = worldFrameToy;
        }

        [NonSerialized]
        public bool RelationshipAlignmentInProgress = false;

        public Cubby AddPoint(Thing parentIn, string name, NVector point, NUnitVector normal = null)
        {
            Toy parent = parentIn.GetToy();
            PointToy cloud = new PointToy()
            {
                Name = name,
                Point = point,
                Normal = normal
            };

            Cubby cubby = new Cubby(cloud, 0);
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            OnThingChanged(cloud);

            return cubby;
        }
        #region AddMetroData
        Metrology.Construction GetConstruction(Thing firstParent)
        {
            Metrology.Construction construction = firstParent?.GetToy() as Metrology.Construction;
            if (null != construction)
                return construction;

            InputBucket inputBucket = firstParent?.GetToy() as InputBucket;
            if (null == inputBucket)
                return null;

            construction = inputBucket.GetParent() as Metrology.Construction;
            return construction;
        }

        /// <summary>
        /// Reports true only when the tolerance is positive, the construction is solid enough, a
        /// position can be computed and the absolute proximity exceeds the tolerance. For example,
        /// with a tolerance of 0.5 a proximity of -0.7 counts as distant.
        /// </summary>
        public bool IsMeasurementDistantFromFeature(ObservationXyz measurement, Instrument sourceInstrument, Thing currentParentDestination, double autoFeatureJumpTolerance)
        {
            if (autoFeatureJumpTolerance <= 0)
                return false;

            // GetConstruction accepts either the construction itself or an input bucket directly
            // beneath it, and returns null for anything else.
            Metrology.Construction construction = GetConstruction(currentParentDestination?.GetToy());

            TargetToy tempTarget;
            if (construction != null &&
                construction.IsSolidEnoughToConsiderAutoJump() &&
                ComputePositionUpdate(measurement, sourceInstrument, out tempTarget))
            {
                double proximity;
                if (construction.GetProximityToMeasuredFeature(tempTarget.Point, tempTarget.GetTargetOffsets(), out proximity))
                {
                    if (Math.Abs(proximity) > autoFeatureJumpTolerance)
                    {
                        logger.Info("***IsMeasurementDistantFromFeature returning TRUE");
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// For a single-point-measurement construction that already has exactly one target with one
        /// observation, the observation is replaced in place, so repeated shots never pile up
        /// targets. In every other case a new target is created.
        /// </summary>
        public Cubby AddMeasurement(Thing parentIn, string name, ObservationXyz measurement, Instrument sourceInstrument)
        {
            Toy head = parentIn.GetToy();
            TargetToy target = null;
            Cubby targetCubby = null;
            bool measurementWasMadeForTarget = false;

            Toy parent = head;
            Construction towerSphereConstruction = head.GetParent()?.GetToy() as Construction;

            // see if we need to reuse an existing target.  This is the case if the construction is a "SinglePointMeasurement" type and the existing target already has a measurment
            if (towerSphereConstruction != null)
            {
                if (towerSphereConstruction.SinglePointMeasurement)
                {
                    var existingTargets = parent.GetSpecificDescendentToys<TargetToy>();
                    if (existingTargets.Count == 1)
                    {
                        target = existingTargets[0];
                        targetCubby = target.GetFirstHolderOfMe();

                        var currentObservations = target.GetObservations();
                        if (currentObservations.Count == 1)
                        {
                            if (target.ReplaceObservation(currentObservations[0], measurement, true))
                            {
                                measurementWasMadeForTarget = true;
                                logger.Info(String.Format("Swapped measurement for {0}", target));
                            }
                            else
                            {
                                logger.Error(String.Format("Failed to swap measurement for {0}", target));
                            }
                        }
                    }
                }
            }

            if (!measurementWasMadeForTarget)
            {
                target = new TargetToy()
                {
                    Name = name
                };
                targetCubby = new Cubby(target, 0);

                ObservationBucket obsCont = target.GetObservationBucketOrAdd();
                measurement.Name = name; // For reporting, we need the observation to have the same name as the TargetToy
                obsCont.AddChild(new Cubby(measurement, 0), false);
                lock (parent)
                {
                    parent.AddChild(targetCubby, false);
                }
            }

            measurement.SetInstrument(sourceInstrument);
            target.Dirty = true;

            OnThingChanged(target, true, false);

            return targetCubby;
        }

        public Cubby SynthesizeAndAddMeasurement(Thing parentIn, string name, NVector ptInWorld, Instrument sourceInstrument)
        {
            // The world point is taken into instrument coordinates through the inverse instrument
            // transform, because observations are stored in the instrument's own frame.
            NVector ptInInst = !sourceInstrument.InstTrans * ptInWorld;
            ObservationXyz meas = new ObservationXyz { Measurement = ptInInst};

            return AddMeasurement(parentIn, name, meas, sourceInstrument);
        }

        /// <summary>
        /// The target built here is never added to the tree. The measurement is placed in
        /// prescribed slot 5 and the instrument in slot 4 only so that Compute can solve a
        /// position. Note that this renames the measurement passed in.
        /// </summary>
        public bool ComputePositionUpdate(ObservationXyz measurement, Instrument sourceInstrument, out TargetToy tempTargetToy)
        {
            tempTargetToy = new TargetToy();
            if (sourceInstrument == null)
                return false;

            tempTargetToy.Name = "POSITION UPDATE for " + sourceInstrument.Name;
            Cubby tempCubby = new Cubby(tempTargetToy, 0);
            Toy measuredContainer = tempTargetToy.GetPrescribedChildsToyOrAdd((int)TargetReservedCubbyType.OBSERVATIONS);

            // For reporting, we need the observation to have the same name as the TargetToy
            measurement.Name = tempTargetToy.Name;
            measuredContainer.AddChildWithoutToy(new Cubby(measurement, 0));
            measurement.GetPrescribedChildOrAdd((int)Observation.Ids.ChildInstrument).Data = sourceInstrument;

            // Compute the sphere position
            var changes = new List<SpawnedChange>();
            tempTargetToy.Compute(changes, null);
            if (!tempTargetToy.ComputationValid)
                return false;

            return true;
        }

        public Cubby AddConstruction(Thing parentIn, string name,  ConstructionBehavior desiredBehavior, 
            int index = -1, bool checkNameUniquenessAndAugment = true)
        {
            Toy parent = parentIn.GetToy();

            Construction thingy;

            if (desiredBehavior is GeometryBehavior)
            {
                thingy = new GeometryConstruction(desiredBehavior as GeometryBehavior) { Name = name };
            }
            else
            {
                thingy = new Construction(desiredBehavior) { Name = name };
            }


            Cubby cubby = new Cubby(thingy, 0);
            lock (parent)
            {
                if (checkNameUniquenessAndAugment)
                {
                    bool wasAugmented;
                    parent.InsertChildAugmentToyNameIfNeeded(index, cubby, out wasAugmented);
                }
                else
                {
                    parent.InsertChild(index, cubby);
                }
            }

            thingy.MakeRequiredChildren();

            // Compute the nominal cloud
            var changes = new List<SpawnedChange>();
            thingy.Compute(changes, null);

            OnThingChanged(thingy);

            return cubby;
        }

        public Cubby AddPointGroup(Thing parentIn, string name)
        {
            Toy parent = parentIn.GetToy();
            PointGroupToy toy = new PointGroupToy() { Name = name };
            Cubby cubby = new Cubby(toy, 0);
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            OnThingChanged(toy);
            return cubby;
        }

        public Cubby AddCloudBundle(Thing parentIn, string name, bool enableVoxelization, bool addNewClippingPlane = true)
        {
            Toy parent = parentIn.GetToy();
            CloudBundle toy = new CloudBundle(enableVoxelization) { Name = name };
            Cubby cubby = new Cubby(toy, 0);
            // The clipping plane is added while the parent lock is held, so the bundle and its
            // plane enter the tree together.
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
                toy.MakeRequiredChildren();
                if (addNewClippingPlane)
                {
                    InputBucket bucket = toy.GetClippingPlaneBucket();
                    if (bucket != null)
                    {
                        AddConstruction(bucket, Strings.Clip_Plane + "-" + toy.Name, new PlaneBehavior());
                    }
                }

            }

            OnThingChanged(toy);
            return cubby;
        }

        public Cubby AddMeshMaker(Thing parentIn, string name)
        {
            Toy parent = parentIn.GetToy();
            MeshMaker toy = new MeshMaker() { Name = name };
            Cubby cubby = new Cubby(toy, 0);

            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
                toy.MakeRequiredChildren();
            }

            OnThingChanged(toy);
            return cubby;
        }

        /// <summary>
        /// The index is stepped back after each removal so the element that shifts into that slot
        /// is still checked.
        /// </summary>
        public List<CloudBundle> GetCloudBundlesThatAreNotNestedUnderCloudBundles()
        {
            var cloudBundles = Root.GetSpecificDescendentToys<CloudBundle>();

            for (int i = 0; i < cloudBundles.Count; i++)
            {
                if (cloudBundles[i].GetFirstHolderOfMe()?.IsTypeInPathsToRoot<CloudBundle>() == true)
                {
                    cloudBundles.RemoveAt(i--);
                }
            }

            return cloudBundles;
        }

        public Cubby AddMeasuredPointCloud(Thing parentIn, string name)
        {
            Toy parent = parentIn.GetToy();
            MeasuredCloudToy toy = new MeasuredCloudToy() { Name = name };
            Cubby cubby = new Cubby(toy, 0);
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            OnThingChanged(toy);
            return cubby;
        }

        public Cubby AddNonMeasuredPointCloud(Thing parentIn, string name)
        {
            Toy parent = parentIn.GetToy();
            CloudToy toy = new CloudToy() { Name = name };
            Cubby cubby = new Cubby(toy, 0);
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            OnThingChanged(toy);
            return cubby;
        }

        public bool AddCloudPoints(CloudToy destinationCloud, List<NPoint> cloudPoints)
        {
            destinationCloud.AddPoints(cloudPoints);

            OnThingChanged(destinationCloud);

            return true;
        }

        /// <summary>
        /// The instrument transform is copied, so later moves of the instrument do not shift this
        /// cloud's base. Reading the cloud empties the scan buffer, so each buffer transfers once.
        /// </summary>
        public bool TransferMeasuredCloudData(MeasuredCloudToy destinationCloud, ScanBuffer data)
        {
            if (data == null)
                return false;

            if (!data.HasData())
                return false;

            // Add the points
            lock (destinationCloud)
            {
                destinationCloud.SetInstrument(data.ParentInstrument);
                destinationCloud.CloudBaseToWorld = data.ParentInstrument.InstTrans.MakeCopy();
                ulong buffPts = data.ComputeTotalPointCount();
                var pointCloudFromBuffer = data.GetCloudAndEmptyBuffer();
                // Seeing crashes here often with an OUt of memory exception
                // likely caused by huge number of points à la a mesh point capture
                // mitigation is to voxelize the data here
                if (SettingsBucket.VoxelizeRawScanData)
                {
                    System.Diagnostics.Stopwatch watchElem = System.Diagnostics.Stopwatch.StartNew();
                    NVoxelCloud voxelizedCloud = new NVoxelCloud(SettingsBucket.VoxelizeRawScanDataVoxelSize);
                    // Voxelizing before storage bounds memory for very large captures. Only the
                    // voxel count is kept, and it is logged.
                    CloudDataHelper.AddNScannedPointCloudToVoxelCloud(voxelizedCloud, pointCloudFromBuffer.Item1, true, 50);
                    var voxelCloudData = new CloudDataVoxel(voxelizedCloud);
                    voxelCloudData.SetAverageScanFrameDirection(pointCloudFromBuffer.Item1.GetAverageScanFrameDirection());
                    destinationCloud.SwapPointCloud(voxelCloudData);
                    logger.Trace($"Voxelized RAW took {watchElem.Elapsed}, kept {voxelizedCloud.GetVoxelCount()}");
                }
                else
                {
                    destinationCloud.SwapPointCloud(new CloudDataScanLines(pointCloudFromBuffer.Item1));
                }
                // Give the measured cloud a time stamp
                destinationCloud.TimeStamp = pointCloudFromBuffer.Item2;
                logger.Trace($"Transferred Scan Buffer to MeasuredCloudToy.  Points = {buffPts}, buffer timestamp = {destinationCloud.TimeStamp}");
            }
            OnThingChanged(destinationCloud);
            return true;
        }

        public bool TransferMeasuredMeshData(MeshToy destMesh, NMesh meshData, NScalingTransform instT)
        {
            if (meshData == null)
                return false;

            if (!meshData.IsMeshValid())
                return false;

            // Add the points
            lock (destMesh)
            {
                destMesh.SwapMesh(meshData);
                destMesh.TransformToy(instT);
            }
            OnThingChanged(destMesh);
            return true;
        }

        /// <summary>
        /// Each selected cloud is cloned before editing so the operation can be undone. When the
        /// selection came from a bundle's voxel-reduced cloud, matching voxels are also stripped
        /// from every raw pass. Clouds left empty are deleted through the tracker.
        /// </summary>
        public CloudPointDeletionTracker RemoveCloudPoints(CloudPointSelection removeSet)
        {
            CloudPointDeletionTracker retTracker = new CloudPointDeletionTracker();
            List<Toy> cloudsToRemove = new List<Toy>();

            var distinctSelectionByCloud = removeSet.GetDistinctSelectionByCloud();
            List<Toy> cloudsTrackUISelected = new List<Toy>();

            foreach (CloudPointSelectionItem selection in distinctSelectionByCloud.Items)
            {
                CloudPointDeletionTrackerItem item = new CloudPointDeletionTrackerItem()
                {
                    AffectedCloud = selection.Cloud,
                    CopyOfCloud = selection.Cloud.MakeClone()
                };
                retTracker.AffectedClouds.Add(item);
                CloudToy cloudSelectedFromUI = selection.Cloud;
                CloudBundle cloudBundle = cloudSelectedFromUI.GetCloudBundle();
                // Raw passes are only cleaned when the selected cloud is the bundle's
                // voxel-reduced display cloud.
                if (cloudBundle?.GetVoxelReducedCloud() != cloudSelectedFromUI)
                {
                    cloudSelectedFromUI = null;
                }

                CloudDataVoxel cloudVoxelFromUI = cloudSelectedFromUI?.GetVoxelCloud();

                // Ok, this now requires "boxing up the UI selected (sometimes only a select set of points are displayed FROM the VoxelCloud or all of them)
                // then looking in all the constituent point clouds in the bundle that have these points, removing them
                if (cloudVoxelFromUI != null && cloudBundle != null)
                {
                    var watch = System.Diagnostics.Stopwatch.StartNew();
                    // This is the physical NPoints from the "Voxel Cloud" that the user wanted deleted
                    // as they are known to be points DISPLAYED in the GUI
                    List<NPoint> uiDeleteFromCloudPoints = cloudVoxelFromUI.GetPointsByIndex(selection.SelectedPoints);
                    // To account for the fact that the UUID's being passed back will NEVER be exactly the same (theoretically)
                    // remake the voxel cloud (very quick operation and only as big as the selected points) then use this for the deletion in the constituent clouds

                    // DANGER:  for now, we'll just cast a wide net and kill off anything "near" the selected points
                    NVoxelCloud deleteSetVoxel = new NVoxelCloud(cloudVoxelFromUI.VoxelSize);
                    deleteSetVoxel.AddPoints(uiDeleteFromCloudPoints);
                    foreach (CloudToy cloud in cloudBundle.GetRawScanPasses(true))
                    {
                        // See if this cloud has any of the voxels from the UI selection
                        CloudPointDeletionTrackerItem deleteTrackerItem = new CloudPointDeletionTrackerItem()
                        {
                            AffectedCloud = cloud,
                            CopyOfCloud = cloud.MakeClone()
                        };

                        if (cloud.RemovePoints(deleteSetVoxel, cloudSelectedFromUI.GetCloudToWorldOrNull()) > 0)
                        {
                            if (!cloud.HasPoints())
                            {
                                logger.Debug($"Raw Cloud removed because it contains no points! {cloud}");
                                cloudsToRemove.Add(cloud);
                            }
                            retTracker.AffectedClouds.Add(deleteTrackerItem);
                            cloudsTrackUISelected.Add(cloud);
                        }
                    }
                    logger.Info($"voxel deletion of raw data took: {watch.Elapsed}");
                }

                // The typical case (voxelization not enabled)
                selection.Cloud.RemovePoints(selection.SelectedPoints);
                if (!selection.Cloud.HasPoints())
                {
                    logger.Debug($"Cloud removed because it no longer contains points! {selection.Cloud}");
                    cloudsToRemove.Add(selection.Cloud);
                }
                cloudsTrackUISelected.Add(selection.Cloud);
            }

            // Some of the clouds from the UI will have ravel holders -- so selected UI clouds may need to also be "triggered" together
            //  to update effectively.
            var distinctClouds = cloudsTrackUISelected.Distinct();
            foreach (var distinctCloud in distinctClouds)
            {
                OnThingChanged(distinctCloud);
            }

            if (cloudsToRemove.Any())
            {
                retTracker.RemovedCloudTracker = PrepareToDelete(new DeletionTrackerSettings(), cloudsToRemove);
                PerformDeletion(retTracker.RemovedCloudTracker);
            }
            // A cloud can be recorded both as a selection and as a raw pass, so duplicates are
            // removed to avoid restoring it twice on undo.
            retTracker.RemoveDuplicates();

            return retTracker;
        }

        /// <summary>
        /// The deleted empty clouds are restored first, and only then are the point copies swapped
        /// back into their clouds.
        /// </summary>
        public void UndoRemoveCloudPoints(CloudPointDeletionTracker tracker)
        {
            if (tracker.RemovedCloudTracker != null)
            {
                UndoDeletion(tracker.RemovedCloudTracker);
            }

            foreach (CloudPointDeletionTrackerItem item in tracker.AffectedClouds)
            {
                item.AffectedCloud.SwapPointCloud(item.CopyOfCloud);
                OnThingChanged(item.AffectedCloud);
            }
        }

        public Cubby AddInstrument(Thing parentIn, string name, Instrument newInstrument)
        {
            Toy parent = parentIn.GetToy();
            newInstrument.Name = name;

            Cubby cubby = new Cubby(newInstrument, 0);
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            OnThingChanged(newInstrument);

            return cubby;
        }

        public Cubby AddCADModel(Thing parentIn, string name, CADToy newCADToy)
        {
            Toy parent = parentIn.GetToy();
            newCADToy.Name = name;

            Cubby cubby = new Cubby(newCADToy, 0);
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            OnThingChanged(newCADToy);

            return cubby;
        }

        public Cubby AddAlignment(Thing parentIn, string name, Instrument instrumentToAlign, AlignmentBehavior behavior)
        {
            Toy parent = parentIn.GetToy();


            Alignment align = new Alignment(behavior) { Name = name};

            Cubby cubby = new Cubby(align, 0);

            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            if (instrumentToAlign != null)
            {
                align.SetInstrument(instrumentToAlign);
            }

            align.MakeRequiredChildren();

            OnThingChanged(align);

            return cubby;
        }

        /// <summary>
        /// The delta is new times the inverse of old, so for example an instrument moved from x=10
        /// to x=15 yields a 5 unit shift applied to dependants. The old transform has to be read
        /// before it is overwritten.
        /// </summary>
        public bool MoveInstrument(Instrument inst, NScalingTransform instTrans)
        {
            // move it
            var deltaTransform = instTrans * !inst.InstTrans;
            inst.InstTrans = instTrans.MakeCopy();

            DirtSweeper sweeper = new DirtSweeper(this, new BuildingChangeAccumulator(), cancelSweep);

            var transformer = new SpawnedChangeInstrumentTransform(deltaTransform, inst);
            sweeper.AddressSpawnedChanges(new List<SpawnedChange> {transformer});

            return true;
        }

        public Cubby AddNetworkAlignment(Thing parentIn, string name, IEnumerable<Instrument> instruments)
        {
            Toy parent = parentIn.GetToy();


            AlignmentNetwork network = new AlignmentNetwork(new AlignmentNetworkBehavior()) { Name = name };

            Cubby cubby = new Cubby(network, 0);

            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            network.MakeRequiredChildren();

            if (instruments != null && instruments.Any())
            {
                var instCont = network.GetInstrumentsBucketOrAdd();
                foreach (Instrument instrument in instruments)
                {
                    instCont.AddChild(new Cubby(instrument, 0), true);
                }
            }

            OnThingChanged(network);

            return cubby;
        }

        /// <summary>
        /// Activating an alignment deactivates every other active alignment that shares one of its
        /// instruments. The returned list holds those it deactivated and the caller can restore
        /// them. With no affected instruments only the flag changes and null is returned.
        /// </summary>
        public IList<Alignment> SetAlignmentActive(Alignment align, bool active)
        {
            var instruments = align.GetAffectedInstruments();
            if ((instruments?.Count ?? 0) < 1)
            {
                align.Active = active;
                OnToyCosmeticChange(align);
                return null;
            }

            List<Alignment> altered = new List<Alignment>();
            if (active)
            {
                // Set other alignments on this instrument to not active, and set this one to active
                bool becameActive = !align.Active;
                foreach (var toy in Root.GetSpecificDescendentToys<Alignment>())
                {
                    if (toy != align)
                    {
                        var alignInstruments = toy.GetAffectedInstruments();
                        if (alignInstruments?.Intersect(instruments).Any() == true && toy.Active)
                        {
                            toy.Active = false;
                            altered.Add(toy);
                            OnToyCosmeticChange(toy);
                        }
                    }
                }

                align.Active = true;

                // This catches the situation where the alignment is already active, but the user
                // clicks the "set active" toggle button anyway.
                if (becameActive)
                {
                    align.ActivateFromLastResultsWithoutComputing = false;
                    // An alignment that is already clean can be reactivated from its last results
                    // without recomputing.
                    if (!align.Dirty)
                    {
                        align.ActivateFromLastResultsWithoutComputing = true;
                    }

                    OnThingChanged(align);
                }

            }
            else
            {
                align.Active = false;
                OnToyCosmeticChange(align);
            }

            return altered;
        }

        public List<Alignment> GetAlignmentsForInstrument(Instrument inst, bool onlyActive = false)
        {
            List<Alignment> alignments = new List<Alignment>();
            var alignmentsIn = Root.GetSpecificDescendentToys<Alignment>();
            if (onlyActive)
            {
                alignmentsIn = alignmentsIn.Where(alignment => alignment.Active).ToList();
            }

            foreach (Alignment alignment in alignmentsIn)
            {
                if (alignment is AlignmentNetwork network && network.GetInstruments().Contains(inst))
                {
                    alignments.Add(alignment);
                }
                else if (alignment.GetInstrument() == inst)
                {
                    alignments.Add(alignment);
                }
            }

            return alignments;
        }

        public Cubby AddFrame(Thing parentIn, string name, NTransform frameToWorld)
        {
            Toy parent = parentIn.GetToy();


            FrameToy frame = new FrameToy() { Name = name };
            frame.SetFrame(frameToWorld);

            Cubby cubby = new Cubby(frame, 0);

            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            OnThingChanged(frame);

            return cubby;
        }

        public Cubby AddNode(Thing parentIn, string name, int? idx = null)
        {
            Toy parent = parentIn.GetToy();

            Node node = new Node() { Name = name };
            Cubby cubby = new Cubby(node, 0);

            lock (parent)
            {
                parent.InsertChildAugmentToyNameIfNeeded(idx ?? -1, cubby, out _);
            }

            OnThingChanged(node);
            return cubby;
        }

        public Cubby AddToy(Thing parentIn, string name, MetrologyBuildingToy newToy, int? idx = null)
        {
            Toy parent = parentIn.GetToy();
            newToy.Name = name;

            Cubby cubby = new Cubby(newToy, 0);
            lock (parent)
            {
                parent.InsertChildAugmentToyNameIfNeeded(idx ?? -1, cubby, out _);
            }
            newToy.MakeRequiredChildren();

            OnThingChanged(newToy);
            return cubby;
        }

        public (Cubby cubby, PatternToy toy) AddPatternToy(Thing parentIn, string name)
        {
            PatternToy toy = new PatternToy();

            return (AddToy(parentIn, name, toy), toy);
        }

        public Cubby AddCubby(Thing parentIn, MetrologyBuildingToy existingToy, int? idx = null)
        {
            Toy parent = parentIn.GetToy();

            Cubby cubby = new Cubby(existingToy, 0);

            lock (parent)
            {
                parent.InsertChildAugmentToyNameIfNeeded(idx ?? -1, cubby, out _);
            }

            OnThingChanged(cubby);
            return cubby;
        }

        public Cubby AddMesh(Thing parentIn, string name)
        {
            Toy parent = parentIn.GetToy();
            MeshToy mesh = new MeshToy() { Name = name };
            Cubby cubby = new Cubby(mesh, 0);
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
                mesh.MakeRequiredChildren();
            }

            OnThingChanged(mesh);
            return cubby;
        }

        public bool ExportMesh(MeshToy mesh, UnitOfLength.UnitType exportUnits, string path)
        {
            var meshData = mesh.GetMeshReadOnly();
            return ProviderStubHub.MeshingOperations.ConvertMeshToSTL(meshData, exportUnits, path);
        }


        public Cubby AddEmbeddedFile(Thing parentIn, string name, string filePathName)
        {
            Toy parent = parentIn.GetToy();

            EmbeddedFileToy toy = new EmbeddedFileToy() { Name = name };
            toy.InsertFile(filePathName);

            Cubby cubby = new Cubby(toy, 0);
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            OnThingChanged(toy);
            return cubby;
        }

        /// <summary>
        /// Passing null clears every measurement target in the tree. Toys shared by several targets
        /// are removed only once.
        /// </summary>
        public void RemoveMeasuredData(List<IMeasurementTarget> measTargetsToClear)
        {
            if (measTargetsToClear == null)
            {
                measTargetsToClear = Root.GetSpecificDescendentToys<IMeasurementTarget>();
            }
            if (measTargetsToClear == null || !measTargetsToClear.Any())
            {
                return;
            }

            List<MetrologyBuildingToy> cubbiesWhoHoldMeasured = new List<MetrologyBuildingToy>();

            foreach (IMeasurementTarget measTarget in measTargetsToClear)
            {
                var measToys = measTarget.GetMeasuredToys();

                cubbiesWhoHoldMeasured.AddRange(measToys);
            }

            var cubbiesToRemove = cubbiesWhoHoldMeasured.Distinct();

            if (!cubbiesToRemove.Any())
                return;

            RemoveToys(cubbiesToRemove);
        }

        /// <summary>
        /// Gets a list of toys that will need to be deleted (if left alone).
        /// </summary>
        /// <returns>Toys to be deleted</returns>
        public List<Toy> PrepareListOfMeasuredDataToRemove(List<Toy> entitiesToClearMeasurementsFrom)
        {
            List<Toy> cubbiesToRemove = new List<Toy>();

            // Gather up any measurement quantities that are to be deleted
            var measTargetsToRemove = entitiesToClearMeasurementsFrom?.ToList();
            if (measTargetsToRemove == null)
            {
                measTargetsToRemove = Root.GetSpecificChildToysAndDrillContainers<IMeasurementTarget>().OfType<Toy>().ToList();
            }
            if (!measTargetsToRemove.Any())
                return cubbiesToRemove;

            foreach (Toy theToy in measTargetsToRemove)
            {
                // Iterate over each target.  Could
                // be case of any one containing multiple observations, but
                // we'll deal with that when the time comes.
                // It does have to be dealt with...wherever a source is created, a measurement object needs to be made

                var measToys = (theToy as IMeasurementTarget)?.GetMeasuredToys();
                if (measToys != null)
                {
                    foreach (var measToy in measToys)
                    {
                        // We want to remove measurement-dependent constructions
                        // the assumption is that some constructions may be a "guide point"
                        // which by default is needed as a nominal to make curve sample points
                        // but, once the user replaces a part with a scan cloud, then this nominal
                        // point should be removed
                        if (measToy is TargetToy targ)
                        {
                            var construction = targ.GetMyConstruction(true, false);
                            if (construction?.Behavior is GuidePointBehavior)
                            {
                                cubbiesToRemove.Add(construction);
                            }
                        }
                    }
                    cubbiesToRemove.AddRange(measToys);
                }
            }

            return cubbiesToRemove.Distinct().ToList();
        }


        #endregion

        #region AddReportData

        public Cubby AddCrossSectionAnalysis(Thing parentIn, string name)
        {
            Toy parent = parentIn.GetToy();

            CrossSectionAnalysis csa = new CrossSectionAnalysis() { Name = name};

            Cubby cubby = new Cubby(csa, 0);
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            csa.MakeRequiredChildren();
            csa.Settings = SettingsBucket.GetSettings(csa.Settings.GetType()) as CrossSectionAnalysisSettings;

            OnThingChanged(csa);
            return cubby;
        }

        public Cubby AddDrawing(Thing parentIn, string name, DrawingToy newDrawing)
        {
            return AddToy(parentIn, name, newDrawing);
        }

        public Cubby AddDrawingItemToDrawing(DrawingToy destination, string name, DrawingItemBase newItem)
        {
            return AddToy(destination, name, newItem);
        }

        public Cubby AddCallout(Thing parentIn, string name, MetrologyBuildingToy calloutData)
        {
            if (calloutData == null)
                return null;

            Toy parent = parentIn.GetToy();

            CalloutToy callout = new CalloutToy() { Name = name };

            Cubby cubby = new Cubby(callout, 0);
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            callout.SetDataLocal(calloutData);

            OnThingChanged(callout);
            return cubby;
        }

        public Cubby AddWeight(Thing parentIn, string name, WeightToy weight)
        {
            weight.Name = name;

            Cubby cubby = new Cubby(weight, 0);
            // Unlike the other add methods, this one locks the incoming thing itself rather than
            // its toy.
            lock (parentIn)
            {
                parentIn.AddChildAugmentToyNameIfNeeded(cubby);
            }

            OnThingChanged(weight);

            return cubby;
        }

        public Cubby AddDriftCheck(Thing parentIn, string name, Instrument instForCheck, DriftCheck newDriftCheck)
        {
            Toy parent = parentIn.GetToy();
            newDriftCheck.Name = name;
            newDriftCheck.SetInstrument(instForCheck);

            Cubby cubby = new Cubby(newDriftCheck, 0);
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            newDriftCheck.MakeRequiredChildren();

            OnThingChanged(newDriftCheck);

            return cubby;
        }

        public Cubby AddAutoMeasurePoints(Thing parentIn, string name, Instrument instForCheck, AutoMeasurePoints newAutoMeas)
        {
            Toy parent = parentIn.GetToy();
            newAutoMeas.Name = name;
            newAutoMeas.SetInstrument(instForCheck);

            Cubby cubby = new Cubby(newAutoMeas, 0);
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            newAutoMeas.MakeRequiredChildren();
            OnThingChanged(newAutoMeas);

            return cubby;
        }

        public Cubby AddReport(Thing parentIn, string name)
        {
            Toy parent = parentIn.GetToy();

            ReportToy report = new ReportToy() { Name = name};

            Cubby cubby = new Cubby(report, 0);
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            report.MakeRequiredChildren();

            OnThingChanged(report);
            return cubby;
        }

        public Cubby AddReportItem(ReportSectionToy reportSection, string name, MetrologyBuildingToy itemToReport)
        {
            ReportItemToy reportItem = new ReportItemToy { Name = name };

            Cubby cubby = new Cubby(reportItem, 0);
            lock (reportSection)
            {
                reportSection.AddChildAugmentToyNameIfNeeded(cubby);
            }

            reportItem.SetItemToReport(itemToReport);

            reportItem.MakeRequiredChildren();

            OnThingChanged(reportItem);
            return cubby;
        }
        #endregion

        #region AddImportedFileDataToBuilding

        public Cubby AddGDT(string nodeName, List<GDTBase> gdtList, CADToy cadToy, CancellationTokenSource CancelToken)
        {
            if (!gdtList.HasElements())
                return null;

            Toy parent = Root.GetToy();
            var nodeCubby = AddNode(parent, nodeName);
            Node node = (Node)nodeCubby.GetToy();

            // Datums are sorted by their label and checks by their name. Datums are added before
            // checks, so the checks can find the datums they reference.
            IEnumerable<GDTBase> orderedGdtDatums = gdtList.OfType<GDTDatum>().OrderBy(x => GDTDatum.GetDatumLabelFromName(x.Name)).OfType<GDTBase>().Distinct();
            IEnumerable<GDTBase> orderedGdtChecks = gdtList.OfType<GDTCheck>().OrderBy(x => x.Name).OfType<GDTBase>().Distinct();
            List<GDTBase> orderedAndDistinctGdtList = orderedGdtDatums.Concat(orderedGdtChecks).ToList();

            MetroGDTReuseMgr reuseMgr = new MetroGDTReuseMgr();
            // Add the GD&T Objects.
            foreach (GDTBase gdt in orderedAndDistinctGdtList)
            {
                // Cancelling returns the node with whatever has been added so far. Nothing is
                // rolled back.
                if (CancelToken?.IsCancellationRequested == true)
                    return nodeCubby;
                MetroGDTMarshaller.AddGDTToy(node, gdt, reuseMgr, cadToy);
            }

            return nodeCubby;
        }

        public Cubby AddPointsFromCAD(string nodeName, List<CADPoint> cadPoints, CancellationTokenSource CancelToken)
        {
            if (!cadPoints.HasElements())
                return null;

            Toy parent = Root.GetToy();
            var nodeCubby = AddNode(parent, nodeName);
            Node node = nodeCubby.GetToy() as Node;

            // The CAD points can come in with the same name, some CAD packages (NX) allow the user to expect the names to be augmented when imported, some others
            // (like 3DXML) do not.  Do a quick de-collision check right here, since the UI code generically tries to augment any additions.
            HashSet<string> cadPtNames = new HashSet<string>();
            int augment = 1;
            foreach (var cadPt in cadPoints)
            {
                if (CancelToken?.IsCancellationRequested == true)
                    return nodeCubby;
                string name = cadPt.Name;
                // A single counter is shared across all names, so the suffixes rise across the
                // whole import. For example, two repeats of "A" become A-1 and A-2, and a later
                // repeat of "B" becomes B-3.
                if (cadPtNames.Contains(name))
                {
                    var origName = name;
                    do
                    {
                        name = origName + "-" + augment;
                        augment++;
                    } while (cadPtNames.Contains(name));
                }

                cadPtNames.Add(name);

                // Not the best way to migrate the CADPoints over, but it works...
                // (As needed we'll migrate more attributes over)
                PointToy point = new PointToy
                {
                    Name = name + " " + Strings.Nominal,
                    Point = cadPt.Coord
                };

                var behavior = MetrologyBuilding.MakeDefaultConstructionBehaviorFromPhysicalToy(point);
                // The name check is skipped because the names were already de-collided above.
                var constCubby = AddConstruction(node, name, behavior, -1, false);
                (constCubby.GetToy() as GeometryConstruction)?.SetNominal(point);
            }

            return nodeCubby;
        }

        public Cubby AddScaleBar(Thing parentIn, string name, ScaleBarToy newScaleBar)
        {
            Toy parent = parentIn.GetToy();
            newScaleBar.Name = name;

            Cubby cubby = new Cubby(newScaleBar, 0);
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            // Sets up sphere and position update, get it into the tree
            newScaleBar.MakeRequiredChildren();

            // Compute the scale sphere position
            var changes = new List<SpawnedChange>();
            newScaleBar.Compute(changes, null);

            OnThingChanged(newScaleBar);

            return cubby;
        }

        public Cubby AddWatchWindowToy(Thing parentIn, string name, WatchWindowToy newWatchToy)
        {
            Toy parent = parentIn.GetToy();
            newWatchToy.Name = name;

            Cubby cubby = new Cubby(newWatchToy, 0);
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            newWatchToy.MakeRequiredChildren();

            OnThingChanged(newWatchToy);

            return cubby;
        }

        public bool AddScaleToInstrument(Instrument inst, double scaleToAdd)
        {
            inst.AddScaleToInstrument(scaleToAdd);
            OnThingChanged(inst);

            return true;
        }

        public bool SetInstrumentScale(Instrument inst, double scaleToSet)
        {
            inst.SetOverallInstrumentScale(scaleToSet);
            OnThingChanged(inst);

            return true;
        }

        #endregion

        #region AddDimensionsData
        public Cubby AddCircularPatternDimension(Thing parentIn, string name)
        {
            Toy parent = parentIn.GetToy();

            CircularPatternDimensionToy toy = new CircularPatternDimensionToy() { Name = name };
            
            Cubby cubby = new Cubby(toy, 0);
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            toy.MakeRequiredChildren();
            OnThingChanged(toy);

            return cubby;
        }

        public Cubby AddComparisonToy(Thing parentIn, string name, ComparisonToy newComparison)
        {
            Toy parent = parentIn.GetToy();
            newComparison.Name = name;

            Cubby cubby = new Cubby(newComparison, 0);
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }
            newComparison.MakeRequiredChildren();

            OnThingChanged(newComparison);
            return cubby;
        }
        #endregion

        #region AddMeasurementOrder
        private MeasurementOrderToy GetMeasurementOrder()
        {
            foreach (Thing thing in Root.GetToy().Children)
            {
                MeasurementOrderToy mot = thing.GetToy() as MeasurementOrderToy;
                if (mot != null)
                {
                    return mot;
                }
            }

            return null;
        }

        public Cubby AddPlayList(Thing parentIn, string name, PlayList newPlayList)
        {
            Toy parent = parentIn.GetToy();
            newPlayList.Name = name;

            Cubby cubby = new Cubby(newPlayList, 0);
            lock (parent)
            {
                parent.AddChildAugmentToyNameIfNeeded(cubby);
            }

            newPlayList.MakeRequiredChildren();

            OnThingChanged(newPlayList);
            return cubby;
        }

        /// <summary>
        /// The root's first play list is returned, or one is created under the root when none
        /// exists.
        /// </summary>
        public PlayList GetPlayListOrAdd()
        {
            foreach (Thing thing in Root.GetToy().Children)
            {
                var plm = thing.GetToy() as PlayList;
                if (plm != null)
                {
                    return plm;
                }
            }

            // we didn't find one
            PlayList temp = new PlayList();
            AddPlayList(Root, Strings.Measurement_Order, temp);

            return temp;
        }

        public PlayList GetPlayList()
        {
            foreach (Thing thing in Root.GetToy().Children)
            {
                var plm = thing.GetToy() as PlayList;
                if (plm != null)
                {
                    return plm;
                }
            }

            // we didn't find one
            return null;
        }

        /// <summary>
        /// Each measurement order target becomes a play list entry, and the old order toy is
        /// removed afterwards. Targets that are not tree toys are skipped.
        /// </summary>
        public void ConvertMeasurementOrderToysToPlayLists()
        {
            logger.Debug("Converting measurement order toy to PlayList!!");
            MeasurementOrderToy measurementOrder = GetMeasurementOrder();
            if (measurementOrder == null)
                return;

            PlayList playList = GetPlayListOrAdd();
            foreach (IMeasurementTarget measTarget in measurementOrder.GetMeasurementTargets())
            {
                if (measTarget is MetrologyBuildingToy targetToy)
                {
                    PlayMeasurementTarget playTarget = new PlayMeasurementTarget() { Name = targetToy.Name };
                    playTarget.SetMeasurementTarget(measTarget);
                    playList.AddChild(new Cubby(playTarget, 0), true);
                }
            }

            RemoveToy(measurementOrder);
        }

        #endregion

        /// <summary>
        /// First a rough fit from the picked point pairs is applied to the moving bundle. That is
        /// followed by a cloud-to-cloud refinement on at most 1,000,000 points from each bundle. If
        /// the refinement fails, the original wedge transforms and the dirty flag are restored and
        /// null is returned.
        /// </summary>
        public FitResults FitCloudBundleToCloudBundleWithGuess(CloudBundle refBundle, CloudBundle movingBundle, List<BestFitPoint> guessPoints, double fitTolerance, CancellationTokenSource cancelToken = null)
        {
            var roughBestFit = new BestFitPointsToPoints {points = guessPoints};
            if (!roughBestFit.Guess())
                return null;

            if (!roughBestFit.RunFit(null))
                return null;

            // Always 0 here, so the rough-fit-only branch below never runs.
            int allSetting = 0;
            int maxPoints = 1000000;

            FitResults roughFitRes = roughBestFit.GetStatistics();
            logger.Info($"Cloud pick point rough best-fit: {roughFitRes}");

            NScalingTransform trans = roughBestFit.trans.MakeCopy();

            bool initBundleDirty = movingBundle.Dirty;
            movingBundle.Dirty = true;

            var origWedgeMotions = movingBundle.GetCloudsWedgeTransforms();
            // The inverse of the rough transform is applied to the bundle's wedge-to-base
            // transforms.
            movingBundle.AdjustCloudBundlesWedgedCloudToCloudBaseTransforms(!trans);

            if (allSetting == 0)
            {
                List<NPoint> refClouds = refBundle.GetCloudPointsInWorld().GetLimitedSubset(maxPoints);
                List<NPoint> movingClouds = movingBundle.GetCloudPointsInWorld().GetLimitedSubset(maxPoints);

                logger.Info($"Doing Cloud to cad alignment with {refClouds.Count} reference points and {movingClouds.Count} moving points.");

                var cloudCloudResults = ProviderStubHub.CADAlignment.DoCloudToCloudAlignment(cancelToken, refClouds, movingClouds, fitTolerance, 0);
                

                if (cloudCloudResults.Success)
                {
                    logger.Info($"Cloud Cloud alignment results: Max {cloudCloudResults.Max}, Rms {cloudCloudResults.Rms}, Count {cloudCloudResults.Count}, tolerance = {fitTolerance}");
                    
                    movingBundle.AdjustCloudBundlesWedgedCloudToCloudBaseTransforms(!cloudCloudResults.Result);

                    // Have to manually do this because we are SKIPPING the step that the bundle went adhering to the perodic  "DoCloudBundleGeneralUpdates" function that normally updates this.
                    movingBundle.TriggerThingChangedOnAllScansInBundle();
                    OnThingChanged(movingBundle);

                    return new FitResults { Count = cloudCloudResults.Count, Max = cloudCloudResults.Max, 
                        Rms = cloudCloudResults.Rms, Avg = cloudCloudResults.Avg};
                }
                else
                {
                    logger.Error("Cloud Cloud alignment failed.");
                }
            }
            else
            {
                logger.Warn("Only using best-fit -- TESTING");
                // Have to manually do this because we are SKIPPING the step that the bundle went adhering to the perodic  "DoCloudBundleGeneralUpdates" function that normally updates this.
                movingBundle.TriggerThingChangedOnAllScansInBundle();
                OnThingChanged(movingBundle);

                return roughFitRes;
            }

            // fail
            movingBundle.SetCloudsWedgeTransforms(origWedgeMotions);
            movingBundle.Dirty = initBundleDirty;
            return null;
        }

        #region IComputeFlags
        /// <summary>
        /// Given a projection plane find any Child constructions that use this as a projection plane.
        /// </summary>
        public List<Construction> GetConstructionsWhoUseThisProjectionPlane(PlaneToy plane)
        {
            List<Construction> constructions = new List<Construction>();
            var paths = plane.GetAllPathsToRoot();

            foreach (var path in paths)
            {
                foreach (Thing thing in path)
                {
                    var construction = thing.GetToy() as Construction;
                    if (construction != null)
                    {
                        var behave = construction.GetSingleInputPlane();
                        var sharedToy = behave?.toy;
                        if (sharedToy == plane)
                        {
                            constructions.Add(construction);
                            break;
                        }
                    }
                }
            }
            return constructions;
        }

        /// <summary>
        /// For an instrument move, each affected computable that is not frozen gets the chance to
        /// update by applying the transform alone instead of doing a full recompute. Every other
        /// kind of change goes to the base handling.
        /// </summary>
        public override List<Thing> PreSweepSpawnedChanges(SpawnedChange spawn, IList<Thing> affectedBySpawn, IList<SpawnedChange> spawnedChanges)
        {
            if (!(spawn is SpawnedChangeInstrumentTransform))
            {
                return base.PreSweepSpawnedChanges(spawn, affectedBySpawn, spawnedChanges);
            }

            // If the change is an instrument transform, we need to call sweeper to
            // go over everything below in the tree and ask them to "ComputeByOnlyTransformingIfPossible" the previously
            // found iComputables.  This is obviously only for instrument transforms.
            // NOTE:  If dependants of the transformed IComputables' parents have new IComputables as children of their own
            // the new child IComputables will continue to have relation to their original build instead of the new transform.

            var thingOutputs = affectedBySpawn.Distinct().ToList();
            List<Thing> affectedByPreSweep = new List<Thing>();
            foreach (Thing thingFound in thingOutputs)
            {
                // A cancel request stops the sweep partway through. Computables already
                // transformed stay transformed.
                cancelSweep?.Token.ThrowIfCancellationRequested();

                IComputableTransformable icomp = thingFound as IComputableTransformable;
                if (icomp != null)
                {
                    var freezable = icomp as IFreezable;
                    if (freezable == null || freezable.ActivelyComputed)
                    {
                        var patchesChanged = icomp.ComputeByOnlyTransformingIfPossible(spawn, spawnedChanges);
                        if (patchesChanged != null && patchesChanged.Any())
                        {
                            OnIComputableComputed(patchesChanged, true);
                            affectedByPreSweep.AddRange(patchesChanged);
                        }
                    }
                }
            }

            return affectedByPreSweep;
        }

        #endregion

        #region DelayedDeletions

        /// <summary>
        /// Extends the base cascade with metrology rules. An instrument leaving its observation
        /// slot takes the observation's holders with it, or a measured cloud goes by the
        /// deletion-mode setting. Alignments, drift checks and auto-measure toys that referenced
        /// the instrument are also removed. Removing a section plane removes its cut, and removing
        /// a needed input removes the callout, report item, drawing item or play toy that depended
        /// on it.
        /// </summary>
        public override List<Cubby> GetDeletionsTriggeredByDeletions(DeletionTracker tracker, List<Cubby> deletedCubbies)
        {
            var retDelCub = base.GetDeletionsTriggeredByDeletions(tracker, deletedCubbies);
            foreach (var deepCub in deletedCubbies)
            {
                // measured data that needed an in instrument is being removed with the instrument
                // so show the other guys who held it that they should be removed also
                // if we want to remove the whole measured data (preferred method)
                // our way, the user may just delete the instrument and later bring it back - not wanting to toss the measured data
                // or they may not want measured data anymore  - so the "replace with point type" radio is how we allow that.
                var parent = deepCub.GetParent();
                var toy = deepCub.Data;
                if (toy is Instrument)
                {
                    // This branch applies only when the deleted cubby is the instrument reference
                    // inside an observation or similar holder. The instrument's own first holder
                    // is handled separately below.
                    if (deepCub.ChildTag == (int)Observation.Tag.INSTRUMENT)
                    {
                        var obs = parent as Observation;
                        if (obs != null)
                        {
                            // We are killing observations (held by instruments in their first child slot)... try to kill off the targetToy holders
                            var holders = obs.GetCubbiesWhoHoldMe();
                            retDelCub.AddRange(holders);


                            foreach (var cubby in holders)
                            {
                                var obsBucket = cubby.GetParent() as ObservationBucket;
                                // We are not only losing observations in an "Observation Bucket", we are tossing the whole Bucket that held the Observation (meaning the only holder)
                                if (obsBucket != null && obsBucket.GetObservations() != null)
                                {
                                    // OH BUT WAIT THE THING THAT USED AN OBSERVATION BUCKET Is THE SINGULAR TYPETARGET, IT needs to get killed off as well...
                                    retDelCub.AddRange(tracker.GetRemainingHoldersOfToy(obsBucket));
                                    // When a whole observation bucket goes, its target has no
                                    // measurement left, so the target is either removed or
                                    // downgraded according to the deletion mode.
                                    TargetToy targToy = obsBucket.GetParent() as TargetToy;
                                    if (targToy != null)
                                    {
                                        var extinctionHolders = HandleTargetExtinction(targToy, tracker);
                                        retDelCub.AddRange(extinctionHolders);
                                    }
                                    
                                }
                            }
                        }
                        else
                        {
                            var measCloud = parent as MeasuredCloudToy;
                            if (measCloud != null)
                            {
                                var nullifiers = this.HandleMeasuredCloudToyExtinction(measCloud, tracker);
                                retDelCub.AddRange(nullifiers);
                            }
                            else if (parent is Alignment || parent is DriftCheck || parent is AutoMeasurePoints)
                            {
                                // we no longer need to protect the first holder -- if we are getting into this section we know the instrument will be going bye bye)
                                retDelCub.AddRange(parent.GetWhoHoldsMe().OfType<Cubby>());
                            }
                        }
                    }
                    else if (deepCub.AmIFirstHolderOfToy())
                    {
                        logger.Info("GetDeletionsTriggeredByDeletions -- instrument getting deleted for real!!");
                    }
                }
                else if (toy is PlaneToy planeToy)
                {
                    var parentCSA = deepCub.GetMyIComputable() as CrossSectionAnalysis;
                    if (parentCSA != null)
                    {
                        var cutConstructionToDelete = parentCSA.FindCutToyForSectionPlane(planeToy);
                        if (cutConstructionToDelete != null)
                        {
                            retDelCub.AddRange(cutConstructionToDelete.WhoHoldsMe);
                        }
                    }
                }

                if ((parent is CalloutToy) || (parent is ReportItemToy) || (parent is DrawingItemWithToy) || (parent is PlayToy))
                {
                    if (((parent as DrawingItemWithToy)?.CanExistWithoutToy ?? false) == false)
                    {
                        // Tags 13 and 14 are the slots whose loss leaves these holders unable to
                        // stand. Other tags leave the holder in place, and so does a drawing item
                        // allowed to exist without a toy.
                        if (deepCub.ChildTag == 13 || deepCub.ChildTag == 14)
                        {
                            retDelCub.AddRange(tracker.GetRemainingHoldersOfToy(parent as Toy));
                        }
                    }
                }

            }
            return retDelCub;
        }

        /// <summary>
        /// In RemoveTarget mode the target's remaining holders are added to the
        /// deletion. Otherwise a point replacement is recorded in the tracker, so the target
        /// survives as a point and no extra cubbies are returned.
        /// </summary>
        List<Cubby> HandleTargetExtinction(TargetToy target, DeletionTracker tracker)
        {
            List<Cubby> ret = new List<Cubby>();
            DeletionTrackerMetrologyBuildingSettings buildingSettings = new DeletionTrackerMetrologyBuildingSettings();
            buildingSettings.Set(tracker.settings);

            if (buildingSettings.measDeletionMode == DeletionTrackerMetrologyBuildingSettings.MeasurementDeletionMode.RemoveTarget)
            {
                ret.AddRange(tracker.GetRemainingHoldersOfToy(target));
            }
            else
            {
                // keep the data, just removed the construction dependency
                // PROBLEM: tracker it being used externally to decide which
                // things should be brought back in order to replace the deleted item(s)
                PointToy repl = target.DowngradeTargetToyToNewPointToy();
                // BECAUSE the tracker will make it's own list, have the item tell the tracker to swap
                // the toys out...
                SwappedToyInfo repInfo = new SwappedToyInfo
                {
                    originalToy = target,
                    replacementToy = repl
                };
                tracker.deletedItems.Add(repInfo);
            }

            return ret;
        }

        /// <summary>
        /// This mirrors HandleTargetExtinction for measured clouds, downgrading to a plain CloudToy
        /// when the data is to be kept.
        /// </summary>
        List<Cubby> HandleMeasuredCloudToyExtinction(MeasuredCloudToy cloudToy, DeletionTracker tracker)
        {
            List<Cubby> ret = new List<Cubby>();
            DeletionTrackerMetrologyBuildingSettings buildingSettings = new DeletionTrackerMetrologyBuildingSettings();
            buildingSettings.Set(tracker.settings);

            if (buildingSettings.measDeletionMode == DeletionTrackerMetrologyBuildingSettings.MeasurementDeletionMode.RemoveTarget)
            {
                ret.AddRange(tracker.GetRemainingHoldersOfToy(cloudToy));
            }
            else
            {
                // keep the data, just removed the construction dependency
                // PROBLEM: tracker it being used externally to decide which
                // things should be brought back in order to replace the deleted item(s)
                CloudToy repl = cloudToy.DowngradeMeasuredCloudToyToCloudToy();
                // BECAUSE the tracker will make it's own list, have the item tell the tracker to swap
                // the toys out...
                SwappedToyInfo repInfo = new SwappedToyInfo
                {
                    originalToy = cloudToy,
                    replacementToy = repl
                };
                tracker.deletedItems.Add(repInfo);
            }

            return ret;
        }

        /// <summary>
        /// Builds the deletion with outputs in the input list allowed, then skips the change
        /// notifications the tracker queued, on the grounds that the outputs will be swapped and
        /// recomputed anyway.
        /// </summary>
        public bool PerformDeletionOfOutputsAndTriggeredDeletions(IEnumerable<Thing> itemsToDelete)
        {
            // Blah, for now just don't enable overside deletion
            DeletionTracker tracker = PrepareToDeleteThings(
                new DeletionTrackerSettings() { blockDeletionOfIComputableOutputsInInputList = false },
                itemsToDelete);

            // No point keeping track of these, they were all IComputables but will be swapped and recomputed with results
            // but think of the aligns that reference an instrument... tons of quantities will be getting changed
            // so let's just call it a day
            tracker.thingsToOnThingChanged.Clear();

            return PerformDeletion(tracker);
        }

        #endregion

        #region Deletions

        /// <summary>
        /// Only the instrument's first holder triggers the full instrument removal, including its
        /// measurements. Removing any secondary reference goes through the base path and leaves the
        /// instrument in the tree.
        /// </summary>
        public override void RemoveCubby(Cubby cubbyToRemove, bool onThingChanged = true)
        {
            if (cubbyToRemove.Data is Instrument && cubbyToRemove == cubbyToRemove.Data.GetFirstHolderOfMe())
            {
                // Removing an instrument, don't do this if the instrument being removed is not the primary holder.
                // Also, if we are removing an instrument check all of it's observations/cubbies and see if
                // they need to be removed
                Instrument toyAboutToBeDeleted = cubbyToRemove.Data as Instrument;
                if (toyAboutToBeDeleted != null)
                {
                    RemoveToy(toyAboutToBeDeleted, true, onThingChanged);
                }
            }
            else
            {
                base.RemoveCubby(cubbyToRemove, onThingChanged);
            }
        }

        /// <summary>
        /// Measurements are detached or downgraded before the base removal, while the instrument's
        /// holders can still be walked.
        /// </summary>
        public override void RemoveToy(Toy toyToRemove, bool notifyQ = true, bool onThingChanged = true)
        {
            if (toyToRemove is Instrument instToRemove)
            {
                RemoveInstrumentsMeasurements(toyToRemove as Instrument);
            }

            base.RemoveToy(toyToRemove, notifyQ, onThingChanged);
        }

        void RemoveInstrumentsMeasurements(Instrument inst)
        {
            logger.Debug($"RemoveInstrumentsMeasurements for {inst}");
            var objects = inst.GetWhoHoldsMe();

            // The loop starts at 1 to skip the instrument's first holder, its place in the tree,
            // and visit only the references held by observations and measured clouds.
            for (int i = 1; i < objects.Count; i++)
            {
                Thing parent = objects[i].GetParent();
                if (parent is Observation)
                {
                    RemoveObservationFromTarget((Observation)parent);
                }
                if (parent is MeasuredCloudToy)
                {
                    RemoveInstrumentFromMeasuredCloudToy((MeasuredCloudToy)parent);
                }
            }
        }

        void RemoveObservationFromTarget(Observation obs)
        {
            logger.Debug($"RemoveObservationFromTarget for {obs}");
            var inst = obs.GetInstrument();
            ObservationBucket obsBucket = obs.GetParent() as ObservationBucket;
            TargetToy targetToy = obsBucket?.GetParent() as TargetToy;
            if (obsBucket != null && targetToy != null)
            {
                // If we do have multiple observations now this process gets a little uglier, the target
                // may be kept for the other observation.  If the last observation is getting removed, let's
                // replace the target toy with a point
                var observationsOnBucket = obsBucket.GetSpecificDescendentToys<Observation>();
                // With other observations still in the bucket, the target keeps them and only this
                // observation is dropped. When it is the last one, the target becomes a point
                // instead, so a target is never left with an empty bucket.
                if (observationsOnBucket.Count > 1)
                {
                    obs.RemoveInstrument();
                    obsBucket.RemoveChild(obs.GetFirstHolderOfMe());
                    this.OnThingChanged(obsBucket);
                }
                else if (observationsOnBucket.Count == 1)
                {
                    PointToy replacementToy = targetToy.DowngradeTargetToyToNewPointToy();
                    ReplaceToyKeepingExistingHolders(targetToy, replacementToy);
                    obs.RemoveInstrument();
                }
            }
        }

        void RemoveInstrumentFromMeasuredCloudToy(MeasuredCloudToy measCloud)
        {
            logger.Debug($"RemoveInstrumentFromMeasuredCloudToy for {measCloud}");
            CloudToy replacementToy = measCloud.DowngradeMeasuredCloudToyToCloudToy();
            ReplaceToyKeepingExistingHolders(measCloud, replacementToy);
            measCloud.RemoveInstrument();
        }
        #endregion
        #region Merges
        // Different from the base function, this one creates a Node from a specific type given an incoming one.
        // Can't be lumped into the address high level spawned changes stage of the base DAG because it's a non-spawned change
        public Cubby MergeAnotherMetrologyBuilding(Thing parentIn, string newNodeName, MetrologyBuilding otherBld)
        {
            Toy parent = parentIn.GetToy();

            Node node = new Node() { Name = newNodeName };
            Cubby cubby = new Cubby(node, 0);
            parent.AddChildAugmentToyNameIfNeeded(cubby);

            MergeAnotherBuilding(node, otherBld);

            return cubby;
        }

        /// <summary>
        /// A cubby whose toy is produced by another construction in the same list is dropped,
        /// because copying that construction recreates the result anyway.
        /// </summary>
        public static bool RemoveConstructionIfItsResultIsAlsoPresent(List<Cubby> cubbies)
        {
            bool removedAny = false;
            for (int i = 0; i < cubbies.Count; i++)
            {
                Construction constructionMakingToy = (cubbies[i]?.GetToy() as MetrologyBuildingToy)?.GetConstructionWhoMakesMe();
                if (constructionMakingToy != null &&
                    cubbies.Any(cub => cub.GetToy() == constructionMakingToy))
                {
                    cubbies.RemoveAt(i--);
                    removedAny = true;
                }
            }
            return removedAny;
        }

        #endregion

        #region ConstructionHelpers

        /// <summary>
        /// Returns null for any geometry type not listed. BoundedPlane is tested before Plane so
        /// the more specific case matches first. A bare Plane is wrapped as a bounded plane.
        /// </summary>
        public static PhysicalToy MakePhysicalToyFromGeometryBase(GeometryBase geom)
        {
            PhysicalToy newPhysical = null;
            switch (geom)
            {
                case Circle c:
                    newPhysical = new CircleToy { CircleGeom = c };
                    break;

                case Cone c:
                    newPhysical = new ConeToy { ConeGeom = c };
                    break;

                case Cylinder c:
                    newPhysical = new CylinderToy { CylinderGeom = c };
                    break;
                case Ellipse c:
                    newPhysical = new EllipseToy { EllipseGeom = c };
                    break;
                case Line c:
                    newPhysical = new LineToy { LineGeom = c };
                    break;
                case Paraboloid c:
                    newPhysical = new ParaboloidToy { ParaboloidGeom = c };
                    break;
                case Slot c:
                    newPhysical = new SlotToy { SlotGeom = c };
                    break;
                case Sphere c:
                    newPhysical = new SphereToy { SphereGeom = c };
                    break;
                case BoundedPlane c:
                    newPhysical = new PlaneToy { BoundedPlaneGeom = c };
                    break;
                case Plane c:
                    newPhysical = new PlaneToy { BoundedPlaneGeom = new BoundedPlane(c) };
                    break;
                case GARSALIA.CAD.CADFeature c:
                    newPhysical = new CADFeatureToy(c);
                    break;
                case PointGeometry _:
                    newPhysical = new PointToy();
                    break;
            }

            if (newPhysical != null) newPhysical.Name = Strings.Geometry_Feature;
            return newPhysical;
        }

        /// <summary>
        /// Returns null for any unlisted toy. A slot's behavior carries over its slot type.
        /// </summary>
        public static ConstructionBehavior MakeDefaultConstructionBehaviorFromPhysicalToy(PhysicalToy toy)
        {
            ConstructionBehavior behavior = null;
            if (toy is CircleToy)
                behavior = new CircleBehavior();

            else if (toy is ConeToy)
                behavior = new ConeBehavior();

            else if (toy is CylinderToy)
                behavior = new CylinderBehavior();

            else if (toy is EllipseToy)
                behavior = new EllipseBehavior();

            else if (toy is LineToy)
                behavior = new LineBehavior();

            else if (toy is ParaboloidToy)
                behavior = new ParaboloidBehavior();

            else if (toy is SlotToy slot)
                behavior = new SlotBehavior
                {
                    TypedSettings = { SlotType = slot.SlotGeom.SlotType }
                };

            else if (toy is SphereToy)
                behavior = new SphereBehavior();

            else if (toy is PlaneToy)
                behavior = new PlaneBehavior();

            else if (toy is PointToy)
                behavior = new PointBehavior();

            else if (toy is TorusToy)
                behavior = new TorusBehavior();

            else if (toy is CADFeatureToy)
                behavior = new CADFeatureBehavior();

            else if (toy is UnknownToy)
                behavior = new UnknownBehavior();

            return behavior;
        }

        // Returns the IMeasurementTarget closest to the Targeted Toy that's position was sensed and the separation distance between the Target and the returned value
        public (IMeasurementTarget target, double distance) FindClosestMeasurementTarget(Instrument inst, IMeasurementTarget currentTarget, double proximityTolerance)
        {
            var pos = inst.LastPositionUpdate;
            var geomConstruction = currentTarget as GeometryConstruction;

            if (geomConstruction != null)
            {
                // Let's decide the upcoming "jump off" solution only based on the nerest "non-planar feature"
                // planar features are typlically macro size and likely to be geom constructions closer just because
                // they are larger it's likely their real target is just that far away even though it looks like
                // a different measurement target is close
                var nomToy = geomConstruction.GetNominal();
                if (nomToy != null && nomToy is PlaneToy == false)
                {
                    var proximityToCurTarget = geomConstruction.GetProximityToNominalFeature(pos);
                    if (proximityToCurTarget != null && proximityToCurTarget.Value < proximityTolerance)
                    {
                        return (null, 0);
                    }
                }
            }

            var ctypesToTest = Root.GetSpecificDescendentToys<GeometryConstruction>();

            double closestInPlaneProximity = 1000000;
            IMeasurementTarget newDestination = null;

            double closestOutPlaneProximity = 1000000;
            IMeasurementTarget closestPlaneDestination = null;

            foreach (var ctype in ctypesToTest)
            {
                var proximityToTest = ctype.GetProximityToNominalFeature(pos);
                if (proximityToTest == null || proximityToTest.Value > proximityTolerance)
                    continue;


                if (ctype.GetNominal() is PlaneToy)
                {
                    if (proximityToTest < closestOutPlaneProximity)
                    {
                        closestOutPlaneProximity = proximityToTest.Value;
                        closestPlaneDestination = ctype;
                    }
                }
                else
                {
                    if (proximityToTest < closestInPlaneProximity)
                    {
                        closestInPlaneProximity = proximityToTest.Value;
                        newDestination = ctype;
                    }
                }
            }
            if (newDestination != null && closestInPlaneProximity < proximityTolerance)
            {
                return (newDestination, closestInPlaneProximity);
            }
            if (closestPlaneDestination != null && closestOutPlaneProximity < proximityTolerance)
            {
                return (closestPlaneDestination, closestOutPlaneProximity);
            }

            return (null,  0);
        }

        #endregion

        #region Import
        /// <summary>
        /// Imports a CAD or Point file into either a Measurement, rptFeature, or CloudBundle depending on the arguments provided
        /// </summary>
        /// <param name="fileName">The fully qualified CAD or point file to be imported</param>
        /// <param name="parseDetails">The information neccesary to process this file into a list of <see cref="GARSALIA.Geometry.Point"/></param>
        /// <param name="targetOptions">Used for semantically labeling the imported objects (same type as instrument, default name generation and other info) </param>
        /// <param name="parent">The <see cref="Cubby"/> to insert all the new Toys created as a result of importing this file.</param>
        /// <param name="updateProgress">The update progress to report status of the Import operations</param>
        /// <param name="cancelToken">The cancel token for the import operations</param>
        /// <returns>An array of <see cref="Cubby"/> for all the top level Toys that were inserted in the tree as a result of the import operation</returns>
        public List<Cubby> ImportFile(string fileName, FileParseDetails parseDetails, 
            ImportTargetOptions targetOptions, Cubby parent = null, CancellationTokenSource cancelToken = null,
            IUpdateProgress updateProgress = null)
        {
            // Returns null when the import is cancelled or reading fails. When measurements are
            // requested without an instrument, an identity-placed import instrument is created and
            // kept in the options for the rest of the import.
            FileImporter iter = new FileImporter();

            var results = iter.ReadData(fileName, parseDetails, cancelToken, updateProgress);
            List<Cubby> holderCubs = new List<Cubby>();
            if (results == null || results.Cancelled)
                return null;

            if (results.Results.Any())
            {
                if (targetOptions.ImportAsMeasurements && null == targetOptions.MeasurementInstrument)
                {
                    Instrument inst = new Instrument();
                    holderCubs.Add(AddInstrument(Root, Strings.Import_Instrument, inst));
                    inst.InstTrans.SetIdentity();

                    targetOptions.MeasurementInstrument = inst;
                }

                switch (parseDetails.ImportType)
                {
                    case ImportType.Points:
                    case ImportType.PointFeatures:
                        {
                            PointImportService svc = new PointImportService(cancelToken, updateProgress);
                            holderCubs.AddRange(svc.ImportPoints(this, results, targetOptions, parent));
                        }
                        break;
                    case ImportType.CloudPoints:
                        {
                            CloudImportService svc = new CloudImportService(cancelToken, updateProgress);
                            holderCubs.AddRange(svc.ImportCloudData(this, results, targetOptions, parent));
                        }
                        break;
                }
            }

            // Cancelling from UI and full cancellation means everything
            // we can be against attempted re-use of this tree while the 
            // process is still being run if this turns out to be tricky,
            // currently seems wise!
            if (cancelToken?.IsCancellationRequested == true)
            {
                foreach (var cub in holderCubs)
                {
                    RemoveCubby(cub);
                }

                return null;
            }
            
            return holderCubs;
        }
        #endregion

        #region Serialization

        /// <summary>
        /// Serialized with the tree. Trees saved before this field existed load it as 0, which is
        /// why the first upgrade block tests for a schema below 1.
        /// </summary>
        private int schema = codeSchema;

        [NonSerialized]
        private int lastLoadedSchema = codeSchema;

        public int DataSchema => lastLoadedSchema;

        /// <summary>
        /// Raising this constant makes every older tree run the final "schema &lt; codeSchema"
        /// block on load, so any new upgrade step belongs in a block that tests against the new
        /// number.
        /// </summary>
        [NonSerialized]
        private const int codeSchema = 10;
        /// <summary>
        /// Upgrades an older saved tree in ascending schema order so each step can rely on the
        /// steps before it having run. It ends by stamping the current schema, so a tree saved
        /// afterwards skips every upgrade block on its next load.
        /// </summary>
        public override void PostDeserialize()
        {
            base.PostDeserialize();

            // Captured before any upgrade runs, so DataSchema reports the schema the file was
            // saved with rather than the current one.
            lastLoadedSchema = schema;

            // See if we are at an older schema and update
            if (schema < 1)
            {
                // Going over each construction and doing is as Geometry Construction
                // Is simpler than providing a resetOn1 boolean to the object creator
                var constructions = Root.GetSpecificDescendentToys<Construction>();
                foreach (var cons in constructions)
                {
                    // Only constructions whose behavior is geometric but whose type is not
                    // GeometryConstruction are rebuilt. Copying the serial number and keeping the
                    // holders lets existing references still resolve to the replacement.
                    if (cons.Behavior is GeometryBehavior && cons is GeometryConstruction == false)
                    {
                        GeometryConstruction newRep = new GeometryConstruction(cons);
                        newRep.TransferChildren(cons);
                        newRep.SetSerialNumber(cons.SerialNumber);
                        ReplaceToyKeepingExistingHolders(cons, newRep);
                        logger.Info("PostDeserialize:  Converted construction: " + cons.Name + " to a GeometryConstruction");
                    }
                }
            }

            if (schema < 3)
            {
                // Drawing view holds an IBucket now instead of exposing a subtree to be drawn
                var views = Root.GetSpecificDescendentToys<DrawingGraphicalView>();
                foreach (var view in views)
                {
                    var over = view.GetShownInputBucketOrAdd();
                    var under = view.GetHiddenInputBucketOrAdd();

                    // Tag 0 children are the old directly exposed subtree. Children with
                    // prescribed tags stay in place, and the hidden bucket is only ensured, never
                    // filled.
                    var chubs = view.Children.OfType<Cubby>().Where((Cubby c) => c.ChildTag == 0).ToList();
                    MoveCubbies(chubs, over);
                }
            }

            if (schema < 4)
            {
                // There was a bug with the alignment target that could have erased
                // the root/best fit after the param was set, and it wouldn't
                // recompute appropriately.  It should be changes, but that
                // same object could also have been applied in a CAD alignment
                // based on earlier measurements...messy.
                var comps = Root.GetSpecificDescendentToys<ComparisonToy>();
                foreach (ComparisonToy comp in comps)
                {
                    // A comparison missing either its high point or its low point is forced to
                    // recompute.
                    if (comp.GetHighPointFeature() == null || comp.GetLowPointFeature() == null)
                        OnThingChanged(comp);
                }
            }

            if (schema < 5)
            {
                // There is a new RawAndReduced flag on 
                var csas = Root.GetSpecificDescendentToys<CrossSectionAnalysis>();
                csas.ForEach(csa => csa.OnThingChanged());
            }

            if (schema < 6)
            {
                // Add Report section toy to all reports/drawings where there isn't one already
                var rep = Root.GetSpecificDescendentToys<ReportItemToy>();
                foreach (ReportItemToy rpt in rep)
                {
                    // Past neccesities are required here levels that were made required of toys were never
                    // enforced for old trees...so we go it from here as "may not be there already"
                    rpt.GetReportOptionsOrAdd();
                }

                // Get IComputable Parallalel datum, the cross section analysis test can toss a nondeterministic
                // number of parallel datum, we are here at a time when we can assume the global UUID for the Common
                // Parallel Datum have valid UUIDs on toys ... in this case we cannot assume the UUID of the CSA analysis
                // is valid, because those are still in the process of being deserialized
                var parCreatedDatum = Root.GetSpecificChildToysAndDrillContainers<IGDTBucket>().Select(bucket => ((Toy)bucket).GetPrescribedChild((int)PrescribedChild.GdtBucket)).Where(b => b != null).SelectMany(bucket=>bucket.Data.Children).OfType<Cubby>().Select(c => c.Data).OfType<GDTCheckToy>();
                // We add these to an array now, because we want to make sure that 
                // earlier trees (that could potentially have more than one child of the same UUID inside the IGDTBucket
                // of each object (this is fixed in this schema to prevent the bug)
                List<Cubby> cubbiesToDelete = new List<Cubby>();
                foreach (var globalUUIDParToy in parCreatedDatum)
                {
                    var acceptableGauges = globalUUIDParToy.GetSpecificChildToysAndDrillContainersForCubbyToyPairs<GeometryConstruction>();
                    foreach (var childParToy in acceptableGauges)
                    {
                        var gauge = (GeometryConstruction)childParToy.toy;
                        // Gauges with a blank datum label are deleted. They are gathered into a
                        // list first so the tree is not changed while it is being walked.
                        if (string.IsNullOrWhiteSpace(((GeometryConstructionBehaviorSettings)gauge.TypedBehavior.Settings).DatumLabel))
                        {
                            cubbiesToDelete.Add(childParToy.cubby);
                        }
                    }
                }

                if (cubbiesToDelete.Any())
                {
                    DeletionTracker tracker = PrepareToDelete(new DeletionTrackerSettings(), cubbiesToDelete);
                    PerformDeletion(tracker);
                }

                // Add DrawingItem to drawing tables that don't have one
                var drawTables = Root.GetSpecificDescendentToys<DrawingTable>();
                foreach (var drawTable in drawTables)
                {
                    var origBud = drawTable.GetItemsToy();
                    if (origBud != null)
                    {
                        // An items toy that is not a report item gets wrapped in a new
                        // ReportItemToy that reports on the original. A table with no items toy is
                        // left alone.
                        if (origBud is ReportItemToy == false)
                        {
                            ReportItemToy rit = new ReportItemToy();
                            drawTable.SetItemsToy(rit);
                            rit.MakeRequiredChildren();
                            rit.SetItemToReport(origBud);
                        }
                    }
                }


                var origRptW = Root.GetSpecificDescendentToys<ReportSectionToy>();
                foreach (var rpt in origRptW)
                {
                    if (rpt.GetSectionTemplateToy() == null)
                    {
                        var drwCub = rpt.Children.OfType<Cubby>().FirstOrDefault(cub => cub.GetToy() is DrawingToy);
                        if (drwCub != null)
                        {
                            DrawingToy dt = drwCub.GetToy() as DrawingToy;
                            rpt.SetSectionTemplateToy(dt);
                        }
                    }
                }


                // Remove frozen states of toys that cannot be frozen
                List<PlayFrozenState> posStates = Root.GetSpecificDescendentToys<PlayFrozenState>();
                List<Cubby> poseToDelete = new List<Cubby>();
                foreach (var state in posStates)
                {
                    var toyUsed = state.GetData();
                    if (toyUsed != null)
                    {
                        // A frozen state is dropped, through all of its holders, when the toy it
                        // captured cannot be frozen. A state with no data is kept.
                        if (toyUsed is IFreezable == false)
                        {
                            poseToDelete.AddRange(state.WhoHoldsMe);
                        }
                    }
                }

                if (poseToDelete.Any())
                {
                    PerformDeletion(PrepareToDelete(new DeletionTrackerSettings(), poseToDelete));
                }



                // Convert any cross section analysis with directly attached CrossSectionCutToys ...
                // these theoretically can't hold any construction toys so move these out of the CSACutParallelToys
                var cutsWithChildConstructions = Root.GetSpecificDescendentToys<CrossSectionCutToy>().Where(c => (c.GetPrescribedChildsToy((int)CrossSectionCutToy.Tag.FEATURES) as InputBucket)?.Children?.Any() == true).ToList();
                foreach (var csaCut in cutsWithChildConstructions)
                {
                    var newCallout = AddNode(csaCut.GetParentCrossSectionAnalysis(), csaCut.Name + " " + Strings.Callouts + "1");
                    InputBucket constructionBuck = (InputBucket)csaCut.GetPrescribedChildsToy((int)CrossSectionCutToy.Tag.FEATURES);
                    // The feature constructions move to a new callout node under the parent
                    // analysis, and the emptied bucket is then removed.
                    MoveCubbies(constructionBuck.Children.OfType<Cubby>().ToList(), newCallout.GetToy());
                    RemoveToy(constructionBuck);

                    // Now, there may be some old format regional callouts at this cut for the 
                    // conversions, lets get any of those and move them to the new style
                    var regOfOldFormat = newCallout.GetSpecificDescendentToys<CalloutRegionalValueToy>();
                    foreach (var reg in regOfOldFormat)
                    {
                        CrossSectionCalloutRegionalValueToy newReg = new CrossSectionCalloutRegionalValueToy();
                        newReg.Name = reg.Name;
                        newReg.MakeRequiredChildren();
                        newReg.SetDataLocal(csaCut);
                        newReg.SetLocationPoint(reg.GetLocationPoint());
                        // Each old regional callout is replaced by the cross section version and
                        // keeps its name, location and holders. Its data now points at the cut.
                        ReplaceToyKeepingExistingHolders(reg, newReg);
                        newReg.OnThingChanged();
                    }
                }
                if (cutsWithChildConstructions.Any())
                {
                    // Dirt accumulated by the moves and replacements above is swept only when at
                    // least one cut was converted.
                    SweepUpAccumulatedDirt(true);
                }

                // They were created always dimensioned, but we were toying with dim only on mouse over
                // This may need to hold for group types, but most of the time I'd say coming across it
                // and seeing the dimension is really helpful
                Root.GetSpecificDescendentToys<LinearDimensionToy>().ForEach(ldt => ldt.ShowDimensions = true);
                Root.GetSpecificDescendentToys<AngularDimensionToy>().ForEach(ldt => ldt.ShowDimensions = true);

                // CrossSectionCalloutRegionalValueToy only needs to move from under the IRendererChildrenBucket to
                // hanging off the vector group's callout node
                var fancyReg = Root.GetSpecificDescendentToys<CrossSectionCalloutRegionalValueToy>().Where(c => c.GetDataLocal() is CrossSectionCutToy).ToList();
                foreach (var fanCsa in fancyReg)
                {
                    // Get out the IRendererChildren
                    var reg = (fanCsa.GetData() as CrossSectionCutToy).GetVectorGroupOrAdd().GetCalloutNodeOrAdd();
                    fanCsa.RemoveDataLocal();

                    // The callout's own first holder is moved under the vector group's callout
                    // node, after its local data link has been removed.
                    MoveCubbies(fanCsa.GetFirstHolderOfMe().YieldList(), reg);
                }
            }
            if (schema < 7)
            {
                // GetPlayList returns null when the root has no play list, and the whole step is
                // then skipped.
                var testForReportItem = GetPlayList()?.GetCubbiesWhoHoldMe();
                if (testForReportItem != null)
                {
                    // Index 0 is dropped before the loop so that one holder of the play list
                    // survives. Every other holder found is removed.
                    testForReportItem.RemoveAt(0);
                    foreach (var toy in testForReportItem)
                    {
                        RemoveCubby(toy);
                    }
                }
            }

            // NOTE: For the following if, the goal for schema 7 was to rebuilt the entire tree, 
            // we need to keep this code here or we run into issues with cut plane disappearing
            if (schema >= 4 && schema <= 6)
            {
                // Now that we are serializing the details of the comparsion IClearable, we have to
                // actually recompute these, unfortunately. This is especially true for cross section cut toys that were holding on to squared good/bad colored curves
                var allIComputables = Root.GetSpecificDescendentToys<IComputable>();
                foreach (var icomp in allIComputables)
                {
                    this.OnThingChanged(icomp as Toy);
                }
            }

            if (schema < 8)
            {
                // Add Report Item to Report Section Toys that don't have one
                var reports = Root.GetSpecificDescendentToys<ReportToy>();
                foreach (var report in reports)
                {
                    // A report that already has a section is skipped. Otherwise its direct report
                    // items move under a new section.
                    if (report.GetSpecificSingleChild<ReportSectionToy>() == null)
                    {
                        var newReportSection = AddToy(report, "ReportSection", new ReportSectionToy()).GetToy() as ReportSectionToy;
                        var reportItemCubs = report.Children.OfType<Cubby>().Where(c => c.GetToy() is ReportItemToy).ToList();
                        MoveCubbies(reportItemCubs, newReportSection);

                        report.OnThingChanged();
                    }
                }
            }

            // Point cross-section regional callouts at the cut's vector group
            if (schema < 9)
            {
                foreach (var csaCalloutRegionalValue in Root.GetSpecificDescendentToys<CalloutRegionalValueToy>().Where(c => c.GetDataLocal() is CrossSectionCutToy))
                {
                    // Regional callouts whose local data is a cut are re-pointed at that cut's
                    // vector group, which is added if it is missing.
                    var vecGroup = (csaCalloutRegionalValue.GetData() as CrossSectionCutToy).GetVectorGroupOrAdd();
                    csaCalloutRegionalValue.SetDataLocal(vecGroup);
                }
            }

            // Because this compares against codeSchema, it runs for every tree older than the
            // current code, including trees that already passed through all the earlier blocks.
            if (schema < codeSchema)
            {
                // Normalize the frames of cut features and recompute analyses whose intersect results were upgraded
                List<CrossSectionAnalysis> analysesToRecompute = new List<CrossSectionAnalysis>();
                foreach (var cut in Root.GetSpecificDescendentToys<CrossSectionCutToy>())
                {
                    var featuresNode = cut.GetFeaturesNode();
                    if (featuresNode != null)
                    {
                        foreach (var feature in featuresNode.GetSpecificDescendentToys<GeometryConstruction>())
                        {
                            feature.GetNominal()?.GetGeometry()?.Frame.Normalize();
                        }
                    }

                    // The cut's intersect results report true from their own PostDeserialize when
                    // they were upgraded, and only then is the owning analysis queued for
                    // recompute.
                    if (cut.PlaneModelIntersectResults?.PostDeserialize() == true)
                    {
                        analysesToRecompute.Add(cut.GetParentCrossSectionAnalysis());
                    }
                }

                // Distinct keeps an analysis that owns several upgraded cuts from being changed
                // more than once. A cut with no parent analysis yields null, which is skipped.
                foreach (var analysis in analysesToRecompute.Distinct())
                {
                    if (analysis != null)
                    {
                        OnThingChanged(analysis);
                    }
                }
            }

            // DEFAULT tolerances
            foreach (var criteriaSet in Root.GetUniqueDescendentToys().OfType<ITolerancedCriteriaSet>())
            {
                if (criteriaSet.CriteriaTolerances == null || !criteriaSet.CriteriaTolerances.Any())
                {
                    criteriaSet.CriteriaTolerances = criteriaSet.GenerateDefaultToleranceSet(0.005, 1, 0.005);
                }
            }

            schema = codeSchema;
        }
        #endregion
    }
}
