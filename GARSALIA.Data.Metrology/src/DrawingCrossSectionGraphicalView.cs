/*
 * Drawing view whose item toy must be a cross-section cut: it cannot exist without its toy and
 * exposes that toy already typed.
 */
using System;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology.Drawings;

namespace GARSALIA.Data.Metrology
{
    [Serializable()]
    public class DrawingCrossSectionGraphicalView : DrawingGraphicalBase
    {
        #region View model

        public CrossSectionCutToy TypedItemToy
        {
            // Null when slot 13 is empty or holds a toy of another type.
            get { return GetItemsToy() as CrossSectionCutToy; }
        }

        public override bool CanExistWithoutToy =>false;

        #endregion
    }
}
