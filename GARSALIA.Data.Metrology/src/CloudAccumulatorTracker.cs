using GARSALIA.Core;
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Tracks additions to a ToyCloud list.
    /// </summary>
    public class CloudAccumulatorTracker
    {
        /// <summary>
        /// The list of clouds used in the accumulator test.
        /// If the clouds used differ between two lists, then one list cannot be a sub set of the other list.
        /// </summary>
        public IEnumerable<CloudToy> CloudsUsed => contributors.Select(p => p.cloud);

        /// <summary>
        /// List of clouds.
        /// </summary>
        public readonly GarsaliaThreadSafeList<CloudAccumulatorContributor> contributors =
            new GarsaliaThreadSafeList<CloudAccumulatorContributor>();

        /// <summary>
        /// First, verify that the cloud accumulator tracker's clouds used are all in the newList.
        /// Second, verify that the number of points in the tracked clouds do not differ from the clouds in the newList.
        /// </summary>
        /// <param name="allClouds"></param>
        /// <returns>If not all the clouds in the tracker are in the newList, null.  Otherwise, all the clouds in the
        /// newList that represent a difference between the tracked list and newList.</returns>
        public List<CloudToy> DetermineCloudsToAdd(List<CloudToy> allClouds)
        {
            // The tracked clouds must be a prefix of allClouds, so a shorter list can never match.
            if (allClouds.Count < contributors.Count)
            {
                return null;
            }
            // -1 means no match. Every mismatch resets it, so any single difference returns null.
            int lastIndexMatched = -1;
            for (int iCloud = 0; iCloud < contributors.Count; iCloud++)
            {
                CloudAccumulatorContributor contrib = contributors[iCloud];
                if (allClouds.HasIndex(iCloud) == false)
                {
                    lastIndexMatched = -1;
                    break;
                }
                CloudToy cloud = allClouds[iCloud];
                // The same cloud must sit at the same position it had when it was tracked.
                if (contrib.cloud != cloud)
                {
                    lastIndexMatched = -1;
                    break;
                }
                // The cloud gained or lost points since it was tracked, so earlier accumulation no
                // longer holds.
                if (contrib.count != cloud.ComputePointCount())
                {
                    lastIndexMatched = -1;
                    break;
                }
                NScalingTransform aWedge = contrib.wedgeTrans;
                NScalingTransform bWedge = cloud.WedgedCloudToCloudBase;
                bool wedgeGood = false;
                // Two null wedges match. A null against a non-null wedge never matches. Otherwise
                // they must agree within tolerance.
                if(aWedge == null && bWedge == null)
                {
                    wedgeGood = true;
                }
                else if(aWedge == null || bWedge == null)
                {
                    wedgeGood = false;
                }
                else if(aWedge.IsEqualWithinTolerance(bWedge))
                {
                    wedgeGood = true;
                }

                if (wedgeGood == false)
                {
                    lastIndexMatched = -1;
                    break;
                }
                lastIndexMatched = iCloud;
            }
            // if no match found, return.
            if (lastIndexMatched < 0)
            {
                // An empty tracker also gets here, because the loop never runs. That is why the
                // first call after Reset returns null.
                return null;
            }
            // create list of clouds to add.
            List<CloudToy> cloudsToAdd = new List<CloudToy>();
            // This returns only the clouds after the matched prefix. With 3 tracked and 5 given,
            // it returns indices 3 and 4. With equal counts it returns an empty list.
            for (int uscs2Index = lastIndexMatched + 1; uscs2Index < allClouds.Count; uscs2Index++)
            {
                cloudsToAdd.Add(allClouds[uscs2Index]);
            }
            return cloudsToAdd;
        }

        /// <summary>
        /// Clear out this tracker so that the next call for DetermineCloudsToAdd returns null.
        /// </summary>
        public void Reset()
        {
            contributors.Clear();
        }

        /// <summary>
        /// Updates the underlying list of clouds to new tracked values.
        /// The new values are the current clouds used and the count of the points in each that have been tracked.
        /// </summary>
        /// <param name="addedClouds"></param>
        public void OnCloudsAdded(IEnumerable<CloudToy> addedClouds)
        {
            foreach (CloudToy cloud in addedClouds)
            {
                // This records the point count and wedge as they are now, so later changes make
                // DetermineCloudsToAdd return null. Clouds must be added in their allClouds order
                // for the positional match.
                contributors.Add(new CloudAccumulatorContributor
                {
                    cloud = cloud,
                    count = cloud.ComputePointCount(),
                    wedgeTrans = cloud.WedgedCloudToCloudBase
                });
            }
        }
    }

    /// <summary>
    /// Holds the values used to test each cloud in a ToyCloud list in <see cref="CloudAccumulatorTracker"/>.
    /// </summary>
    public class CloudAccumulatorContributor
    {
        /// <summary>
        /// A <see cref="CloudToy"/> in a cloud accumulator list.
        /// </summary>
        public CloudToy cloud;
        /// <summary>
        /// The count of the points in the individual cloud.
        /// </summary>
        public ulong count;
        /// <summary>
        /// The cloud transform of the individual cloud.
        /// </summary>
        public NScalingTransform wedgeTrans;
    }
}
