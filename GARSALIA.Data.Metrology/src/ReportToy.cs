/*
 * Defines a report whose prescribed slot 1 is created holding an input bucket named from
 * Strings.Input; other ids fall through to MetrologyBuildingToy's slots.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class ReportToy : MetrologyBuildingToy
    {
        public override string DescriptiveName
        {
            get
            {
                return Strings.Report;
            }
        }

        public override Cubby MakePrescribedChild(int id)
        {
            Cubby retval = null;
            if (id == 1)
            {
                retval = new Cubby(new InputBucket { Name = Strings.Input }, id);
                AddChild(retval);
            }

            if (retval == null)
                retval = base.MakePrescribedChild(id);

            return retval;
        }
    }
}
