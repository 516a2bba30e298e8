/*
 * Adapts a voxel cloud to the shared cloud contract, so points are reported per voxel: the count
 * is the voxel count and GetAllPoints yields the voxel points. The voxel size is fixed at
 * construction. The average scan frame direction is stored here beside the cloud and stays null
 * until SetAverageScanFrameDirection is called.
 */
using GARSALIA.Core;
using System;
using System.Collections.Generic;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class CloudDataVoxel : CloudDataBase
    {
        private NVoxelCloud cloud;
        private NUnitVector averageScanFrameDirection;

        public double VoxelSize { get {  return cloud.VoxelSize;} }

        public CloudDataVoxel(double voxSize)
        {
            cloud = new NVoxelCloud(voxSize);
        }
        public CloudDataVoxel(NVoxelCloud voxToSwapIn)
        {
            cloud = voxToSwapIn;
        }

        public void SetAverageScanFrameDirection(NUnitVector scanDirAvg)
        {
            // A copy is stored so that later changes to the caller's vector do not reach this
            // cloud.
            averageScanFrameDirection = scanDirAvg.MakeCopy();
        }

        /// <summary>
        /// Merges another voxel cloud directly, without converting it to points.
        /// </summary>
        public void AddPoints(NVoxelCloud source)
        {
            cloud.AddPoints(source);
        }

        public override CloudDataBase MakeClone()
        {
            // The clone's fresh voxel cloud from the constructor is replaced by a MakeClone copy
            // of this one.
            return new CloudDataVoxel(cloud.VoxelSize) { cloud = cloud.MakeClone() };
        }

        public override void AddPoints(IEnumerable<NPoint> pts)
        {
            cloud.AddPoints(pts);
        }

        public override void Clear()
        {
            cloud.Clear();
        }

        public override ulong RemovePoints(List<ulong> indicesToRemove)
        {
            return cloud.RemovePoints(indicesToRemove);
        }

        public override ulong RemovePoints(NVoxelCloud deletionMask, NTransform cloudToDeletionMask = null)
        {
            return cloud.RemovePoints(deletionMask, cloudToDeletionMask);
        }

        public override List<NPoint> GetPointsByIndex(List<ulong> indices)
        {
            return cloud.GetPointsByIndex(indices);
        }

        public override ulong ComputePointCount()
        {
            return cloud.GetVoxelCount();
        }

        public override bool HasPoints()
        {
            return cloud.HasVoxels();
        }

        public override List<NPoint> GetAllPoints()
        {
            return cloud.GetVoxelPoints();
        }

        public override List<NPoint> GetPointsInBoundingBox(BoundingBox bounds)
        {
            return cloud.GetPointsInBoundingBox(bounds);
        }

        public override NUnitVector GetAverageScanFrameDirection()
        {
            return averageScanFrameDirection;
        }
    }
}
