/*
 * Represents a report section that keeps its drawing template in prescribed slot 13, created empty
 * on demand and filled through ReplaceToy.
 */
using System;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class ReportSectionToy : MetrologyBuildingToy, GARSALIA.Data.Framework.IDrillableContainer
    {

        public Cubby GetSectionTemplateCubby() { return GetPrescribedChild(13); }

        /// <summary>
        /// Null when the slot is absent or holds a toy that is not a DrawingToy.
        /// </summary>
        public DrawingToy GetSectionTemplateToy()
        {
            return GetPrescribedChildsToy(13) as DrawingToy;
        }

        public void SetSectionTemplateToy(DrawingToy templateToSet)
        {
            Cubby c = GetPrescribedChildOrAdd(13);
            c.ReplaceToy(templateToSet);
        }


        //only here because we call this from derived class
        public override Cubby MakePrescribedChild(int id)
        {
            Cubby retval = null;
            // Slot 13 starts empty; other ids fall through to the MetrologyBuildingToy slots.
            if (id == 13)
            {
                retval = new Cubby(id);
                AddChildWithoutToy(retval);
            }

            if (retval == null)
                retval = base.MakePrescribedChild(id);

            return retval;
        }
    }
}
