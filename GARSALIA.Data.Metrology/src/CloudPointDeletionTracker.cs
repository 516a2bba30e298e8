/*
 * Records which clouds a deletion touched, pairing each affected cloud with a copy of it,
 * alongside a tracker for removed clouds.
 */
using GARSALIA.Data.Framework;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    public class CloudPointDeletionTracker
    {
        public DeletionTracker RemovedCloudTracker;
        public List<CloudPointDeletionTrackerItem> AffectedClouds = new List<CloudPointDeletionTrackerItem>();

        public void RemoveDuplicates()
        {
            // Keeps the first entry for each affected cloud, in order of first appearance.
            AffectedClouds = AffectedClouds.GroupBy(p => p.AffectedCloud).Select(g => g.First()).ToList();
        }
    }

    public class CloudPointDeletionTrackerItem
    {
        public CloudToy AffectedCloud;
        public CloudToy CopyOfCloud;
    }
}
