/*
 * Defines the shared contract for point cloud storage, implemented below by a plain point list, a
 * scan-line cloud and a voxel cloud. Every subclass must supply the abstract members. The virtual
 * members return null, false or 0 by default, which callers should read as the feature not being
 * supported by that storage.
 */
using GARSALIA.Core;
using System;
using System.Collections.Generic;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public abstract class CloudDataBase : IRegionalValues
    {
        public abstract CloudDataBase MakeClone();
        public abstract ulong ComputePointCount();
        public abstract bool HasPoints();
        public abstract List<NPoint> GetAllPoints();
        public virtual List<double> GetAllValues() { return null; }
        public abstract void AddPoints(IEnumerable<NPoint> pts);
        public virtual bool SetValues(IEnumerable<double> values) { return false; }
        public abstract void Clear();
        public abstract ulong RemovePoints(List<ulong> indicesToRemove);
        public virtual NUnitVector GetAverageScanFrameDirection() { return null; }
        public virtual List<NPoint> GetPointsInBoundingBox(BoundingBox bounds) { return null; }
        public virtual List<NPoint> GetPointsByIndex(List<ulong> indices) { return null; }
        public virtual ulong RemovePoints(NVoxelCloud deletionMask,  NTransform cloudToDeletionMask = null)
        {
            return 0;
        }
        /// <summary>
        /// By default this builds a new scanned cloud holding all points through one AddPoints
        /// call. Overrides may return their own stored cloud instead.
        /// </summary>
        public virtual NScannedPointCloud GetAsNScannedPointCloud()
        {
            NScannedPointCloud ret = new NScannedPointCloud();
            ret.AddPoints(GetAllPoints());
            return ret;
        }

        /// <summary>
        /// By default only the line's points are kept, so the line structure is lost unless a
        /// subclass overrides this.
        /// </summary>
        public virtual void AddScanLine(NScanLine newLine)
        {
            AddPoints(newLine.points);
        }

        public virtual bool CanHaveRegionalValues()
        {
            return false;
        }

        public virtual List<double> GetRegionalValues(NVector center, double radius)
        {
            return null;
        }

        public virtual StatisticsDouble ComputeRegionalValueStatistics()
        {
            return null;
        }
    }
}
