/*
 * Adapts a scanned point cloud made of scan lines to the shared cloud contract, passing almost
 * every call straight to the wrapped cloud. Points are added as whole scan lines, so the line
 * structure is kept. SetValues is refused, so values can only come from the scanned cloud itself.
 */
using GARSALIA.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class CloudDataScanLines: CloudDataBase
    {
        private NScannedPointCloud cloud = new NScannedPointCloud();

        public CloudDataScanLines() { }
        public CloudDataScanLines(NScannedPointCloud source)
        {
            cloud = source;
        }

        /// <summary>
        /// Returns the wrapped cloud field rather than a MakeClone copy.
        /// </summary>
        public NScannedPointCloud  GetNScannedPointCloudTemp()
        {
            return cloud;
        }

        public override CloudDataBase MakeClone()
        {
            return new CloudDataScanLines() { cloud = cloud.MakeClone()};
        }

        public override void AddPoints(IEnumerable<NPoint> pts)
        {
            // Each batch of points becomes one new scan line.
            cloud.AddScanLine(new NScanLine() { points = pts.ToList() });
        }

        public override void Clear()
        {
            cloud.Clear();
        }
        
        public override ulong RemovePoints(List<ulong> indicesToRemove)
        {
            return cloud.RemovePoints(indicesToRemove);
        }
        
        public override List<NPoint> GetPointsByIndex(List<ulong> indices)
        {
            return cloud.GetPointsByIndex(indices);
        }
        
        public override ulong RemovePoints(NVoxelCloud deletionMask, NTransform cloudToDeletionMask = null)
        {
            return cloud.RemovePoints(deletionMask, cloudToDeletionMask);
        }

        public override ulong ComputePointCount()
        {
            return cloud.ComputePointCount();        
        }

        public override bool HasPoints()
        {
            return cloud.HasData();
        }

        public override List<NPoint> GetAllPoints()
        {
            return cloud.GetAllPoints();
        }

        public override void AddScanLine(NScanLine newLine)
        {
            // The line is passed on whole, whereas the base version would keep only its points.
            cloud.AddScanLine(newLine);
        }

        public override List<double> GetAllValues()
        {
            return cloud.GetAllValues();
        }

        public override NUnitVector GetAverageScanFrameDirection()
        {
            return cloud.GetAverageScanFrameDirection();
        }

        public override bool SetValues(IEnumerable<double> values)
        {
            // Values cannot be set on this storage; false tells the caller nothing changed.
            return false;
        }

        public override bool CanHaveRegionalValues()
        {
            return cloud.CanHaveRegionalValues();
        }

        public override List<double> GetRegionalValues(NVector center, double radius)
        {
            return cloud.GetRegionalValues(center, radius);
        }

        public override StatisticsDouble ComputeRegionalValueStatistics()
        {
            return cloud.ComputeRegionalValueStatistics();
        }

        public override NScannedPointCloud GetAsNScannedPointCloud()
        {
            // Returns the stored cloud instead of building a new one as the base does.
            return cloud;
        }
    }


}
