/*
 * Turns point clouds in the input bucket (slot 1) into a mesh in slot 7, and optionally a cloud of
 * the mesh vertices in slot 48. Compute gathers the input toys and the per-bundle clipping planes
 * under a lock, then runs one of two methods. The grid method feeds raw scan passes into a pass
 * accumulator that is kept in a non-serialized cache and reused across runs; the general method
 * meshes all clipped points in one call. ComputeByOnlyTransformingIfPossible covers the case where
 * only the single input instrument moved: it moves the cached accumulator and the outputs instead
 * of remeshing. Failures set ReasonComputationIsInvalid and leave ComputationValid false.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GARSALIA.Core;
using System.Linq;
using GARSALIA.Meshing;
using System.Threading.Tasks;
using System;
using System.Threading;
using System.Diagnostics;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
	[Serializable]
    public class MeshMaker : MetrologyBuildingToy, IComputableTransformable
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger ("MeshMaker");

        public MeshMakerSettings Settings { get { return settings; } set { settings = value; } }

        MeshMakerSettings settings = new MeshMakerSettings ();

        /// <summary>
        /// Set by each mesh method from the clouds it used, and cleared at the start of Compute and
        /// on failure. The transform shortcut proceeds only when the moved instrument is this same
        /// object.
        /// </summary>
        Instrument soleInputInstrument = null;

        /// <summary>
        /// Not serialized, so SetDefaults recreates it when deserialization starts. A loaded
        /// MeshMaker therefore has no accumulator, and its first grid run builds one from scratch.
        /// </summary>
        [NonSerialized]
        MeshMakerComputationalCache cache = new MeshMakerComputationalCache ();

        public MeshMaker()
        {
            SetDefaults ();
        }

        [OnDeserializing]
        public void SetDefaults(StreamingContext c = default(StreamingContext))
        {
            cache = new MeshMakerComputationalCache ();
        }


        /// <summary>
        /// Brings the vertex cloud child in line with Settings.MakeVertexCloud. When enabled, the
        /// cloud is created if needed and refilled from the mesh vertices, or emptied and marked
        /// invalid when the mesh is not valid; the returned list is then empty. When disabled, any
        /// existing vertex cloud is returned in the list and, unless deleteUnneededItems is false,
        /// removed from the building.
        /// </summary>
        public List<Toy> OnCreateOptionsChanged (bool deleteUnneededItems = true)
        {
            var newToys = new List<Toy> ();

            if (Settings.MakeVertexCloud)
            {
                var vertexCloud = GetVertexCloudOrAdd ();

                var mesh = GetMesh ();
                if (mesh?.Valid == true)
                {
                    var newPoints = new CloudDataPoints ();
                    newPoints.AddPoints (mesh.GetVertices ());
                    vertexCloud.SwapPointCloud (newPoints);
                    vertexCloud.Valid = true;
                }
                else
                {
                    vertexCloud.Clear ();
                    vertexCloud.Valid = false;
                }
            }
            else
            {
                var vertexCloud = GetVertexCloud ();

                if (vertexCloud is not null)
                    newToys.Add (vertexCloud);

                if (deleteUnneededItems)
                    DeleteVertexCloud ();
            }

            return newToys;
        }

        public bool Compute(List<SpawnedChange> spawnedChanges, CancellationTokenSource cancelToken = null)
        {
            logger.Info ("Meshmaker compute....");

            // Reset first, so every early return, and any cancellation exception thrown from a
            // mesh method, leaves the computation invalid with no sole instrument.
            ReasonComputationIsInvalid = null;
            ComputationValid = false;
            soleInputInstrument = null;

            void ClearMesh()
            {
                var meshToy = GetMeshOrAdd ();
                meshToy.Clear ();
                meshToy.Valid = false;
            }

            bool ret = false;
            // This returns before the mesh child is touched, so any earlier mesh is left as it
            // was.
            if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
            {
                ReasonComputationIsInvalid = Strings.GetKey (() => Strings.License_does_not_include_cloud_operations);
                ComputationValid = false;
                return false;
            }

            List<Toy> toys;

            GarsaliaThreadSafeDictionary<CloudToy, ClippingPlaneSet> newClippingDictionary = new GarsaliaThreadSafeDictionary<CloudToy, ClippingPlaneSet> ();

            lock (this)
            {
                var inputBucket = GetInputBucket ();
                toys = inputBucket?.GetChildToysAndDrillContainers ();

                // Each CloudBundle records its clipping planes into newClippingDictionary, which
                // both mesh methods later query per cloud through GetClipSetForCloud.
                foreach (CloudBundle cloud in toys.OfType<CloudBundle> ())
                {
                    cloud.BuildClipList (null, newClippingDictionary);
                }

                var mesh = GetMeshOrAdd ();
            }

            if (toys is null || !toys.Any ())
            {
                ReasonComputationIsInvalid = Strings.GetKey (() => Strings.Insufficient_Data);
                ClearMesh ();
                return false;
            }

            // A method value other than Grid or General leaves ret false, which takes the failure
            // path below.
            switch (Settings.DesiredMeshMethod)
            {
                case MeshMakerSettings.MeshMethod.Grid:
                    ret = MakeGridMesh (toys, newClippingDictionary, cancelToken);
                    break;
                case MeshMakerSettings.MeshMethod.General:
                    ret = MakeGeneralMesh (toys, newClippingDictionary, cancelToken);
                    break;
                default:
                    break;
            }

            // A method can set soleInputInstrument before failing, for example when a cloud lacks
            // scan lines. Dropping it here keeps the transform shortcut from moving a mesh that
            // was just cleared.
            if (!ret)
            {
                ClearMesh ();
                soleInputInstrument = null;
            }

            // if vertex cloud is needed it will be computed below
            OnCreateOptionsChanged ();
            ComputationValid = ret;
            return ret;
        }


        /// <summary>
        /// Returns null when a full recompute is required: the toy is not dirty, the change is not
        /// an instrument transform, or the moved instrument is not the sole input of the last run.
        /// Otherwise the cached accumulator, the vertex cloud and the mesh are moved by the same
        /// world-frame delta, and those toys plus this MeshMaker are returned as handled.
        /// </summary>
        public List<Thing> ComputeByOnlyTransformingIfPossible (SpawnedChange spawn, IList<SpawnedChange> additionalSpawnedChanges)
        {
            // called from recomputation loop
            if (Dirty == false)
                return null;

            var changedToy = (spawn as SpawnedChangeInstrumentTransform)?.changedToy as Instrument;
            if (changedToy == null)
                return null;

            var instrTransformDelta = (spawn as SpawnedChangeInstrumentTransform).instrumentTransformDeltaInWorld;
            // A reference comparison, so an equal but separate instrument object does not qualify.
            if (!ReferenceEquals (soleInputInstrument, changedToy))
                return null;

            logger.Info ("Meshmaker compute by transforming!");

            // The accumulator is moved too, because later grid runs keep adding passes to it and
            // read the output mesh from it.
            cache.TransformCache (instrTransformDelta);

            this.ComputationValid = true;
            var handledThings = new List<Thing> ();

            var vertCloud = this.GetVertexCloud ();
            if (vertCloud != null)
            {
                vertCloud.TransformToy (instrTransformDelta);
                handledThings.Add (vertCloud);
            }

            var meshToy = this.GetMesh ();
            if (meshToy != null)
            {
                meshToy.TransformToy (instrTransformDelta);
                handledThings.Add (meshToy);
            }

            handledThings.Add (this);

            return handledThings;
        }


        /// <summary>
        /// Uses only raw scan passes, and every one must have scan lines. The accumulator persists
        /// in the cache between runs, and the tracker's DetermineCloudsToAdd picks which clouds to
        /// feed it. A null answer or a missing accumulator rebuilds it from all measured clouds.
        /// </summary>
        bool MakeGridMesh(List<Toy> inputToys, IDictionary<CloudToy, ClippingPlaneSet> clipDictionary, CancellationTokenSource cancelToken)
        {
            var metrologyBldg = GetMetrologyBuilding ();
            if (metrologyBldg is null)
                return false;

            // Cleared so that the auto grid size below is measured from the current inputs rather
            // than from a size cached by an earlier run.
            LargestDimension = null;

            List<CloudToy> measClouds = GetCloudsToMesh (inputToys, true);
            if (measClouds.Count < 1)
            {
                ReasonComputationIsInvalid = Strings.GetKey (() => Strings.Missing_cloud_data);
                return false;
            }

            soleInputInstrument = GetSoleInstrument (measClouds);

            foreach (var cloud in measClouds)
            {
                if (!cloud.HasScanLines ())
                {
                    ReasonComputationIsInvalid = Strings.GetKey (() => Strings.Method_requires_scan_data_with_scanner_direction);
                    return false;
                }
            }

            var gridSettings = Settings.GridSettings;

            // The computed size is written back into Settings.GridSettings.GridSize, so the stored
            // settings hold the size actually used.
            if (gridSettings.AutoGridSize == true)
                gridSettings.GridSize = GetAutoGridSize ();

            var desiredAccumulatorSettings = new MeshCreationGridSettings (gridSettings.GridSize, gridSettings.AutoGridSize, gridSettings.SmoothStripes, gridSettings.Finalize);

            var grid = cache.gridCache;

            bool usingCloudWedgeInsteadOfScanDirection = false;

            if (grid.cloudTracker == null)
                grid.cloudTracker = new();

            var clouds = grid.cloudTracker?.DetermineCloudsToAdd (measClouds); // null means reset or nothing to do

            if (clouds == null || grid.meshAccumulator == null)
            {
                // we need a fresh mesh accumulator
                logger.Info ("Making a FRESH mesh accumulator");
                grid.meshAccumulator = ProviderStubHub.MeshingOperations.CreatePassAccumulator (
                    desiredAccumulatorSettings,
                    cancelToken);

                // Reset together with the fresh accumulator so that the tracker's record matches
                // an empty accumulator.
                grid.cloudTracker!.Reset ();

                clouds = null; // we reset the accumulator all by ourselves, don't rely on what the tracker thinks must be added.
            }

            if (clouds == null)
            {
                // reset accumulator to blank state
                clouds = measClouds.MakeCopy ();
            }

            // Applied on every run, so a reused accumulator also receives this run's settings.
            grid.meshAccumulator.ApplyMeshSettings (desiredAccumulatorSettings);

            var swMeshAddingAccum = Stopwatch.StartNew ();

            // Taken out of the cache while passes are added, so a cancelled run leaves no
            // accumulator holding passes that the tracker has not recorded.
            var meshAccumulator = grid.meshAccumulator;
            grid.meshAccumulator = null;

            foreach (var cloud in clouds)
            {
                var scanCloud = usingCloudWedgeInsteadOfScanDirection ? cloud.GetClippedScanCloudWithWedge () : cloud.GetClippedScanCloudInWorldFrame ();

                // Clouds without data are skipped, but they stay in the list passed to
                // OnCloudsAdded.
                if (scanCloud.HasData ())
                {
                    // When the cloud's bundle holds a clip set for it in the dictionary built by
                    // Compute, the scan cloud is trimmed to that set before it is added.
                    var clip = cloud.GetCloudBundle (true)?.GetClipSetForCloud (cloud, clipDictionary);
                    if (clip is not null)
                    {
                        if (usingCloudWedgeInsteadOfScanDirection)
                        {
                            var cloudWedgeTrans = cloud.GetCloudToWorldWithoutWedgeOrNull ();
                            if (cloudWedgeTrans is not null)
                            {
                                    clip = new ClippingPlaneSet (clip);
                                    clip.Transform (!cloudWedgeTrans);
                            }
                        }

                        scanCloud = scanCloud.GetClippedCloud (clip);
                    }

                    if (meshAccumulator.AddPassToAccumulator (scanCloud, cancelToken))
                        logger.Trace ("   Added cloud " + cloud.Name + " to Mesh Accumulator");

                    // A cancel throws here while the accumulator is out of the cache. The next run
                    // then finds meshAccumulator null and rebuilds from all clouds.
                    CheckCancelOnMeshingAndThrow (cancelToken);
                }
            }

            // Recorded only after every pass went in; the accumulator is then put back into the
            // cache.
            grid.cloudTracker.OnCloudsAdded (clouds);
            grid.meshAccumulator = meshAccumulator;

            logger.Trace (string.Format ("  Total time for all Mesh Accum Clouds = {0}", swMeshAddingAccum.Elapsed));

            var meshToy = GetMeshOrAdd ();

            var avgMesh = new NValueMesh ();
            // The mesh is read from the accumulator as a whole, which also holds passes from
            // earlier runs when it was reused.
            if (!grid.meshAccumulator.GetOutputMesh (avgMesh, cancelToken))
            {
                ReasonComputationIsInvalid = Strings.GetKey (() => Strings.Mesh_algorithm_failed);
                return false;
            }

            meshToy.SwapMesh (avgMesh);

            meshToy.Valid = true;

            OnToyRecomputed (metrologyBldg, meshToy);

            CheckCancelOnMeshingAndThrow (cancelToken);

            logger.Trace ("Extracted: Rough Mesh");

            return true;
        }

        /// <summary>
        /// Throws OperationCanceledException only when a source was given and cancellation was
        /// requested; a null source never cancels.
        /// </summary>
        private void CheckCancelOnMeshingAndThrow(CancellationTokenSource cancelToken)
        {
            if (cancelToken?.IsCancellationRequested == true)
                cancelToken.Token.ThrowIfCancellationRequested ();
        }

        /// <summary>
        /// The cell size is the largest world-frame extent of the raw clouds divided by 400,
        /// clamped to [0.0002, 5.0]. An extent of 20 gives 0.05, and 4000 gives 10, which is cut to
        /// 5.0. With no measurable extent the dimension reads as 0, giving 0.0002.
        /// </summary>
        public double GetAutoGridSize()
        {
            const double maxAllowed = 5.0;
            const double minAllowed = 0.0002;

            double meshGridSize = GetLargestDimension () / 400.0;

            if (meshGridSize > maxAllowed)
                meshGridSize = maxAllowed;

            if (meshGridSize < minAllowed)
                meshGridSize = minAllowed;

            return meshGridSize;
        }

        double? LargestDimension = null;

        /// <summary>
        /// Computed lazily and cached in LargestDimension, which MakeGridMesh clears first. A null
        /// result stays null, so each call recomputes until a bounding box is found.
        /// </summary>
        double GetLargestDimension()
        {
            if (!LargestDimension.HasValue)
                ComputeAndSetLargestDimension ();

            return LargestDimension.GetValueOrDefault ();
        }

        /// <summary>
        /// Takes the input bucket under the same lock Compute uses, then bounds the raw scan passes
        /// and loose clouds. No inputs, or no points, leave LargestDimension null.
        /// </summary>
        void ComputeAndSetLargestDimension()
        {
            var sw = Stopwatch.StartNew ();

            List<Toy> toys;
            lock (this)
            {
                var inputBucket = GetInputBucket ();
                toys = inputBucket?.GetChildToysAndDrillContainers ();
            }

            if (toys == null || !toys.Any ())
            {
                LargestDimension = null;
                return;
            }

            List<CloudToy> measClouds = GetCloudsToMesh (toys, true);

            BoundingBox box = GetBoundsInWorld (measClouds);

            LargestDimension = box?.GetLargestDimension ();

            logger.Info (string.Format ("ComputeAndSetLargestDimension took {0}", sw.Elapsed));
        }

        /// <summary>
        /// Get bounding box of measurement clouds in world coordinates
        /// </summary>
        BoundingBox GetBoundsInWorld(List<CloudToy> measClouds)
        {
            var finalBox = new BoundingBox ();
            finalBox.SetMinHighAndMaxLow ();

            if (measClouds?.Any () == false)
                return null;

            var boxes = new List<BoundingBox> ();

            foreach (var measCloud in measClouds)
                boxes.Add (new BoundingBox ());

            ParallelOptions options = new ParallelOptions () { MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads () };

            // Each iteration writes only its own index of boxes. Points are visited with the
            // stride from ComputeIncrement(10000), and the last point is added explicitly because
            // a stride above 1 can pass over it. Clouds without points set their slot to null.
            Parallel.For (0, measClouds.Count, options, i =>
            {
                List<NPoint> worldCloud = measClouds[i].GetClippedPointsInWorldFrame ();

                if (worldCloud != null && worldCloud.Any ())
                {
                    BoundingBox box = boxes[i];
                    box.SetMinHighAndMaxLow ();

                    int inc = (int) worldCloud.ComputeIncrement (10000);

                    for (int j = 0 ; j < worldCloud.Count ; j += inc)
                    {
                        NPoint pWorld = worldCloud[j];
                        box.ExpandToIncludePoint (pWorld);
                    }
                    box.ExpandToIncludePoint (worldCloud.Last ());
                }
                else
                {
                    boxes[i] = null;
                }

            });

            // The merge runs after the parallel loop has finished; null is returned when no cloud
            // contributed a box.
            var final = false;
            foreach (var box in boxes)
            {
                if (box is not null)
                {
                    finalBox.ExpandToIncludeBoundingBox (box);
                    final = true;
                }
            }

            if (!final)
                return null;

            return finalBox;
        }
        /// <summary>
        /// Takes each bundle's voxel-reduced cloud when it has one, and its raw passes otherwise,
        /// plus any loose clouds. Their clipped world-frame points are concatenated into one list
        /// that CreateGeneralMesh meshes in a single call. Nothing is cached, so every run meshes
        /// from scratch.
        /// </summary>
        bool MakeGeneralMesh(List<Toy> inputToys, IDictionary<CloudToy, ClippingPlaneSet> clipDictionary, CancellationTokenSource cancelToken)
        {
            var metrologyBldg = GetMetrologyBuilding ();
            if (metrologyBldg is null)
                return false;

            List<CloudToy> measClouds = GetCloudsToMesh (inputToys, false);

            List<NPoint> points = new List<NPoint> ();

            foreach (var cloud in measClouds)
            {
                var newPoints = cloud.GetClippedPointsInWorldFrame ();
                var clip = cloud.GetCloudBundle (true)?.GetClipSetForCloud (cloud, clipDictionary);
                if (clip is not null)
                    newPoints = newPoints.GetClippedCloud (clip);

                points.AddRange (newPoints);

                CheckCancelOnMeshingAndThrow (cancelToken);
            }

            if (points.Count < 1)
            {
                ReasonComputationIsInvalid = Strings.GetKey (() => Strings.Missing_cloud_data);
                return false;
            }

            soleInputInstrument = GetSoleInstrument (measClouds);

            var generalSettings = Settings.GeneralSettings;

            NValueMesh avgMesh = new NValueMesh ();

            var meshAccumSettings = new MeshCreationGridSettings ();

            // A fresh accumulator with default grid settings and no cancel source; the triangle
            // size, hole diameter and Finalize values passed below steer the general mesh.
            var meshAccum = ProviderStubHub.MeshingOperations.CreatePassAccumulator (meshAccumSettings, null);

            string outReasonNotComputable = "";
            if (!meshAccum.CreateGeneralMesh (points, generalSettings.MaxTriangleSize, generalSettings.SmallestHoleDiameter, generalSettings.Finalize, ref avgMesh, ref outReasonNotComputable, cancelToken))
            {
                // The reason text comes from the meshing call itself, not from a Strings key as on
                // the other failure paths.
                ReasonComputationIsInvalid = outReasonNotComputable;
                return false;
            }

            var meshToy = GetMeshOrAdd ();

            meshToy.SwapMesh (avgMesh);

            meshToy.Valid = true;

            OnToyRecomputed (metrologyBldg, meshToy);

            CheckCancelOnMeshingAndThrow (cancelToken);

            return true;
        }

        bool active = true;
        public bool ActivelyComputed { get { return active; } set { active = value; } }

        bool dirty = false;
        /// <summary>
        /// The transform shortcut does nothing unless this is true.
        /// </summary>
        public bool Dirty { get { return dirty; } set { dirty = value; } }

        bool computationValid = false;
        public bool ComputationValid { get { return computationValid; } set { computationValid = value; } }

        string reasonComputationIsInvalid = null;
        public string ReasonComputationIsInvalid { get { return reasonComputationIsInvalid; } set { reasonComputationIsInvalid = value; } }

        /// <summary>
        /// The values are prescribed slot ids matching MakePrescribedChild: 1 is the input bucket,
        /// 7 the mesh and 48 the vertex cloud.
        /// </summary>
        public List<int> GetPrescribedInputs()
        {
            return new List<int>
            {
                1   // InputBucket
            };
        }
        public List<int> GetPrescribedOutputs()
        {
            return new List<int>
            {
                7, // Mesh
                48 // Vertex cloud
            };
        }

        void OnToyRecomputed(Building building, Toy recomputedToy)
        {
            if (building.NotificationsToBlock.Contains (recomputedToy) == false)
                building.AddComputationToChangeQueue (new BuildingComputationsFinished (recomputedToy));
        }

        public InputBucket GetInputBucket()
        {
            return GetPrescribedChildsToy (1) as InputBucket;
        }

        public InputBucket GetInputBucketOrAdd()
        {
            return GetPrescribedChildsToyOrAdd (1) as InputBucket;
        }

        public MeshToy GetMesh()
        {
            return GetPrescribedChildsToy (7) as MeshToy;
        }

        public MeshToy GetMeshOrAdd()
        {
            return GetPrescribedChildsToyOrAdd (7) as MeshToy;
        }

        public CloudToy GetVertexCloud()
        {
            return GetPrescribedChildsToy (48) as CloudToy;
        }

        public CloudToy GetVertexCloudOrAdd()
        {
            return GetPrescribedChildsToyOrAdd (48) as CloudToy;
        }

        void DeleteVertexCloud()
        {
            var vertexCloud = GetVertexCloud ();
            if (vertexCloud == null)
                return;

            GetBuilding ()?.RemoveToy (vertexCloud);
        }

        /// <summary>
        /// With onlyRaw, each bundle contributes its raw scan passes; otherwise it contributes its
        /// voxel-reduced cloud, falling back to raw passes when there is none. Loose CloudToys
        /// among the inputs are appended in both modes, and a null input list yields an empty list.
        /// </summary>
        List<CloudToy> GetCloudsToMesh(List<Toy> inputToys, bool onlyRaw)
        {
            List<CloudToy> clouds = new List<CloudToy> ();

            if (inputToys is null)
                return clouds;

            foreach (CloudBundle bundle in inputToys.GetSpecificToys<CloudBundle> ())
            {
                if (onlyRaw)
                {
                    var rawCloudPasses = bundle.GetRawScanPasses ();
                    if (rawCloudPasses is not null)
                        clouds.AddRange (rawCloudPasses);
                }
                else
                {
                    var reducedCloud = bundle.GetVoxelReducedCloud ();
                    if (reducedCloud != null)
                        clouds.Add (reducedCloud);
                    else
                    {
                        var rawCloudPasses = bundle.GetRawScanPasses ();
                        if (rawCloudPasses is not null)
                            clouds.AddRange (rawCloudPasses);
                    }
                }
            }

            // if there were any raw CloudToys at all then add them to the mix
            var rawCloudToys = inputToys.GetSpecificToys<CloudToy> ();
            if (rawCloudToys.Count > 0)
                clouds.AddRange (rawCloudToys);

            foreach (var c in clouds)
            {
                logger.Debug (string.Format ("    cloud: {0}", c));
            }

            return clouds;
        }

        /// <summary>
        /// Slot 1 makes the input bucket, slot 7 an empty mesh marked invalid, and slot 48 a vertex
        /// cloud marked invalid; other ids go to the base class.
        /// </summary>
        public override Cubby MakePrescribedChild(int id)
        {
            Cubby child = null;

            if (id == 1)
            {
                child = new Cubby (new InputBucket () { Name = Strings.Scans }, id);
                AddChild (child, true);
            }
            else if (id == 7)
            {
                child = new Cubby (new MeshToy () { Name = Strings.Mesh, Valid = false }, id);
                AddChild (child, true);
            }
            else if (id == 48)
            {
                child = new Cubby (new CloudToy () { Name = Strings.Vertex_Cloud, Valid = false }, id);
                AddChild (child, true);
            }

            if (child == null)
                child = base.MakePrescribedChild (id);

            return child;
        }

        /// <summary>
        /// Only the input bucket is made up front; the mesh and the vertex cloud appear when an
        /// OrAdd getter first asks for them.
        /// </summary>
        public override void MakeRequiredChildren()
        {
            GetInputBucketOrAdd ();
        }
    }

    /// <summary>
    /// State reused between grid runs; TransformCache passes an instrument motion on to the grid
    /// accumulator.
    /// </summary>
    class MeshMakerComputationalCache
    {
        public void TransformCache(NScalingTransform trans)
        {
            gridCache.TransformCache (trans);
        }

        public MeshMakerComputationalCacheGrid gridCache = new();
    }

    /// <summary>
    /// cloudTracker stays null until the first grid run. meshAccumulator is null after a cancelled
    /// run, and then a transform does nothing.
    /// </summary>
    class MeshMakerComputationalCacheGrid
    {
        public CloudAccumulatorTracker cloudTracker;
        public IMeshPassAccumulator meshAccumulator = null;

        public void TransformCache(NScalingTransform trans)
        {
            meshAccumulator?.TransformMeshAccumulator (trans);
        }
    }
}
