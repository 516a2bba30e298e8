using System;
using System.Linq;
using System.Drawing.Drawing2D;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using GARSALIA.Optimization;

namespace GARSALIA.Data.Metrology
{
	/// <summary>
	/// The cloud class intended to interface with the GUI. Internatly it holds a CloudDataBase object
	/// that keeps the data.
	/// </summary>
	[Serializable]
	public class CloudToy : PhysicalToy, IRegionalValues, IPostDeserialize, IExportablePoints, ICalloutTarget
	{
		public override string DescriptiveName
		{
			get { return Strings.Point_Cloud; }
		}

		/// <summary>
		/// Placement of the cloud base in the world; null stands for identity. Setting it bumps the
		/// revision and drops the cached spatial index.
		/// </summary>
		public NScalingTransform CloudBaseToWorld
		{
			get
			{
				return cloudBaseToWorld;
			}
			set
			{
				cloudBaseToWorld = value;
				MarkRevision();
			}
		}
		private NScalingTransform cloudBaseToWorld = null;

		/// <summary>
		/// Extra transform applied before CloudBaseToWorld; null stands for identity. Setting it
		/// also bumps the revision.
		/// </summary>
		public NScalingTransform WedgedCloudToCloudBase
		{
			get
			{
				return wedgedCloudToCloudBase;
			}
			set
			{
				wedgedCloudToCloudBase = value;
				MarkRevision();
			}
		}
		private NScalingTransform wedgedCloudToCloudBase = null;

		public DateTime? TimeStamp
		{
			get { return timeStamp; }
			set { timeStamp = value; }
		}
		private DateTime? timeStamp = null;

		/// <summary>
		/// Returns a copy of the wedge transform or an identity transform, so the value cannot be changed by side effect.
		/// </summary>
		public NScalingTransform GetWedgedCloudToCloudBaseOrIdentity()
		{
			return (GetWedgedCloudToCloudBaseOrNull() ?? new NScalingTransform());
		}

		/// <summary>
		/// Returns a copy of the wedge transform or null, so the value cannot be changed by side effect.
		/// </summary>
		public NScalingTransform GetWedgedCloudToCloudBaseOrNull()
		{
			NScalingTransform result = WedgedCloudToCloudBase;
			if (result == null)
				return null;

			return result.MakeCopy();
		}

		/// <summary>
		/// Returns concatenated transforms or an indentity transform.
		/// </summary>
		public NScalingTransform GetCloudToWorldOrIdentity()
		{
			return (GetCloudToWorldOrNull() ?? new NScalingTransform());
		}

		/// <summary>
		/// Returns concatenated transforms or null.
		/// </summary>
		public NScalingTransform GetCloudToWorldOrNull()
		{
			// With only one transform set, a copy of that one is returned, so callers never hold
			// the stored instance.
			if (CloudBaseToWorld == null && WedgedCloudToCloudBase == null)
				return null;

			if (CloudBaseToWorld == null)
				return WedgedCloudToCloudBase.MakeCopy();

			if (WedgedCloudToCloudBase == null)
				return CloudBaseToWorld.MakeCopy();

			// Wedge is applied first, then the base transform: world = CloudBaseToWorld *
			// WedgedCloudToCloudBase.
			return CloudBaseToWorld * WedgedCloudToCloudBase;
		}

		/// <summary>
		/// Returns cloud base transforms unwedged.  Returns null if no transform specified.
		/// </summary>
		public NScalingTransform GetCloudToWorldWithoutWedgeOrNull()
		{
			if (CloudBaseToWorld == null)
				return null;

			// Only the base transform is copied here; the wedge is ignored even when it is set.
			return cloudBaseToWorld.MakeCopy();
		}

		public virtual void AdjustCloudsWedgedCloudToCloudBaseTransforms(NScalingTransform trans)
		{
			// Pre-multiplies the inverse of trans onto the current wedge (identity when unset), so
			// the wedge cancels a later application of trans.
			NScalingTransform xform = !trans * GetWedgedCloudToCloudBaseOrIdentity();
			WedgedCloudToCloudBase = xform;
		}

		public override Instrument GetSoleInstrument()
		{
			var cb = GetCloudBundle(onlyScanPasses: false);
			if (cb != null)
				return cb.SoleInputInstrument;

			return null;
		}

		private CloudDataBase CloudData
		{
			get
			{
				return cloudData;
			}
			set
			{
				cloudData = value;
				MarkRevision();
			}
		}
		private CloudDataBase cloudData = null;

		public CloudToy MakeClone()
		{
			CloudDataBase clonedCloud;

			// Locks only the read of the data; the clone gets a fresh CloudToy with no transforms
			// or parent.
			lock (this) // Should really destructively clone so we don't have to lock
			{
				clonedCloud = CloudData.MakeClone();
			}

			var retVal = new CloudToy();
			retVal.SwapPointCloud(clonedCloud);
			return retVal;
		}

		public void SwapPointCloud(CloudDataBase newCloud)
		{
			lock (this)
			{
				CloudData = newCloud;
			}
		}

		public void SwapPointCloud(CloudToy sourceCloud)
		{
			lock (this)
			{
				// The data object is shared with sourceCloud, not copied, so later edits through
				// either toy affect both.
				CloudData = sourceCloud.CloudData;
			}
		}

		/// <summary>
		/// Returns the live data object; the lock covers only the read, not later use by the
		/// caller.
		/// </summary>
		public CloudDataBase GetCloudDataObjectUnsafe()
        {
			lock (this)
            {
				return CloudData;
            }
        }

		public void AddScanLine(NScanLine newLine)
		{
			lock (this)
			{
				CloudData.AddScanLine(newLine);
				MarkRevision();
			}
		}

		public void AddPoints(IEnumerable<NPoint> pts)
		{
			lock (this)
			{
				CloudData.AddPoints(pts);
				MarkRevision();
			}
		}

		public ulong ComputePointCount()
		{
			lock (this)
			{
				return CloudData.ComputePointCount();
			}
		}

		public bool HasPoints()
		{
			lock (this)
			{
				return CloudData.HasPoints();
			}
		}

		public NUnitVector GetAverageScanFrameDirection()
		{
			lock (this)
			{
				// The average direction is in the cloud frame; it is mapped as a free vector so
				// translation does not apply, then renormalized.
				var avgInCoFrame = CloudData.GetAverageScanFrameDirection();
				if (avgInCoFrame == null)
					return null;

				return (GetCloudToWorldOrIdentity() * (NFreeVector)avgInCoFrame).ToUnitVector();
			}
		}

		public bool HasScanLines()
		{
			lock (this)
			{
				return (CloudData is CloudDataScanLines);
			}
		}

		public List<NPoint> GetPointsByIndex(List<ulong> indices)
		{
			lock (this)
			{
				return CloudData.GetPointsByIndex(indices);
			}
		}

		public List<NPoint> GetAllPoints()
		{
			lock (this)
			{
				return CloudData.GetAllPoints();
			}
		}


		public CloudDataVoxel GetVoxelCloud()
		{
			lock (this)
			{
				return (CloudData as CloudDataVoxel);
			}
		}

		public CloudToy()
		{
			CloudBaseToWorld = null;
			CloudData = new CloudDataScanLines();
			// Setting CloudData above already bumped the revision, so the counter is reset to zero
			// here.
			_revisionLevel = 0;
		}

		public CloudToy(CloudDataBase sourceCloud)
		{
			CloudBaseToWorld = null;
			CloudData = sourceCloud;
			_revisionLevel = 0;
		}

		/// <summary>
		/// Attention, creating a cloud this way can be dangerous -- it does not make a copy
		/// of the scan cloud. Any manipulation of the source's scan clout will also affect
		/// thus cloud -- Use the assignment operator instead
		/// </summary>
		public CloudToy(CloudToy source)
		{
			Set(source);
		}

		public override void SetPhysicalProperties(PhysicalToy source)
		{
			base.SetPhysicalProperties(source);

			CloudToy sourcePC = source as CloudToy;
			if (sourcePC != null)
			{
				CloudBaseToWorld = (sourcePC.CloudBaseToWorld == null ? null : sourcePC.CloudBaseToWorld.MakeCopy());
				WedgedCloudToCloudBase = (sourcePC.wedgedCloudToCloudBase == null ? null : sourcePC.wedgedCloudToCloudBase.MakeCopy());
				// Unlike SwapPointCloud, this clones the data so the two toys do not share points.
				CloudData = (sourcePC.CloudData == null ? null : sourcePC.CloudData.MakeClone());
			}
		}


		/// <summary>
		/// Returns all clipping planes with the clipping planes in the cloud coordinate system (i.e., the wedge isn't applied)
		/// </summary>
		public List<Plane> GetClippingPlanesInCloudFrameWithoutWedge()
		{
			var planes = this.GetClippingPlanes();
			if (planes == null)
				return null;

			// The wedge is left out because clip planes are tested against raw cloud-frame points,
			// before any transform.
			var cloudWedge = GetCloudToWorldWithoutWedgeOrNull();   // Note: This is a copy not a reference to the cloud wedge
			if (cloudWedge == null)
				return planes;

			var transform = !cloudWedge;

			foreach (var plane in planes)
			{
				// Planes are modified in place; this relies on GetClippingPlanes handing back
				// planes the caller may change.
				plane.Frame = transform * plane.Frame;
			}

			return planes;
		}

		// This function returns all clipping planes in the cloud, but it's local
		// coordinate system, i.e. NOT with the cloud wedge
		private List<Plane> GetClippingPlanes()
		{
			CloudBundle cloudBundle = GetCloudBundle();

			if (cloudBundle == null)
				return null;

			return cloudBundle.GetClippingPlanes();
		}

		/// <summary>
		/// Returns the cloud bundle that contains the cloud. This works for any clouds in a "scan pass" as well. If the
		/// cloud isn't part of a scan pass, it also works if the cloud is input multiple levels below bundle (required
		/// for trafo clouds)
		/// </summary>
		public CloudBundle GetCloudBundle(bool onlyScanPasses = true)
		{
			Thing parentThing = GetParent();

            // This works for clouds that have not been scanned yet, no scan pass container, 
            // but only if we allow clouds that are more than 1 level below the bundle
            if (!onlyScanPasses && parentThing is CloudBundle bundle)
				return bundle;

			var inputBucket = parentThing as InputBucket;
			if (inputBucket != null) // anything in a scan pass will live here
			{
				parentThing = inputBucket.GetParent();
				return parentThing as CloudBundle;
			}

			return null;
		}

		/// <summary>
		/// Returns the cloud bundle if the cloud is scanned (i.e., in a ScanPassContainer)
		/// </summary>
		public CloudBundle GetCloudBundleThatContainsMe()
		{
			Thing parentThing = GetParent();

			var inputBucket = parentThing as InputBucket;
			if (inputBucket != null) // anything in a scan pass will live here
			{
				parentThing = inputBucket.GetParent();
				return (parentThing as CloudBundle);
			}

            // Unlike GetCloudBundle, a direct bundle parent is always accepted here.
            if (parentThing is CloudBundle bundle)
                return bundle;

            return null;
		}

		public List<NPoint> GetAllPointsInCloudFrame()
		{
			lock (this)
			{
				return CloudData.GetAllPoints();
			}
		}

		public List<double> GetAllValues()
		{
			lock (this)
			{
				return CloudData.GetAllValues();
			}
		}

		
		
		public void Clear()
		{
			lock (this)
			{
				CloudData.Clear();
				MarkRevision();
			}
		}

		/// <summary>
		/// This functions creates a copy of the source clouds that only contains
		/// the clipped scan points (as specified within this objet). The cloud
		/// to world transform is applied to the returned cloud.
		/// </summary>
		public NScannedPointCloud GetClippedScanCloudInWorldFrame()
		{
			var clipPlanes = GetClippingPlanesInCloudFrameWithoutWedge();
			// An empty plane list gives a null clipper, meaning no points are clipped.
			var clipper = ((clipPlanes != null) && (clipPlanes.Count > 0)) ? new ClippingPlaneSet(clipPlanes) : null;
			var points = new NScannedPointCloud();

			lock (this)
			{
				// A null conversion result leaves an empty cloud, so callers never get null.
				var scanPointCloud = cloudData.GetAsNScannedPointCloud();
				if(scanPointCloud != null)
				{
				 	points = scanPointCloud.GetClippedCloud(clipper);
                    var cloudWedge = GetCloudToWorldOrNull();

                    if (cloudWedge != null)
				 	    points.TransformPoints(cloudWedge);
				}
			}
			return points;
		}

		/// <summary>
		/// Same as above but only the cloud wedge is applied
		/// </summary>
		public NScannedPointCloud GetClippedScanCloudWithWedge()
		{
			var clipPlanes = GetClippingPlanesInCloudFrameWithoutWedge();
			var clipper = ((clipPlanes != null) && (clipPlanes.Count > 0)) ? new ClippingPlaneSet(clipPlanes) : null;
			var points = new NScannedPointCloud();

			lock (this)
			{
				var scanPointCloud = cloudData.GetAsNScannedPointCloud();
				if(scanPointCloud != null)
				{
				 	points = scanPointCloud.GetClippedCloud(clipper);
					var cloudWedge = GetWedgedCloudToCloudBaseOrNull();

					if(cloudWedge != null)
					    points.TransformPoints(cloudWedge);
				}
			}
			return points;
		}

		/// <summary>
		/// Returns all points from this cloud in the cloud wedge's frame (this is hopefully the local frame of the registration target)
		/// The points are clipped and transformed
		/// </summary>
		public List<NPoint> GetClippedPointsInWedgeFrame()
		{
			var cloudToWedge = GetWedgedCloudToCloudBaseOrNull();
			var clipPlanes = GetClippingPlanesInCloudFrameWithoutWedge();
			var clipper = ((clipPlanes != null) && (clipPlanes.Count > 0)) ? new ClippingPlaneSet(clipPlanes) : null;
			List<NPoint> allPointsInWedgeFrame;
			// Only the copy of the points is taken under the lock; clipping and transforming run
			// outside it.
			lock (this)
			{
				allPointsInWedgeFrame = CloudData.GetAllPoints();
			}
			// Clipping tests untransformed cloud-frame points, before the wedge is applied.
			var returnList = allPointsInWedgeFrame
							 .Where(pt => (clipper == null) || !clipper.IsPointClipped(pt))
							 .Select(pt => (cloudToWedge == null) ? pt : cloudToWedge * pt)
							 .ToList();

			return returnList;
		}
		
		/// <summary>
		/// Returns all clipped points from this cloud, transformed to the world frame
		/// </summary>
		public List<NPoint> GetClippedPointsInWorldFrame()
		{
			var cloudToWorld = this.GetCloudToWorldOrNull();
			var clipPlanes = GetClippingPlanesInCloudFrameWithoutWedge();
			var clipper = ((clipPlanes != null) && (clipPlanes.Count > 0)) ? new ClippingPlaneSet(clipPlanes) : null;
			List<NPoint> allPointsInCloudFrame;
			lock (this)
			{
				allPointsInCloudFrame = CloudData.GetAllPoints();
			}
			var returnList = allPointsInCloudFrame
				.Where(pt => (clipper == null) || !clipper.IsPointClipped(pt))
				.Select(pt => (cloudToWorld == null) ? pt : cloudToWorld * pt)
				.ToList();

			return returnList;
		}

		/// <summary>
		/// Returns the number of indicies removed.  Note, you may provide a list with dupes, and the return may not equal the size of the passed list.
		/// </summary>
		public ulong RemovePoints(List<ulong> indicesToRemove)
		{
			lock (this)
			{
				ulong result = CloudData.RemovePoints(indicesToRemove);
				MarkRevision();
				return result;
			}
		}

		/// <summary>
		/// Returns the number of indicies removed.  Note, you may provide a mask with multiple points in the same voxel, and the return may not equal the size of the mask.
		/// </summary>
		public ulong RemovePoints(NVoxelCloud deletionMask, NScalingTransform maskToWorld = null)
		{
			lock (this)
			{
				// The full cloud-to-world transform is passed, taken into the mask's frame (world
				// when maskToWorld is null).
				var xform = maskToWorld == null ? GetCloudToWorldOrNull() : !maskToWorld * GetCloudToWorldOrIdentity();
				ulong result = CloudData.RemovePoints(deletionMask, xform);
				MarkRevision();
				return result;
			}
		}

		public bool CanHaveRegionalValues()
		{
			lock (this)
			{
				return CloudData.CanHaveRegionalValues();
			}
		}

		public List<double> GetRegionalValues(NVector center, double radius)
		{
			lock (this)
			{
				return CloudData.GetRegionalValues(center, radius);
			}
		}

		public StatisticsDouble ComputeRegionalValueStatistics()
		{
			lock (this)
			{
				return CloudData.ComputeRegionalValueStatistics();
			}
		}

		public override bool TransformToy(NScalingTransform deltaTransInWorld)
		{
			// A null base is treated as identity before the delta is applied in world coordinates.
			var targetFrame = this.CloudBaseToWorld ?? new NScalingTransform();
			this.CloudBaseToWorld = deltaTransInWorld * targetFrame;
			// Normalizes the product so repeated deltas do not pile up numerical drift.
			this.CloudBaseToWorld.Normalize();
			return true;
		}

		#region BoundingBox, PointsInBoundingBox, NodesThatContainPoints

		// This functions gets all points of the scan cloud that
		// are in the given bounding box. If clippings planes are
		// set, the function only returns the points inside the
		// clipped bounding box, so the points are inside the bounding
		// box as well as of the clipping. The bounding box is expected
		// to be in the world frame
		public List<NPoint> GetPointsInBoundingBox(BoundingBox boundsInWorld)
		{
			BoundingBox newBoundsInCloudFrame = new BoundingBox(boundsInWorld);
			// find the transform back to the cloud's frame of reference (pre-wedge)
			var transform = this.GetCloudToWorldOrNull();
			// The box is mapped into the cloud frame so it can be compared with stored points.
			if (transform != null)
				newBoundsInCloudFrame.Map(!transform);

			// this is an expensive operation, and I may have already done it.  Those clouds will return non-null.
			List<NPoint> pointsInBoundingBox = CloudData.GetPointsInBoundingBox(newBoundsInCloudFrame);

			// if I couldn't find an optimized search output, lets create an OSE
			if (pointsInBoundingBox == null)
			{
				List<int> pointIndices;
                // Fallback builds a spatial index over all points, cached until the next
                // MarkRevision.
                pointsInBoundingBox = this.SpatiallyQueryableCloud.GetPointsInBoundingBox(newBoundsInCloudFrame, out pointIndices);
            }
			// we can't assume that all points in the box are valid, due to clipping and wedges
            var clipPlanes = GetClippingPlanesInCloudFrameWithoutWedge();

            var clipper = ((clipPlanes != null) && (clipPlanes.Count > 0)) ? new ClippingPlaneSet(clipPlanes) : null;
            // Clipping is done in the cloud frame; survivors are then mapped to world.
            var returnList = pointsInBoundingBox
                .Where(nPoint => (clipper == null) || !clipper.IsPointClipped(nPoint))
                .Select(nPoint => (transform == null) ? nPoint : transform * nPoint)
                .ToList();

			return returnList;
		}

		#endregion

        /// <summary>
        /// The index is not serialized; it is rebuilt on demand from the points.
        /// </summary>
        [NonSerialized]
        private GARSALIA.Core.CloudSpatialQuery spatiallyQueryableCloud = null;
        private GARSALIA.Core.CloudSpatialQuery SpatiallyQueryableCloud
        {
            get
            {
                if (spatiallyQueryableCloud == null)
                {
                    spatiallyQueryableCloud =
                        new GARSALIA.Core.CloudSpatialQuery(this.GetAllPoints());
                }
                return spatiallyQueryableCloud;
            }
        }

		public void MarkRevision()
		{
			// Drops the cached index so queries cannot see stale points.
			spatiallyQueryableCloud = null;
			System.Threading.Interlocked.Increment(ref _revisionLevel);
			this.ClearMyCalloutsCaches();
		}

		private long _revisionLevel = 1;

		/// <summary>
		/// Represents the number of times a cloud has been modified.  It should be used as a cheap comparator to see if two clouds siblings because
		/// you can only compare clouds of the same heritage.
		/// </summary>
		public long RevisionLevel => System.Threading.Interlocked.Read(ref _revisionLevel);

		/// <summary>
		/// Runs before field data is read, so a stored counter value still overrides this default.
		/// </summary>
		[OnDeserializing]
		protected void SetDefaults(StreamingContext c = default(StreamingContext))
        {
			_revisionLevel = 1;
        }

		// Older storage of the points, converted in PostDeserialize
		private NScannedPointCloud pointCloud = null;

        public void PostDeserialize()
		{
			// Streams holding only the older pointCloud field are converted once into scan-line
			// data; the older field is then cleared.
			if (cloudData == null)
			{
				cloudData = (pointCloud != null) ? new CloudDataScanLines(pointCloud) : new CloudDataScanLines();
				pointCloud = null;
			}
		}

		/// <summary>
		/// Used when a "Pt Value" is added to the cloud and the cloud didn't
		/// have one before. This can happing after an partial average for example.
		/// </summary>
		public void AllocateValuesList()
		{
			CloudData.SetValues(new List<double>());
		}

		#region Callouts

		public override List<CalloutToy> GetMyCallouts()
		{
			var solidCalloutList = base.GetMyCallouts();
            var calloutNode = GetCalloutNode();
            if (calloutNode != null)
            {
                solidCalloutList.AddRange(calloutNode.GetSpecificChildToysAndDrillContainers<CalloutToy>());
            }
            return solidCalloutList;
		}
		#endregion

		public (List<PointToy> ptToyList, List<NPoint> cloudPointList) GetPointsForExport()
		{
			var allPoints = GetClippedPointsInWorldFrame();
			// No point toys are exported, only the clipped world-frame points.
			return (null, allPoints);
		}

		#region private members ---

		private static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("CloudToy");
		#endregion
	}
}
