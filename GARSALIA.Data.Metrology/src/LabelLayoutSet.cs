/*
 * Holds the ordered list of labels being laid out. Helpers copy the list, pick out the shown
 * labels, swap two label positions and decide whether a new set differs enough to need a fresh
 * layout.
 */
using System;
using System.Collections.Generic;
using GARSALIA.CAD;
using GARSALIA.Core;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Contains the labels that need to be optimized
    /// </summary>
    public class LabelLayoutSet
    {
        public List<LabelLayoutItem> labels = new List<LabelLayoutItem>();

        public LabelLayoutSet(){}

        public LabelLayoutSet(LabelLayoutSet source)
        {
            Set(source);
        }

        /// <summary>
        /// Returns the indices to labels that are not hidden
        /// </summary>
        /// <returns></returns>
        public List<int> GetVisibleLabels()
        {
            // Indices, in list order, of the labels with show set; the optimizer relies on this
            // order matching its variable order.
            List<int> visibleLabels = new List<int>();
            for (int idx = 0; idx < labels.Count; idx++)
            {
                if (labels[idx].show) visibleLabels.Add(idx);
            }
            return visibleLabels;
        }

        public void Set(LabelLayoutSet source)
        {
            // A new list holds MakeCopy of each source label, so adding or removing labels in the
            // source does not affect this set.
            labels = new List<LabelLayoutItem>();
            foreach (LabelLayoutItem srcItm in source.labels)
            {
               labels.Add(srcItm.MakeCopy());
            }
        }

        public bool IsComputationRequired(LabelLayoutSet newSet)
        {
            // Positions are not compared, only content, visibility, presence of an anchor,
            // occlusion and size, so sets that differ only in where the labels sit need no
            // recompute.
            if (labels.Count!=newSet.labels.Count) return true;
            for (int ctr =0;ctr<labels.Count;ctr++)
            {
                LabelLayoutItem srcItm = labels[ctr]; LabelLayoutItem newItm = newSet.labels[ctr];
                if (srcItm.sourceData!=newItm.sourceData) return true;
                if (srcItm.show!=newItm.show) return true;
                if ((srcItm.anchorPoint==null)&&(newItm.anchorPoint!=null)) return true;
                if ((newItm.anchorPoint==null)&&(srcItm.anchorPoint!=null)) return true;
                if (srcItm.anchorOccluded!=newItm.anchorOccluded) return true;
                if (!srcItm.labelRect.Size.IsEqualWithinTolerance(newItm.labelRect.Size)) return true;
            }
            return false;
        }

        public void SwapLabelLocations(int idxA, int idxB)
        {
            LabelLayoutItem itmA = labels[idxA];
            LabelLayoutItem itmB = labels[idxB];
            // Only Center is exchanged between the two label rectangles.
            NVector2D swapCenter = itmA.labelRect.Center;
            itmA.labelRect.Center = itmB.labelRect.Center;
            itmB.labelRect.Center = swapCenter;
        }
    }
}
