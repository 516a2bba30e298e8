/*
 * Links a report entry to the toy it reports, an optional frame of reference and an options child,
 * each held in its own prescribed slot (13, 18 and 41). Slots 13 and 18 are created empty and
 * filled by the setters. Slot 41 is created already holding a ReportItemOptionsToy, and
 * MakeRequiredChildren makes sure it exists.
 */
using System;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class ReportItemToy : MetrologyBuildingToy
    {
        #region Report Item Toy interface

        /// <summary>
        /// Attaches the toy to slot 13, creating the slot on first use, then raises the cubby's
        /// change notification.
        /// </summary>
        public Cubby SetItemToReport(MetrologyBuildingToy toyToReport)
        {
            var c = GetPrescribedChildOrAdd(13);
            c.AttachToy(toyToReport);
            c.OnThingChanged();
            return c;
        }

        public MetrologyBuildingToy GetItemToReport()
        {
            return GetPrescribedChildsToy(13) as MetrologyBuildingToy;
        }

        public Cubby GetItemToReportCubby()
        {
            return GetPrescribedChild(13);
        }

        /// <summary>
        /// A null frame removes slot 18 and returns null; otherwise the frame replaces whatever the
        /// slot held.
        /// </summary>
        public Cubby SetFrameOfReference(FrameToy frame)
        {
            if (frame == null)
            {
                RemoveFrameOfReference();
                return null;
            }
            var c = GetPrescribedChildOrAdd(18);
            c.ReplaceToy(frame);
            c.OnThingChanged();
            return c;
        }

        public FrameToy GetFrameOfReference()
        {
            return GetPrescribedChildsToy(18) as FrameToy;
        }

        public Cubby GetFrameOfReferenceCubby()
        {
            return GetPrescribedChild(18);
        }

        /// <summary>
        /// False when no frame slot exists. Removal goes through the cubby's own building and is
        /// skipped if the cubby has none.
        /// </summary>
        public bool RemoveFrameOfReference()
        {
            var c = GetPrescribedChild(18);
            if (c == null)
                return false;
            c.GetBuilding()?.RemoveCubby(c);
            return true;
        }

        public ReportItemOptionsToy GetReportOptions()
        {
            return GetPrescribedChildsToy(41) as ReportItemOptionsToy;
        }

        public ReportItemOptionsToy GetReportOptionsOrAdd()
        {
            return GetPrescribedChildsToyOrAdd(41) as ReportItemOptionsToy;
        }

        //only here because we call this from derived class
        public override Cubby MakePrescribedChild(int id)
        {
            Cubby retval = null;
            if (id == 13)
            {
                retval = new Cubby(id);
                AddChildWithoutToy(retval);
            }
            else if (id == 18)
            {
                retval = new Cubby(id);
                AddChildWithoutToy(retval);
            }
            else if (id == 41)
            {
                retval = new Cubby(new ReportItemOptionsToy { Name = Strings.Options }, id);
                AddChild(retval);
            }

            if (retval == null)
                retval = base.MakePrescribedChild(id);

            return retval;
        }

        /// <summary>
        /// Runs the base step first, then makes sure the options slot exists.
        /// </summary>
        public override void MakeRequiredChildren()
        {
            base.MakeRequiredChildren();
            GetReportOptionsOrAdd();
        }
        #endregion Report Item Toy interface
    }
}
