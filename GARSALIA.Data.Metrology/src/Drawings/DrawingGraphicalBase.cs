/*
 * Base for drawing items that can exist without a toy. Each such item owns two prescribed child
 * slots, Shown and Hidden, and each slot holds an InputBucket. The plain getters use an as-cast,
 * so they return null when the slot's toy is missing or is not an InputBucket. The OrAdd variants
 * request the slot's creation.
 */
using System;

using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology.Drawings
{
    [Serializable]
    public abstract class DrawingGraphicalBase : DrawingItemWithToy
    {
        public override bool CanExistWithoutToy => true;

        public InputBucket GetShownInputBucket()
        {
            return GetPrescribedChildsToy((int)PrescribedChild.Shown) as InputBucket;
        }
        public InputBucket GetShownInputBucketOrAdd()
        {
            return GetPrescribedChildsToyOrAdd((int)PrescribedChild.Shown) as InputBucket;
        }
        public InputBucket GetHiddenInputBucket()
        {
            return GetPrescribedChildsToy((int)PrescribedChild.Hidden) as InputBucket;
        }
        public InputBucket GetHiddenInputBucketOrAdd()
        {
            return GetPrescribedChildsToyOrAdd((int)PrescribedChild.Hidden) as InputBucket;
        }

        /// <summary>
        /// Creates both bucket slots before the base class adds its own required children.
        /// </summary>
        public override void MakeRequiredChildren()
        {
            GetShownInputBucketOrAdd();
            GetHiddenInputBucketOrAdd();
            base.MakeRequiredChildren();
        }

        /// <summary>
        /// Builds a named InputBucket cubby for the Shown or Hidden id and adds it as a child. Any
        /// other id falls through to the base class.
        /// </summary>
        public override Cubby MakePrescribedChild(int id)
        {
            Cubby result = null;
            if( id == (int)PrescribedChild.Shown)
            {
                result = new Cubby(new InputBucket() { Name = Strings.Shown }, id);
                AddChild(result, true);
            }
            else if (id == (int)PrescribedChild.Hidden)
            {
                result = new Cubby(new InputBucket() { Name = Strings.Hidden}, id);
                AddChild(result, true);
            }

            if (result is null)
            {
                result = base.MakePrescribedChild(id);
            }

            return result;
        }
    }
}
