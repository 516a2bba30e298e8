using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology.Drawings;

namespace GARSALIA.Data.Metrology
{
    //The first crack at making drawings has some deficiencies.  For one thing, a lot of art objects are siblings of the toy they annotate.
    //This does not satisfy the false requirement that, upon deleting an annotation, a view of the original toy is brought back to "remind"
    //the user to perform annotations.  Also, there are issues where the annotations from a source toy do not necessarily end up in the correct drawing.
    //The point now is to flatten the toys that go into a drawing, but maintain the concept of reminding the creator that something is an annotation.
    [Serializable()]
    public class DrawingToy : MetrologyBuildingToy
    {
        #region View Model

        /// <summary>
        /// Returns a fresh list each call, in child order; children that are not drawing items are
        /// skipped.
        /// </summary>
        public List<DrawingItemBase> GetDrawingItems()
        {
            return Children.Select(c => c.GetToy()).OfType<DrawingItemBase>().ToList();
        }

        #endregion
    }
}
