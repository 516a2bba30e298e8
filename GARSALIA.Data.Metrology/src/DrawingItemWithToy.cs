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
    public class DrawingItemWithToy : DrawingItemBase
    {
        #region View Model

        /// <summary>
        /// Subclasses override this to allow the item to outlive its toy; by default it cannot.
        /// </summary>
        public virtual bool CanExistWithoutToy => false;

        private bool _dirty;

        /// <summary>
        /// The item's toy lives in prescribed child slot 13. Returns null if the slot is empty or
        /// holds a non-metrology toy.
        /// </summary>
        public MetrologyBuildingToy GetItemsToy()
        {
            return GetPrescribedChildsToy(13) as MetrologyBuildingToy;
        }

        /// <summary>
        /// Replaces the toy of an existing slot-13 child when there is one, otherwise adds one, so
        /// the slot is never duplicated.
        /// </summary>
        public void SetItemsToy(MetrologyBuildingToy toyForItem)
        {
            Cubby existingchild = GetPrescribedChild(13);
            if (existingchild != null)
                existingchild.ReplaceToy(toyForItem, true);
            else
                AddChild(new Cubby(toyForItem, 13), true);
        }

        /// <summary>The toy in slot 13, read and set through GetItemsToy and SetItemsToy.</summary>
        public MetrologyBuildingToy ItemsToy { get => GetItemsToy(); set => SetItemsToy(value); }

        /// <summary>
        /// Only a flag: setting it raises no change notice and nothing here reads it.
        /// </summary>
        public bool Dirty
        {
            get { return _dirty; }
            set
            {
                _dirty = value;
            }
        }

        #endregion
    }
}
