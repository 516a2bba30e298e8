/*
 * Callout regional value whose data may be a cross-section cut. GetContainingCrossSectionCutToy
 * returns null when the data is anything else.
 */
using System;

namespace GARSALIA.Data.Metrology.MetrologyBuilding_Toys
{
    [Serializable]
    public class CrossSectionCalloutRegionalValueToy : CalloutRegionalValueToy
    {
        public CrossSectionCutToy GetContainingCrossSectionCutToy()
        {
            return GetData() as CrossSectionCutToy;
        }

    }
}
