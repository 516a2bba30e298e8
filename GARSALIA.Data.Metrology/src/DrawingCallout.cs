using System;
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
    public class DrawingCallout : DrawingItemWithToy
    {
        #region View Model

        /// <summary>
        /// The anchor sits in prescribed slot 14 and the callout toy in slot 13, kept apart so both
        /// can be held at once. Returns null if the slot is empty or holds another type.
        /// </summary>
        public DrawingItemBase GetDrawingItemForAnchor()
        {
            return GetPrescribedChildsToy(14) as DrawingItemBase;
        }

        /// <summary>
        /// Reuses an existing slot-14 child rather than adding a second one, so at most one anchor
        /// is kept. Passing null stores null in the slot.
        /// </summary>
        public void SetDrawingItemForAnchor(DrawingItemBase toyForItem)
        {
            Cubby existingchild = GetPrescribedChild(14);
            if (existingchild != null)
                existingchild.ReplaceToy(toyForItem, true);
            else
                AddChild(new Cubby(toyForItem, 14), true);
        }

        public CalloutToy GetCalloutToy()
        {
            return GetPrescribedChildsToy(13) as CalloutToy;
        }

        /// <summary>
        /// Slot 13 is the same slot the base class uses for its item toy, so setting the callout
        /// also replaces what GetItemsToy returns.
        /// </summary>
        public void SetCalloutToy(CalloutToy callout)
        {
            Cubby existingchild = GetPrescribedChild(13);
            if (existingchild != null)
                existingchild.ReplaceToy(callout, true);
            else
                AddChild(new Cubby(callout, 13), true);
        }

        #endregion
    }
}
