/*
 * Groups scan clouds under a scan bucket and clipping planes under a clipping bucket, and on
 * Compute merges the clipped passes into a voxel-reduced child cloud. Compute gathers the passes
 * (nested bundles included) under a lock, maps each cloud to the clip set inherited from enclosing
 * bundles, works out the passes' shared instrument, and compares the current planes with those
 * stored by the previous run to choose between a full voxel rebuild and adding only new passes.
 * The last plane sets, the last instrument and voxelCloudTracker carry state from one Compute to
 * the next. ComputeByOnlyTransformingIfPossible moves outputs when an instrument moves, without
 * recomputing them. OffloadRawScanData and UndoOffloadRawScanData swap the raw passes for the
 * voxel cloud and back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.CADAlignment;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using GARSALIA.Geometry;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
	/// <summary>
	/// Only voxelCloudTracker is excluded from serialization; SetDefaults recreates it both when
	/// deserializing starts and from the constructor.
	/// </summary>
	[Serializable]
	public class CloudBundle : MetrologyBuildingToy, IComputableTransformable, IMeasurementTarget, IPostDeserialize, IExportablePoints
	{
		/// <summary>
		/// When false, Compute and OnCreateOptionsChanged delete the voxel-reduced child instead of
		/// building it.
		/// </summary>
		private bool createVoxelizedCloud = true;

		/// <summary>
		/// Holds the scan clouds already merged into the voxel cloud, so Compute can voxelize only
		/// new passes; if it is null, Compute recreates it and forces a full rebuild.
		/// </summary>
		[NonSerialized]
		private CloudAccumulatorTracker voxelCloudTracker = new CloudAccumulatorTracker();
		
		/// <summary>
		/// The flag is set before SetDefaults, which resets only the offset, the voxel size and the
		/// tracker and leaves the flag alone.
		/// </summary>
		public CloudBundle(bool enableVoxelization)
		{
			CreateVoxelizedCloud = enableVoxelization;
			SetDefaults();
		}

		public override string DescriptiveName => Strings.Cloud;

		private ulong pointCount = 0;
		/// <summary>
		/// Zero means "not counted yet", so a bundle whose scans really hold no points is recounted
		/// on every read; OffloadRawScanData and UndoOffloadRawScanData reset it to zero to force a
		/// recount.
		/// </summary>
		public ulong PointCount
		{
			get
			{
				var asize = pointCount;
				if (asize == 0)
				{
					asize = ComputePointCount();
					pointCount = asize;
				}
				return asize;
			}
			private set
			{
				pointCount = value;
			}
		}

		/// <summary>
		/// Counts the voxel child's own points, or returns 0 when there is no voxel child.
		/// </summary>
		public ulong PointCountVoxelixed => GetVoxelReducedCloud()?.ComputePointCount() ?? 0;

		public bool CreateVoxelizedCloud
		{
			get
			{
				return createVoxelizedCloud;
			}

			set
			{
				createVoxelizedCloud = value;
			}
		}


		/// <summary>
		/// Compute compares this value with the size stored in the voxel data, and any difference
		/// triggers a full rebuild.
		/// </summary>
		private double voxelCloudVoxelSize = 0.02;
		public double VoxelCloudVoxelSize
		{
			get
			{
				return voxelCloudVoxelSize;
			}

			set
			{
				voxelCloudVoxelSize = value;
			}
		}

		/// <summary>
		/// GetClippingPlanes shifts every clipping plane along its own Z axis by this amount, and a
		/// value of zero skips the shift.
		/// </summary>
		private double clippingPlaneOffset = 0.1;
		public double ClippingPlaneOffset
		{
			get
			{
				return clippingPlaneOffset;
			}

			set
			{
				clippingPlaneOffset = value;
			}
		}

		/// <summary>
		/// Because of OnDeserializing, this runs before the stored fields are read back, so the
		/// values here only survive for fields the stream lacks; it also hides the base
		/// SetDefaults.
		/// </summary>
		[OnDeserializing]
		public new void SetDefaults(StreamingContext c = new StreamingContext())
		{
			clippingPlaneOffset = 0.1;
			voxelCloudVoxelSize = 0.02;
			voxelCloudTracker = new CloudAccumulatorTracker();
		}

		public bool SomethingWillBeCreated => CreateVoxelizedCloud;

		/// <summary>
		/// Returns the voxel cloud when it is no longer wanted so that the caller can handle it.
		/// With deleteUnneededItems false the cloud is reported but left in place. When voxelizing
		/// is on, the child is created if needed, and OnThingChanged fires only when it did not
		/// exist before.
		/// </summary>
		public List<Toy> OnCreateOptionsChanged(bool deleteUnneededItems = true)
		{
			var makenewVoxels = false;
			List<Toy> unneeded = new List<Toy>();
			// Voxel
			if (CreateVoxelizedCloud)
			{
				if (GetVoxelReducedCloud() == null)
				{
					makenewVoxels = true;
				}
				GetVoxelReducedCloudOrAdd();
			}
			else
			{
				CloudToy voxCloud = GetVoxelReducedCloud();
				if (voxCloud != null)
				{
					unneeded.Add(voxCloud);
				}
				if (deleteUnneededItems)
				{
					DeleteVoxelReducedCloud();
				}
			}
			
			if (makenewVoxels)
			{
				OnThingChanged();
			}
			return unneeded;
		}

		/// <summary>
		/// Lists the clouds the tracker records as merged into the voxel cloud, with duplicates
		/// removed, or an empty sequence when there is no tracker.
		/// </summary>
		public IEnumerable<CloudToy> CloudsUsedInCloudBundleComputation
		{
			get
			{
				var ct = new List<CloudToy>();
				if (voxelCloudTracker != null)
				{
					ct.AddRange(voxelCloudTracker.CloudsUsed);
				}

				return ct.Distinct();
			}
		}
		
		/// <summary>
		/// Only the two input buckets are created here; the output slots are made on demand through
		/// MakePrescribedChild.
		/// </summary>
		public override void MakeRequiredChildren()
		{
			GetClippingPlaneBucketOrAdd();
			GetScanBucketOrAdd();
		}

		/// <summary>
		/// Sums the point counts of the CloudToys reached from the scan bucket, with null clouds
		/// and a missing bucket counting as 0; for example passes of 1000 and 2500 points give
		/// 3500.
		/// </summary>
		public ulong ComputePointCount()
		{
			var cplList = GetScanBucket()?.GetSpecificChildToysAndDrillContainers<CloudToy>();
			return cplList?.Aggregate<CloudToy, ulong>(0, (current, measCloud) => current + (measCloud?.ComputePointCount() ?? 0)) ?? 0;
		}

		public void ComputeAndSetPointCount()
		{
			PointCount = ComputePointCount();
		}

		/// <summary>
		/// These accessors read fixed child slots, and the OrAdd variants create a missing slot
		/// through MakePrescribedChild.
		/// </summary>
		public InputBucket GetScanBucket()
		{
			return GetPrescribedChildsToy((int)ECubbyIndices.ScanBucketCloudBundle) as InputBucket;
		}

		public CloudToy GetVoxelReducedCloud()
		{
			return GetPrescribedChildsToy((int) ECubbyIndices.VoxelizedCloudCloudBundle) as CloudToy;
		}

		private Cubby GetVoxelReducedCloudCubby()
		{
			return GetPrescribedChild((int) ECubbyIndices.VoxelizedCloudCloudBundle);
		}

		private CloudToy GetVoxelReducedCloudOrAdd()
		{
			return GetPrescribedChildsToyOrAdd((int) ECubbyIndices.VoxelizedCloudCloudBundle) as CloudToy;
		}

		public InputBucket GetClippingPlaneBucket()
		{
			return GetPrescribedChildsToy((int)ECubbyIndices.ClippingBucketCloudBundle) as InputBucket;
		}

		public InputBucket GetClippingPlaneBucketOrAdd()
		{
			return GetPrescribedChildsToyOrAdd((int)ECubbyIndices.ClippingBucketCloudBundle) as InputBucket;
		}

		public InputBucket GetScanBucketOrAdd()
		{
			return GetPrescribedChildsToyOrAdd((int)ECubbyIndices.ScanBucketCloudBundle) as InputBucket;
		}

		/// <summary>
		/// Each plane's frame is copied into a new Plane, so the offset shift never moves the
		/// source toy. A planar toy with no plane adds a default-frame plane. With an offset of 0.1
		/// each origin moves 0.1 along its plane's Z. With no valid planes the list is empty, not
		/// null.
		/// </summary>
		public List<Plane> GetClippingPlanes()
		{
			var allClippingPlaneToys = GetClippingPlaneToys();
			var planes = new List<Plane>();
			if (null == allClippingPlaneToys) return planes;
			foreach (IPlanar iplanar in allClippingPlaneToys)
			{
				var p = new Plane();
				if (iplanar.GetPlane()?.Frame != null)
				{
					p.Frame.Set(iplanar.GetPlane().Frame);
				}
				if (ClippingPlaneOffset != 0)
				{
					p.Frame.ShiftTranslationAlongZAxis(ClippingPlaneOffset);
				}
				planes.Add(p);
			}
			return planes;
		}

		/// <summary>
		/// The base results are collected before the cycle check, so they are returned even on a
		/// revisit. Push and Pop bracket only the clipping-bucket descent, so only bundles already
		/// on the current path stop recursion.
		/// </summary>
		public override IList<MetrologyBuildingToy> GetMeasuredToys(RecursionSafety circularSafety = null)
		{
			var ret = base.GetMeasuredToys(circularSafety).ToList();

			if (circularSafety == null)
			{
				circularSafety = new RecursionSafety();
			}
			if (circularSafety.HaveBeenHereBefore(this))
			{
				return ret;
			}

			circularSafety.Push(this);
			var buck = GetClippingPlaneBucket();
			if (buck != null)
			{
				ret.AddRange(buck.GetMeasuredToys(circularSafety));
			}
			circularSafety.Pop();
			return ret;
		}

		/// <summary>
		/// Returns null rather than an empty list when there is no bucket or no valid plane, so
		/// callers must check for null.
		/// </summary>
		public List<IPlanar> GetClippingPlaneToys()
		{
			var buck = GetClippingPlaneBucket();
			if (buck == null) return null;
			return GetClippingPlaneToysFromBucket(buck);
		}

		/// <summary>
		/// Planes made by constructions come first and directly held planes second; that order
		/// matters because DoClipPlanesMatchLastSet compares plane lists index by index. Only toys
		/// that are valid PhysicalToys are kept.
		/// </summary>
		private static List<IPlanar> GetClippingPlaneToysFromBucket(InputBucket bucket)
		{
			if (bucket == null) return null;
			var allToys = bucket.GetChildToysAndDrillContainers();
			var planesFromConstructions = allToys.GetSpecificToys<Construction>().Select(c => c.GetActualPhysicalToy()).OfType<IPlanar>();
			var planesFromPlanes = allToys.GetSpecificToys<IPlanar>();
			var allPlanes = planesFromConstructions.Concat(planesFromPlanes)
				.Where(c => (c as PhysicalToy)?.Valid == true).ToList();
			if (allPlanes.Count >= 1) return allPlanes;
			return null;
		}

		/// <summary>
		/// Measurements are directed into the scan bucket, which is created if it is missing.
		/// </summary>
		public MetrologyBuildingToy GetMeasurementTarget()
		{
			return GetScanBucketOrAdd();
		}
		public bool CanUseTargets => false;
		public bool CanUseClouds => true;
		public bool SinglePointMeasurement => false;

		/// <summary>
		/// Returns the cached PointCount narrowed to int.
		/// </summary>
		public int GetMeasurementCount()
		{
			return (int)PointCount;
		}

		/// <summary>
		/// Takes a snapshot of each pass's wedged-to-base transform, which may be null, keyed by
		/// cloud, to restore later with SetCloudsWedgeTransforms. ToDictionary throws if the same
		/// pass appears twice. Only the gathering of the list is locked.
		/// </summary>
		public Dictionary<CloudToy, NScalingTransform> GetCloudsWedgeTransforms()
		{
			List<CloudToy> measuredClouds;
			lock (this)
			{
				measuredClouds = GetRawScanPasses();
			}

			return measuredClouds.ToDictionary(measuredCloudToy => measuredCloudToy,
				measuredCloudToy => measuredCloudToy.GetWedgedCloudToCloudBaseOrNull());
		}

		/// <summary>
		/// Passes missing from dict keep their current transform, and keys that are no longer
		/// passes are ignored.
		/// </summary>
		public void SetCloudsWedgeTransforms(Dictionary<CloudToy, NScalingTransform> dict)
		{
			List<CloudToy> measuredClouds;
			lock (this)
			{
				measuredClouds = GetRawScanPasses();
			}

			foreach (CloudToy ct in measuredClouds)
			{
				if (dict.TryGetValue(ct, out NScalingTransform newTrans))
				{
					ct.WedgedCloudToCloudBase = newTrans;
				}
			}
		}

		/// <summary>
		/// Gives every pass, including the passes of nested bundles, the same transform instance.
		/// </summary>
		public void SetCloudsWedgedCloudToCloudBaseTransforms(NScalingTransform trans)
		{
			lock (this)
			{
				var measuredClouds = GetRawScanPasses();
				foreach (CloudToy ct in measuredClouds)
				{
					ct.WedgedCloudToCloudBase = trans;
				}
			}
		}
		public void ClearCloudsWedgedCloudToCloudBaseTransforms()
		{
			lock (this)
			{
				var measuredClouds = GetRawScanPasses();
				foreach (CloudToy ct in measuredClouds)
				{
					ct.WedgedCloudToCloudBase = null;
				}
			}
		}

		/// <summary>
		/// Each pass combines the given transform with its own through
		/// AdjustCloudsWedgedCloudToCloudBaseTransforms.
		/// </summary>
		public void AdjustCloudBundlesWedgedCloudToCloudBaseTransforms(NScalingTransform trans)
		{
			lock (this)
			{
				var measuredClouds = GetRawScanPasses();
				foreach (CloudToy ct in measuredClouds)
				{
					ct.AdjustCloudsWedgedCloudToCloudBaseTransforms(trans);
				}
			}
		}

		/// <summary>
		/// Aligns the passes' clipped world points against each other and applies the i-th returned
		/// transform to the i-th pass. Dirty is set for the duration, restored on failure and left
		/// true on success. Returns null when alignment fails or yields too few transforms. The
		/// whole alignment runs under lock(this), so other locked members wait for it.
		/// </summary>
		public FitResults AdjustCloudsWedgeTransformsByFittingToEachOther(double tolerance,CancellationTokenSource cancelToken=null)
		{
			lock (this)
			{
				var measuredClouds = GetRawScanPasses();

				var wasDirty = Dirty;
				Dirty = true;

				// The array index follows the order of measuredClouds, and results.MultiTrans is
				// read back in that same order.
				var cloudPoints = new List<NPoint>[measuredClouds.Count];
				int i = 0;
				foreach (CloudToy mct in measuredClouds)
				{
					cloudPoints[i++] = mct.GetClippedPointsInWorldFrame();
				}

				var results = ProviderStubHub.CADAlignment.DoMultiScanAlignment(cancelToken, cloudPoints, tolerance);
				if (null == results || !results.Success)
				{
					Dirty = wasDirty;
					return null;
				}
				// At least one transform per pass is required; any extra transforms are ignored.
				if (measuredClouds.Count > results.MultiTrans.Count)
				{
					Dirty = wasDirty;
					return null;
				}
				i = 0;
				foreach (CloudToy mct in measuredClouds)
				{
					mct.AdjustCloudsWedgedCloudToCloudBaseTransforms(results.MultiTrans[i++]);
				}

				return new FitResults()
				{
					Count = results.Count,
					Max = results.Max,
					Rms = results.Rms,
					Avg = results.Avg

				};
			}
		}

		/// <summary>
		/// Does nothing when there is no building or no pass.
		/// </summary>
		public void TriggerThingChangedOnAllScansInBundle()
		{
			var building = GetBuilding();
			if (building == null) return;
			List<CloudToy> measuredClouds;
			lock (this)
			{
				measuredClouds = GetRawScanPasses();
			}

			if ((measuredClouds?.Count ?? 0) < 1) return;

			foreach (CloudToy mct in measuredClouds)
			{
				building.OnThingChanged(mct);
			}

		}

		/// <summary>
		/// Passes from nested bundles are added first, then this bundle's own; for example a bucket
		/// holding cloud A and a nested bundle holding B gives [B, A]. A recursive call always
		/// includes deeper nesting.
		/// </summary>
		public List<CloudToy> GetRawScanPasses(bool includeNestedBundles = true)
		{
			var ret = new List<CloudToy>();
			var scanBucket = GetScanBucket();
			if (scanBucket == null) return ret;
			var allToys = scanBucket.GetChildToysAndDrillContainers();

			if (includeNestedBundles)
			{
				var nestedBuds = allToys.GetSpecificToys<CloudBundle>();
				foreach (var bud in nestedBuds)
				{
					ret.AddRange(bud.GetRawScanPasses());
				}
			}

			ret.AddRange(allToys.GetSpecificToys<CloudToy>());
			return ret;
		}

		/// <summary>
		/// Clouds held directly in this bundle get prevClip, the sets from enclosing bundles (null
		/// at the top). This bundle's own planes join prevClip only for nested bundles. For
		/// example, an outer bundle with planes P, cloud A and an inner bundle holding B gives
		/// A→null and B→Combine(null,P). Dictionary.Add throws if a cloud is reached twice.
		/// </summary>
		public void BuildClipList(ClippingPlaneSet prevClip, IDictionary<CloudToy, ClippingPlaneSet> clipList)
		{
			var scanBucket = GetScanBucket();
			if (scanBucket == null) return;
			var cloudsInBundle=scanBucket.GetSpecificChildToysAndDrillContainers<CloudToy>();
			foreach (var cloudToy in cloudsInBundle)
			{
				clipList.Add(cloudToy, prevClip);
			}

			var cb = scanBucket.GetSpecificChildToysAndDrillContainers<CloudBundle>();
			if (cb.Any())
			{
				var localPlanesList = GetClippingPlanes();
				var localPlanes = localPlanesList.Any() ? new ClippingPlaneSet(localPlanesList) : null;
				var combinedPlanes = ClippingPlaneSet.CombineSets(prevClip, localPlanes);

				foreach (var bud in cb)
				{
					bud.BuildClipList(combinedPlanes, clipList);
				}
			}
		}

		/// <summary>
		/// A cloud missing from the map and a cloud mapped to null both give null, meaning no extra
		/// clipping.
		/// </summary>
		public ClippingPlaneSet GetClipSetForCloud(CloudToy cloud, IDictionary<CloudToy, ClippingPlaneSet> dict)
		{
			if (dict.TryGetValue(cloud, out var clipSet))
			{
				return clipSet;
			}
			return null;
		}

		/// <summary>
		/// With no clip set the same list instance is returned; otherwise a new list holds only the
		/// points the set does not clip.
		/// </summary>
		private static List<NPoint> ClipPointListIfNeeded(List<NPoint> pts, ClippingPlaneSet clipSet)
		{
			if (null == clipSet) return pts;
			var retPts = new List<NPoint>();
			foreach (NPoint point in pts)
			{
				if (false == clipSet.IsPointClipped(point))
				{
					retPts.Add(point);
				}
			}
			return retPts;
		}

		/// <summary>
		/// This bundle's bucket comes first, followed by the buckets of all descendant bundles;
		/// when this bundle has no bucket the list is empty.
		/// </summary>
		public List<InputBucket> GetScanBuckets()
		{
			var ret = new List<InputBucket>();
			var thisBucket = GetScanBucket();
			if (thisBucket == null) return ret;
			ret.Add(thisBucket);
			foreach (var bud in GetNestedCloudBundles())
			{
				var nestedBucket = bud.GetScanBucket();
				if (nestedBucket != null)
				{
					ret.Add(nestedBucket);
				}
			}
			return ret;
		}

		/// <summary>
		/// Searches descendants at any depth, not only direct children.
		/// </summary>
		public List<CloudBundle> GetNestedCloudBundles()
		{
			var ret = new List<CloudBundle>();
			var scanBucket = GetScanBucket();
			if (scanBucket == null) return ret;
			return scanBucket.GetSpecificDescendentToys<CloudBundle>();
		}

		public List<Toy> GetScanBucketsScanPassesAndNestedBundles()
		{
			var buckets = GetScanBuckets();
			var passes = GetRawScanPasses();
			var nestedBuds = GetNestedCloudBundles();
			var ret = new List<Toy>();
			ret.AddRange(buckets);
			ret.AddRange(passes);
			ret.AddRange(nestedBuds);
			return ret;
		}

		public List<CloudToy> GetAllClouds()
		{
			var ret = GetRawScanPasses();
			var vox = GetVoxelReducedCloud();
			if (vox != null)
			{
				ret.Add(vox);
			}
			return ret;
		}


		/// <summary>
		/// The passes are gathered and read under lock(this), so points come from one consistent
		/// pass list.
		/// </summary>
		public List<NPoint> GetCloudPointsInWorld(bool getNestedBundles = true)
		{
			var ret = new List<NPoint>();
			lock (this) {
				var scanPasses = GetRawScanPasses(getNestedBundles);
				if (null == scanPasses) return ret;
				foreach (CloudToy ct in scanPasses)
				{
					var subPts = ct.GetClippedPointsInWorldFrame();
					ret.AddRange(subPts);
				}
			}
			return ret;
		}

		/// <summary>
		/// Each known id gets a new holder that is immediately added as a child. Output toys start
		/// with Valid false until Compute fills them, and unknown ids fall through to the base.
		/// </summary>
		public override Cubby MakePrescribedChild(int id)
		{
			Cubby cubsub = null;
			if (id == (int)ECubbyIndices.ClippingBucketCloudBundle)
			{
				cubsub = new Cubby(new InputBucket { Name = Strings.Clipping }, id);
				AddChild(cubsub);
			}
			else if (id == (int)ECubbyIndices.ScanBucketCloudBundle)
			{
				cubsub = new Cubby(new InputBucket { Name = Strings.Scans }, id);
				AddChild(cubsub);
			}
			else if (id == (int)ECubbyIndices.MeshOutputCloudBundle)
			{
				cubsub = new Cubby(new MeshToy { Name = Strings.Mesh, Valid = false }, id);
				AddChild(cubsub);
			}
			else if (id == (int)ECubbyIndices.FinalMeshCloudBundle)
			{
				cubsub = new Cubby(new MeshToy { Name = Strings.Final_Mesh, Valid = false }, id);
				AddChild(cubsub);
			}
			else if (id == (int)ECubbyIndices.VoxelizedCloudCloudBundle)
			{
				cubsub = new Cubby(new CloudToy { Name = Strings.Voxel_Cloud, Valid = false }, id);
				AddChild(cubsub);
			}
			else if (id == (int)ECubbyIndices.GridCloudCloudBundle)
			{
				cubsub = new Cubby(new CloudToy { Name = Strings.Grid_Cloud, Valid = false }, id);
				AddChild(cubsub);
			}

			return cubsub ?? base.MakePrescribedChild(id);
		}

		#region IComputable

		/// <summary>
		/// This can be used to suppress this object from being actively computed.
		/// </summary>
		public bool ActivelyComputed
		{
			set => active = value;
			get => active;
		} 

		/// <summary>
		/// Marks whether this computable can successfully be computed.
		/// </summary>
		public bool ComputationValid
		{
			get { return computationValid; }
			set { computationValid = value; }
		}

		/// <summary>
		/// When computing fails, this will have a user-readable reason it failed.
		/// </summary>
		public string ReasonComputationIsInvalid
		{
			get { return reasonComputationIsInvalid; }
			set { reasonComputationIsInvalid = value; }
		}

		private bool computationValid;
		private string reasonComputationIsInvalid;
		/// <summary>
		/// World-frame planes used by the previous Compute, compared against by
		/// DoClipPlanesMatchLastSet.
		/// </summary>
		private List<Plane> lastClippingPlaneSet;
		/// <summary>
		/// The same planes mapped through the sole instrument's transform; this is set only when an
		/// instrument was sole, so planes and scans that move with the instrument still compare
		/// equal.
		/// </summary>
		private List<Plane> lastClippingPlaneSetInInstrument;
		/// <summary>
		/// Per-cloud inherited clip sets from the previous Compute; null before the first run and
		/// after OffloadRawScanData.
		/// </summary>
		private Dictionary<CloudToy, ClippingPlaneSet> lastExtraClippingPlaneSet;
		private Instrument soleInputInstrument;
		/// <summary>
		/// The instrument shared by the passes alone, ignoring planes; a change in it forces a full
		/// voxel rebuild.
		/// </summary>
		private Instrument lastSoleScanInstrument;

		/// <summary>
		/// This should calculate any unsettled or unset out typed cubbies parented to this object.
		/// </summary>
		public bool Compute(List<SpawnedChange> spawnedChanges, CancellationTokenSource cancelToken = null)
		{
			reasonComputationIsInvalid = null;
			var building = GetMetrologyBuilding();
			// With no building the computation is invalid but gives no reason.
			if (null == building)
			{
				computationValid = false;
				return false;
			}

			if (ProviderStubHub.Entitlement.IsBlockingCloudOperations)
			{
				ReasonComputationIsInvalid = Strings.GetKey(() => Strings.License_does_not_include_cloud_operations);
				computationValid = false;
				return false;
			}

			logger.Info($"Computing Cloud Bundle {Name}");

			Stopwatch sw = Stopwatch.StartNew();
			List<CloudToy> allRawScans = new List<CloudToy>();
			var clipDictionary = new GarsaliaThreadSafeDictionary<CloudToy, ClippingPlaneSet>();
			List<Plane> plaList;
			List<IPlanar> asClippingPlanes;
			// Inputs are gathered under the lock so they are consistent, and the heavy voxel work
			// runs outside it.
			lock (this)
			{
				if (GetScanBucket() != null)
				{
					allRawScans = GetRawScanPasses(true);
				}

				plaList = GetClippingPlanes();
				asClippingPlanes = GetClippingPlaneToys();

				BuildClipList(null, clipDictionary);

				// PointCount is set from the same pass list that gets voxelized, so the cached
				// count matches the voxel input.
				var pickCount = allRawScans?.Aggregate<CloudToy, ulong>(0, (current, measCloud) => current + (measCloud?.ComputePointCount() ?? 0)) ?? 0;
				PointCount = pickCount;
			}

			var voxelRecomputeNeeded = false;

			// Null when GetSoleInstrument finds no single instrument for the passes.
			var allPassesInstrument = GetSoleInstrument(allRawScans);
			logger.Debug($"Sole Scan Instrument = {allPassesInstrument}");
			SoleInputInstrument = allPassesInstrument;
			// The sole instrument is dropped when any clipping plane is bound to a different
			// instrument. Planes without an instrument do not count. The voxel cloud still keeps
			// the passes' wedge frame, because worldVoxel uses allPassesInstrument.
			if (SoleInputInstrument != null && 
				( asClippingPlanes?.Select(clippingPlaneToy => (clippingPlaneToy as PhysicalToy)?.GetSoleInstrument())
													.Where(planeInst => planeInst != null).Any(planeInst => planeInst != SoleInputInstrument ) ?? false))
			{
				SoleInputInstrument = null;
			}

			// On the first Compute this compares against null, so any instrument counts as
			// changed.
			var instrumentChanged = allPassesInstrument != lastSoleScanInstrument;

			// A mismatch forces a full rebuild and signals a cosmetic change on every pass.
			if (false == DoClipPlanesMatchLastSet(plaList, clipDictionary))
			{
				voxelRecomputeNeeded = true;
				logger.Warn("Clipping planes don't match - rebuilding mesh accumulator and Voxel.");
				foreach (CloudToy ctoy in allRawScans)
				{
					building.OnToyCosmeticChange(ctoy);
				}
			}

			// Stored after the comparison, so the next Compute compares against this run; the
			// dictionary is copied so later edits to clipDictionary do not reach it.
			lastClippingPlaneSet = plaList;
			lastExtraClippingPlaneSet = new Dictionary<CloudToy, ClippingPlaneSet>(clipDictionary);
			lastClippingPlaneSetInInstrument = null;
			if (null != SoleInputInstrument)
			{
				// Maps the planes through the inverse (!) of the instrument transform, the same
				// mapping DoClipPlanesMatchLastSet applies to new planes, so both sides are
				// compared in one frame.
				var instToWorld = !SoleInputInstrument.InstTrans;
				lastClippingPlaneSetInInstrument = new List<Plane>();
				foreach (Plane p in plaList)
				{
					lastClippingPlaneSetInInstrument.Add(new Plane { Frame = instToWorld*p.Frame });
				}
			}

			lastSoleScanInstrument = allPassesInstrument;

			// Make the voxel cloud

			if (CreateVoxelizedCloud)
			{
				// Without a shared instrument the voxels are built in world frame; otherwise they
				// are built in wedge frame, and the voxel cloud gets the instrument transform as
				// its base.
				var worldVoxel = allPassesInstrument == null;

				var voxToy = GetVoxelReducedCloud();
				if (voxToy == null)
				{
					voxelRecomputeNeeded = true;
					voxToy = GetVoxelReducedCloudOrAdd();
				}

				if (voxelCloudTracker == null)
				{
					voxelCloudTracker = new CloudAccumulatorTracker();
					voxelRecomputeNeeded = true;
				}
				// A missing voxel data object counts as size 0, so any nonzero size rebuilds; for
				// example a stored 0.02 against a property of 0.05 also rebuilds.
				if (VoxelCloudVoxelSize != ((voxToy.GetCloudDataObjectUnsafe() as CloudDataVoxel)?.VoxelSize ?? 0))
				{
					voxelRecomputeNeeded = true;
				}

				if (instrumentChanged)
				{
					voxelRecomputeNeeded = true;
				}

				// A null result means the tracker cannot add incrementally, which is treated like
				// a forced rebuild.
				List<CloudToy> cloudsToAdd = voxelCloudTracker?.DetermineCloudsToAdd(allRawScans);
				var needToCreateCloudUnderneath = false;

				// A full rebuild clears the tracker and voxelizes every pass.
				if (cloudsToAdd == null || voxelRecomputeNeeded)
				{
					logger.Info("Making a FRESH NVoxelCloud...");
					needToCreateCloudUnderneath = true;
					voxelCloudTracker.Reset();
					cloudsToAdd = null;
				}

				if (null == cloudsToAdd)
				{
					cloudsToAdd = allRawScans.MakeCopy();
				}

				
				Stopwatch totalStopwatch = Stopwatch.StartNew();

				// One slot per cloud, so parallel iterations never write the same element; a pass
				// with no points leaves its slot null.
				var voxelsToAdd = new NVoxelCloud[cloudsToAdd.Count];

				// Go parallel here

				var poptions = new ParallelOptions { MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads() };

				Parallel.For(0, cloudsToAdd.Count, poptions, (i) =>
				{
					CloudToy ct = cloudsToAdd[i];
					List<NPoint> workingCloud = worldVoxel ? ct.GetClippedPointsInWorldFrame() : ct.GetClippedPointsInWedgeFrame();

					if (false == workingCloud.Any()) return;
					var clipSet = GetClipSetForCloud(ct, clipDictionary);
					// Clip sets are in world frame, so for wedge-frame voxels they are copied
					// before transforming. The copy is needed because one set object can be shared
					// by several clouds and is also kept in lastExtraClippingPlaneSet. Without a
					// wedge transform the set is used unchanged.
					if (clipSet != null)
					{
						if (!worldVoxel)
						{
							var wedgeXform = ct.GetCloudToWorldWithoutWedgeOrNull();
							if (wedgeXform != null)
							{
								clipSet = new ClippingPlaneSet(clipSet);
								clipSet.Transform(!wedgeXform);
							}
						}
						workingCloud = ClipPointListIfNeeded(workingCloud, clipSet);
					}

					var cloudStopwatch = Stopwatch.StartNew();
					var nvx = new NVoxelCloud(VoxelCloudVoxelSize);

					nvx.AddPointsParallel(workingCloud);

					voxelsToAdd[i] = nvx;

					logger.Trace($"   Added cloud {ct.Name} to voxel cloud. Pts = {workingCloud.Count},  Time = {cloudStopwatch.Elapsed}");
				});


				// Join the results
				lock (voxToy)
				{
					bool addedVoxelsToExisting = true;
					if (needToCreateCloudUnderneath)
					{
						// In a fresh build of exactly one non-empty cloud, its voxels become the
						// data directly and no merge is done. Otherwise empty data of the current
						// size is created and every slot is merged in; for example three clouds
						// give an empty cloud plus three merges.
						if (voxelsToAdd.Length == 1 && voxelsToAdd.First() != null)
						{
							voxToy.SwapPointCloud(new CloudDataVoxel(voxelsToAdd.First()));
							addedVoxelsToExisting = false;
						}
						else
						{
							voxToy.SwapPointCloud(new CloudDataVoxel(VoxelCloudVoxelSize));
						}

					}
					// Both incremental and multi-cloud fresh builds merge here, skipping null
					// slots left by empty passes.
					if (addedVoxelsToExisting)
					{
						var existingVoxelCloud = voxToy.GetCloudDataObjectUnsafe() as CloudDataVoxel;
						foreach (NVoxelCloud nvv in voxelsToAdd)
						{
							if (nvv != null)
							{
								existingVoxelCloud?.AddPoints(nvv);
							}
						}
					}

					// A world-frame voxel cloud has no base transform. Otherwise the base is a
					// copy of the passes' instrument transform, so later changes to the instrument
					// do not alias into it.
					voxToy.CloudBaseToWorld = worldVoxel ? null : allPassesInstrument?.InstTrans.MakeCopy();

					voxToy.MarkRevision();
					// A bundle with no points leaves an invalid voxel cloud.
					voxToy.Valid = voxToy.HasPoints();
				}


				// Recorded after the join, so the next Compute voxelizes only passes that arrive
				// later.
				voxelCloudTracker.OnCloudsAdded(cloudsToAdd);

				logger.Trace($"  Total time for all Clouds = {totalStopwatch.Elapsed}");
				OnToyRecomputed(building, voxToy);
			}

			// Removes any voxel cloud left over from when voxelizing was enabled.
			if (!CreateVoxelizedCloud)
			{
				DeleteVoxelReducedCloud();
			}
			logger.Info($"CloudBundle compute took: {sw.Elapsed}");
			ComputationValid = true;
			return true;
		}

		/// <summary>
		/// A fast path for an instrument move, where null means a full compute is needed. It needs
		/// Dirty, an instrument-transform spawn, at least one pass or plane, and every pass to be a
		/// MeasuredCloudToy of that instrument. It returns the moved things plus this bundle.
		/// </summary>
		public List<Thing> ComputeByOnlyTransformingIfPossible(SpawnedChange spawn, IList<SpawnedChange> additionalSpawnedChanges)
		{
			if (Dirty == false)
			{
				return null;
			}

			var s = spawn as SpawnedChangeInstrumentTransform;
			var movedToy = s?.changedToy;

			var inst = movedToy as Instrument;
			if (inst == null)
			{
				return null;
			}

			var relativeAffineTrans = s.instrumentTransformDeltaInWorld;

			List<CloudToy> retClouds;
			List<IPlanar> iplanes;
			lock (this)
			{
				retClouds = GetRawScanPasses();
				iplanes = GetClippingPlaneToys();
			}


			if ((retClouds.Count < 1) && ((iplanes?.Count ?? 0) < 1))
			{
				return null;
			}

			// A pass that is not a MeasuredCloudToy yields null here, which differs from inst and
			// rejects the fast path; with no passes at all this check passes.
			if (retClouds.Any(cloudToy => ((cloudToy as MeasuredCloudToy)?.GetInstrument() != inst)))
			{
				return null;
			}

			var afchl = new List<Thing>();

			// Handle the voxelized clouds
			if (SomethingWillBeCreated && CreateVoxelizedCloud)
			{
				lock (this)
				{
					var voxelToy = GetVoxelReducedCloud();
					if (voxelToy != null)
					{
						// With a sole instrument the base is reset to a copy of its transform;
						// otherwise the whole toy is moved by the world-frame delta.
						if (null != SoleInputInstrument)
						{
							voxelToy.CloudBaseToWorld = SoleInputInstrument.InstTrans.MakeCopy();
						}
						else
						{
							voxelToy.TransformToy(relativeAffineTrans);
						}
						
						afchl.Add(voxelToy);
					}
				}
			}

			// Every plane not produced by a construction is moved by the delta applied on the
			// left, in world frame; constructed planes are left to their construction.
			if (null != iplanes && iplanes.Count > 0)
			{
				foreach (IPlanar iplanar in iplanes)
				{
					var pt = iplanar as PhysicalToy;
					if (pt?.GetConstructionWhoMakesMe() == null)
					{
						var geom = pt?.GetGeometry();
						if (geom != null)
						{
							geom.Frame = relativeAffineTrans * geom.Frame;
							pt.Valid = true;
							logger.Trace($"  SpawnXForm - clipping plane: {pt.Name}");
							afchl.Add(pt);
						}
					}
				}
			}

			ComputationValid = true;
			afchl.Add(this);
			return afchl;
		}

		/// <summary>
		/// No notification is queued when the building blocks notifications for that toy.
		/// </summary>
		private void OnToyRecomputed(Building building, Toy recomputedToy)
		{
			if (!building.NotificationsToBlock.Contains(recomputedToy))
			{
				building.AddComputationToChangeQueue(new BuildingComputationsFinished(recomputedToy));
			}
		}

		/// <summary>
		/// If the inputs from this computable come from a single instrument, this would return it.
		/// It's typically used for specialized operations, like finding target patterns or wedge
		/// indexes. It also serves to locate the instrument to convert cloud data coordinate frames.
		/// </summary>
		public Instrument SoleInputInstrument
		{
			get { return soleInputInstrument; }
			set { soleInputInstrument = value; }
		}

		/// <summary>
		/// Returns the value Compute stored, which is null when clipping planes are bound to
		/// another instrument.
		/// </summary>
		public override Instrument GetSoleInstrument()
		{
			return SoleInputInstrument;
		}

		/// <summary>
		/// This returns a list of the prescribed inputs for this IComputable.
		/// </summary>
		public List<int> GetPrescribedInputs()
		{
			return new List<int> { (int)ECubbyIndices.ClippingBucketCloudBundle, (int)ECubbyIndices.ScanBucketCloudBundle };
		}

		/// <summary>
		/// This returnes a list of the prescribed outputs of this IComputable
		/// </summary>
		public List<int> GetPrescribedOutputs()
		{
			return new List<int>
			{
				(int) ECubbyIndices.MeshOutputCloudBundle,
				(int) ECubbyIndices.FinalMeshCloudBundle,
				(int) ECubbyIndices.VoxelizedCloudCloudBundle,
				(int) ECubbyIndices.GridCloudCloudBundle
			};
		}
		#endregion

		/// <summary>
		/// These explicit interface members forward straight to the base implementations.
		/// </summary>
		Toy IComputable.GetPrescribedChildsToy(int id)
		{
			return base.GetPrescribedChildsToy(id);
		}

		Cubby IComputable.GetPrescribedChild(int id)
		{
			return base.GetPrescribedChild(id);
		}

		List<Cubby> IComputable.GetChildCubbies()
		{
			return base.GetChildCubbies();
		}

		/// <summary>
		/// AdjustCloudsWedgeTransformsByFittingToEachOther sets this, and
		/// ComputeByOnlyTransformingIfPossible requires it before taking the fast path.
		/// </summary>
		private bool dirty;
		public bool Dirty
		{
			get { return dirty; }
			set { dirty = value; }
		}


		/// <summary>
		/// Turned off while offloading and undoing, and restored to its previous value afterwards.
		/// </summary>
		private bool active=true;


		/// <summary>
		/// Holds what UndoOffloadRawScanData needs to reverse an offload.
		/// </summary>
		public class OffloadScanPassesTracker
		{
			public DeletionTracker passesDeletionTracker;
			public MoveCubbiesTracker voxelMoveTracker;
		}

		/// <summary>
		/// Replaces this bundle's own passes with its voxel cloud and turns voxelizing off. Returns
		/// null, changing nothing, when there are no own passes, voxelizing is off or no voxel
		/// cloud exists. The tracker and the extra clip sets are cleared and pointCount reset, so
		/// later reads and Computes start over.
		/// </summary>
		public OffloadScanPassesTracker OffloadRawScanData()
		{
			// With false, the passes of nested bundles are kept.
			var rawScans = GetRawScanPasses(false);
			if (null != rawScans && rawScans.Any() == false)
			{
				return null;
			}
			if (!CreateVoxelizedCloud)
			{
				return null;
			}

			var voxCloud = GetVoxelReducedCloud();
			if (voxCloud == null)
			{
				return null;
			}

			var building = GetBuilding();

			var ret = new OffloadScanPassesTracker();
			voxelCloudTracker = new CloudAccumulatorTracker();
			lastExtraClippingPlaneSet = null;

			var wasActive = ActivelyComputed;
			ActivelyComputed = false;

			var options = new Building.MoveCubbiesOptions() { AllowPrescribedChildrenToMove = true };

			// The holder reference is taken before the move and is still used after it.
			var voxCubbyRef = GetVoxelReducedCloudCubby();

			ret.voxelMoveTracker = building.MoveCubbies(IEnumerableExtensions.YieldList(voxCubbyRef), GetScanBucket(), -1, options);

			// With a sole instrument, the voxel data is re-wrapped as a measured cloud bound to
			// that instrument, while the existing holders are kept.
			if (null != SoleInputInstrument)
			{
				var cc = new MeasuredCloudToy(voxCloud.GetCloudDataObjectUnsafe())
				{
					Name = voxCloud.Name,
					Valid = true,
					ComputationValid = true,
					CloudBaseToWorld = voxCloud.CloudBaseToWorld
				};
				cc.SetInstrument(SoleInputInstrument);

				voxCubbyRef.ReplaceToyKeepingExistingHolders(cc);
			}

			// The deletion is prepared and performed here, and its tracker is kept for undo.
			ret.passesDeletionTracker = building.PrepareToDelete(new DeletionTrackerSettings(), rawScans);
			building.PerformDeletion(ret.passesDeletionTracker);

			ActivelyComputed = wasActive;
			CreateVoxelizedCloud = false;

			pointCount = 0;

			return ret;
		}

		/// <summary>
		/// Reverses the offload steps in opposite order: restore the passes, move the voxel holder
		/// back, then turn a measured cloud back into a plain CloudToy over the same data. A plain
		/// cloud is left unchanged. Voxelizing is then turned back on.
		/// </summary>
		public void UndoOffloadRawScanData(OffloadScanPassesTracker tracker)
		{
			var building = GetBuilding();

			var wasActive = ActivelyComputed;
			ActivelyComputed = false;

			if(tracker.passesDeletionTracker != null)
			{
				building.UndoDeletion(tracker.passesDeletionTracker);
			}

			if (tracker.voxelMoveTracker != null)
			{
				building.UndoMoveCubbies(tracker.voxelMoveTracker);
			}

			var voxCubby = GetVoxelReducedCloudCubby();
			if (voxCubby != null)
			{
				var t = voxCubby.GetToy() as MeasuredCloudToy;
				if (t != null)
				{
					CloudToy ct = new CloudToy(t.GetCloudDataObjectUnsafe())
					{
						Name = t.Name,
						Valid = true,
						CloudBaseToWorld = t.CloudBaseToWorld
					};
					voxCubby.ReplaceToyKeepingExistingHolders(ct);
				}
			}
			ActivelyComputed = wasActive;
			CreateVoxelizedCloud = true;

			pointCount = 0;
		}



		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CloudBundle");

		// This returns true if the given arg clip planes match the last set, within tolerance.
		private bool DoClipPlanesMatchLastSet(List<Plane> planes, IDictionary<CloudToy, ClippingPlaneSet> extraClip)
		{
			List<Plane> l1=null, l2=null;

			if (null != lastExtraClippingPlaneSet)
			{
				if (lastExtraClippingPlaneSet.Count != extraClip.Count)
				{
					return false;
				}
				foreach (var lastPair in lastExtraClippingPlaneSet)
				{
					if (false == extraClip.TryGetValue(lastPair.Key, out ClippingPlaneSet cps))
					{
						return false;
					}
					// A stored null matches only a current null.
					if (lastPair.Value == null)
					{
						if (cps != null)
						{
							return false;
						}
					}
					else
					{
						if (false == lastPair.Value.IsEqualWithinTolerance(cps))
						{
							return false;
						}
					}
				}

			}
			else if (extraClip.Any())
			{
				return false;
			}


			// Comparing in the instrument's frame lets planes and scans that moved together with
			// the instrument still match.
			if ((null != SoleInputInstrument) && (null != lastClippingPlaneSetInInstrument))
			{
				
					// Both of these need to be converted to local space for comparison
					var xForm = !SoleInputInstrument.InstTrans;

					if (planes != null)
					{
						l1 = new List<Plane>();
						foreach (Plane p in planes)
						{
							l1.Add(new Plane { Frame = xForm * p.Frame });
						}
					}
					
					l2 = lastClippingPlaneSetInInstrument;
			}
			else
			{
				l1 = planes;
				l2 = lastClippingPlaneSet;
			}


			// Two missing lists match each other, but one missing list does not match a present
			// one.
			if (l1 == null && l2 == null) return true;
			if ((l1 == null) || (l2 == null)) return false;

			if (l1.Count != l2.Count) return false;

			for (int i = 0; i < l1.Count; i++)
			{
				if (l1[i].IsEqualWithinTolerance(l2[i]) == false)
				{
					return false;
				}
			}


			return true;
		}

		/// <summary>
		/// Without a building nothing is removed.
		/// </summary>
		private void DeleteVoxelReducedCloud()
		{
			var voxToy = GetVoxelReducedCloud();
			if (voxToy == null)
			{
				return;
			}

			var building = GetBuilding();

			building?.RemoveToy(voxToy);
		}

		/// <summary>
		/// A measured voxel cloud is replaced by a plain CloudToy over the same data, with a copy
		/// of its base transform, which drops the instrument link.
		/// </summary>
		public void PostDeserialize()
		{
			// v0.22 included this nutty instrument nugget. Remove it here.

			var voxToy = GetVoxelReducedCloud();
			if (voxToy is MeasuredCloudToy allCloud)
			{
				allCloud.PostDeserialize();

				logger.Info($"Removing instrument from voxel cloud in: {GetPath()}");
				var voxCubby = GetPrescribedChild((int)ECubbyIndices.VoxelizedCloudCloudBundle);
				var cloudByNoMoreInstrumentation = new CloudToy() { Name = voxToy.Name };
				cloudByNoMoreInstrumentation.SwapPointCloud(allCloud.GetCloudDataObjectUnsafe());
				cloudByNoMoreInstrumentation.CloudBaseToWorld = allCloud.CloudBaseToWorld.MakeCopy();


				voxCubby.ReplaceToy(cloudByNoMoreInstrumentation);
			}

		}

		/// <summary>
		/// The voxel cloud is used whenever it exists, even if it is empty. Otherwise the raw
		/// passes' points are concatenated, and (null, null) is returned when there are none.
		/// </summary>
		public (List<PointToy> ptToyList, List<NPoint> cloudPointList) GetPointsForExport()
		{
			var structured = GetVoxelReducedCloud();
			if (structured != null)
			{
				return structured.GetPointsForExport();
			}


			var rawScans = GetRawScanPasses();
			var allPts = new List<NPoint>();
			foreach (var ct in rawScans)
			{
				var exported = ct.GetPointsForExport();
				if ((exported.cloudPointList?.Any()) == true)
				{
					allPts.AddRange(exported.cloudPointList);
				}
			}

			if (allPts.Any())
			{
				return (null, allPts);
			}

			return (null,null);
		}
	}
}
