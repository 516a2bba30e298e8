/*
 * Stores a cloud as an in-memory list of points with an optional parallel list of per-point
 * values, where value i belongs to point i. Values exist only once the bool constructor or
 * SetValues has created the list. That non-null list is what enables regional value queries and
 * statistics. RemovePoints rebuilds both lists in one pass so surviving values stay aligned with
 * their points.
 */
using GARSALIA.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class CloudDataPoints : CloudDataBase
    {
        private List<NPoint> cloud = new List<NPoint>();
        /// <summary>
        /// Null means the cloud carries no values.
        /// </summary>
        private List<double> values;

        public CloudDataPoints() { }
        public CloudDataPoints(bool canHaveValues)
        {
            values = new List<double>();
        }

        public override CloudDataBase MakeClone()
        {
            // Both lists are copied, so the clone can change independently; a null value list
            // stays null.
            CloudDataPoints ret = new CloudDataPoints() { cloud = cloud.ToList() };
            ret.values = values?.ToList();
            return ret;
        }

        public override void AddPoints(IEnumerable<NPoint> pts)
        {
            cloud.AddRange(pts);
        }

        /// <summary>
        /// The points and any values are cleared. A cloud that could hold values still can.
        /// </summary>
        public override void Clear()
        {
            cloud.Clear();
            values?.Clear();
        }

  

        public override ulong RemovePoints(List<ulong> indicesToRemove)
        {
            if (indicesToRemove == null || indicesToRemove.Count < 1)
            {
                return 0;
            }
            // Sorting lets one pass over the cloud match indices in ascending order, advancing
            // nextIndex at each hit. For example, removing [5, 1] from 6 points keeps indices 0,
            // 2, 3 and 4 and returns 2.
            List<ulong> sortedIndices = indicesToRemove.OrderBy(v => v).ToList();
            int i = 0;
            int? nextIndex = (int)sortedIndices[i];
            List<NPoint> remainingPoints = new List<NPoint>();
            List<double> remainingValues = CanHaveRegionalValues() && values != null ? new List<double>() : null;
            // Values are filtered only when there is exactly one per point; otherwise the value
            // list is left unchanged.
            if (remainingValues != null && values.Count != cloud.Count)
            {
                remainingValues = null;
            }
            int numRemoved = 0;
            for (int j = 0; j < cloud.Count; j ++ )
            {
                if (nextIndex.HasValue && j == nextIndex.Value)
                {
                    numRemoved++;
                    if (!sortedIndices.HasIndex(++i))
                    {
                        nextIndex = null;
                    } else
                    {
                        nextIndex = (int)sortedIndices[i];
                    }
                } else
                {
                    remainingPoints.Add(cloud[j]);
                    remainingValues?.Add(values[j]);
                }
            }
            cloud = remainingPoints;
            if (remainingValues != null)
            {
                values = remainingValues;
            }
            return (ulong)numRemoved;
        }

        public override List<NPoint> GetPointsByIndex(List<ulong> indices)
        {
            // Each index is cast to int and read directly, so it must be below the point count or
            // the list indexer throws.
            return indices.Select((t) => cloud[(int)t]).ToList();
        }

        public override ulong ComputePointCount()
        {
            return (ulong)cloud.Count;
        }

        public override bool HasPoints()
        {
            return cloud.Any();
        }

        public override List<NPoint> GetAllPoints()
        {
            // Returns a copy, so callers can change the list without touching the cloud.
            return cloud.ToList();
        }

        public override List<double> GetAllValues()
        {
            return values?.ToList();
        }

        public override bool SetValues(IEnumerable<double> valuesIn)
        {
            // Replaces the values wholesale, which also turns on regional values.
            values = valuesIn.ToList();
            return true;
        }

        public override bool CanHaveRegionalValues()
        {
            return values != null;
        }

        public override List<double> GetRegionalValues(NVector center, double radius)
        {
            if (!CanHaveRegionalValues() || values == null)
            {
                return null;
            }
            // Comparing squared distances avoids a square root. For example, radius 2 gives 4, so
            // a point at squared distance 3 is included and one at 5 is not. NaN values and points
            // beyond the end of the value list are skipped.
            double squaredRadius = radius * radius;
            var centerPt = center.ToNPoint();
            List<double> retVals = new List<double>();
            for (int i = 0; i < cloud.Count; i++)
            {
                if (values.HasIndex(i) && !double.IsNaN(values[i]))
                {
                    if (cloud[i].SquaredDistance(centerPt) <= squaredRadius)
                    {
                        retVals.Add(values[i]);
                    }
                }
            }
            return retVals;
        }

        public override StatisticsDouble ComputeRegionalValueStatistics()
        {
            if (!CanHaveRegionalValues())
            {
                return null;
            }
            // The statistics cover every stored value, not just one region.
            return new StatisticsDouble(values);
        }

    }
}
