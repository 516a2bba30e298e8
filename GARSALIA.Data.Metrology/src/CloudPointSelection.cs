/*
 * Groups selected point indices by the cloud they belong to.
 */
using System.Collections.Generic;
using System.Linq;

namespace GARSALIA.Data.Metrology
{
    public class CloudPointSelection
    {
        public List<CloudPointSelectionItem> Items = new List<CloudPointSelectionItem>();

        public CloudPointSelection GetDistinctSelectionByCloud()
        {
            // New items and lists are built here, so the source Items are left unchanged.
            CloudPointSelection ret = new CloudPointSelection();
            foreach (CloudPointSelectionItem item in Items)
            {
                CloudPointSelectionItem foundItem = null;
                foreach (CloudPointSelectionItem outItem in ret.Items)
                {
                    // Clouds are matched by reference, so two separate cloud objects stay apart
                    // even if they compare equal.
                    if ((object)item.Cloud == (object)outItem.Cloud)
                    {
                        foundItem = outItem;
                        break;
                    }
                }
                if (foundItem == null)
                {
                    foundItem = new CloudPointSelectionItem() { Cloud = item.Cloud };
                    ret.Items.Add(foundItem);
                }
                foundItem.SelectedPoints.AddRange(item.SelectedPoints);
            }
            // Index lists are merged first and de-duplicated afterwards. For example, (A,[1,2]),
            // (B,[3]), (A,[2,4]) gives (A,[1,2,4]) and (B,[3]), in order of first appearance.
            foreach (CloudPointSelectionItem outItem in ret.Items)
            {
                outItem.SelectedPoints = outItem.SelectedPoints.Distinct().ToList();
            }
            return ret;
        }
    }

    public class CloudPointSelectionItem
    {
        public CloudToy Cloud;
        public List<ulong> SelectedPoints = new List<ulong>();
    }
}
