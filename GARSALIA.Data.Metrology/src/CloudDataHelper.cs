/*
 * Extension helpers that gather, transform, clip and voxelize point clouds, running the heavy
 * steps with Parallel.For capped at GarsaliaParallelProcessing.GetNumComputationThreads. Parallel
 * work writes only into per-index array slots or private objects and is merged on the calling
 * thread afterwards. As a result, the output keeps input order and shared clouds are written by
 * one thread at a time.
 */
using GARSALIA.Core;
using GARSALIA.Logging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

namespace GARSALIA.Data.Metrology
{
    public static class CloudDataHelper
    {
        static readonly ILogIt logger = LogItFactory.Instance.GetLogger("CloudDataHelper");

        public static List<NPoint> GetLimitedNumberOfClippedCloudPoints(this IEnumerable<CloudToy> cloudsIn, int maxPointCount = 0)
        {
            Stopwatch sw = Stopwatch.StartNew();
            List<CloudToy> clouds = cloudsIn.ToList();
            List<NPoint>[] ptsFromClouds = new List<NPoint>[clouds.Count];
            var poptions = new ParallelOptions { MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads() };
            // Each cloud writes only its own slot, so no locking is needed and the concatenation
            // below follows input order.
            Parallel.For(0, clouds.Count, poptions, (int i) =>
            {
                ptsFromClouds[i] = clouds[i].GetClippedPointsInWorldFrame();
            });
            List<NPoint> allClippedPoints = new List<NPoint>();
            foreach (var ptList in ptsFromClouds)
            {
                allClippedPoints.AddRange(ptList);
            }
            // A maxPointCount of 0 or less means no limit. For example, 10,000 points with a limit
            // of 2,000 are reduced by GetLimitedSubset, and the sizes and elapsed time are traced.
            if (maxPointCount > 0 && allClippedPoints.Count > maxPointCount)
            {
                List<NPoint> ret =  allClippedPoints.GetLimitedSubset(maxPointCount).ToList();
                logger.Trace(string.Format("Limited Number Of Cloud Points.  Initial {0}, Requested {1}, Yielded {2}, took {3}", allClippedPoints.Count, maxPointCount, ret.Count, sw.Elapsed));
                return ret;
            }
            return allClippedPoints;
        }

        public static List<NPoint> TransformPoints(this IEnumerable<NPoint> pts, NScalingTransform trans)
        {
            return pts.Select(nPoint => trans * nPoint).ToList();
        }

        /// <summary>The items in order, in consecutive chunks of chunkSize (the last one may be shorter).</summary>
        private static List<List<T>> Split<T>(this List<T> items, int chunkSize)
        {
            var chunks = new List<List<T>>();
            // For 120 items and a chunkSize of 50, this yields the ranges 0-49, 50-99 and 100-119.
            // chunkSize must be positive or the loop never advances.
            for (int i = 0; i < items.Count; i += chunkSize)
            {
                chunks.Add(items.GetRange(i, Math.Min(chunkSize, items.Count - i)));
            }
            return chunks;
        }
    
        public static void AddNScannedPointCloudToVoxelCloud(NVoxelCloud vox, NScannedPointCloud scan, bool parallel = true, int linesInChunk = 50)
        {
            // Chunking is used only when there are more lines than fit in one chunk; otherwise all
            // points go straight into vox.
            if (parallel && scan.Lines.Count > linesInChunk)
            {
                int numAllowedParallelThreads = GarsaliaParallelProcessing.GetNumComputationThreads();
                var parallelLines = scan.Lines.Split(linesInChunk);
                NVoxelCloud[] parallelVoxels = new NVoxelCloud[parallelLines.Count];
                logger.Trace( string.Format("voxelizing in parallel with {0} chunks of {1} lines", parallelLines.Count, linesInChunk));
                var poptions = new ParallelOptions { MaxDegreeOfParallelism = GarsaliaParallelProcessing.GetNumComputationThreads() };
                // Each chunk fills its own voxel cloud with the target's voxel size, so vox itself
                // is never written from worker threads.
                Parallel.For(0, parallelLines.Count, poptions, (int i) =>
                {
                    NVoxelCloud parallelVox = new NVoxelCloud(vox.VoxelSize);
                    foreach (var scanLine in parallelLines[i])
                    {
                        parallelVox.AddPoints(scanLine.points);
                    }
                    parallelVoxels[i] = parallelVox;
                });
                // The chunk clouds are merged one at a time on the calling thread, in chunk order.
                foreach (var pVox in parallelVoxels)
                {
                    vox.AddPoints(pVox);
                }
            } else
            {
                vox.AddPoints(scan.GetAllPoints());
            }
        }

        
        public static List<NPoint> GetClippedCloud(this List<NPoint> fullCloud, IClippingSet clip )
        {
            // Keeps the points for which IsPointClipped is false, in their original order.
            return fullCloud.Where(nPoint => !clip.IsPointClipped(nPoint)).ToList();
        }
    }
}
