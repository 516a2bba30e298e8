using System;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using GARSALIA.Logging;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// This check type covers angularity, which is the amount that a plane or line differs from an angle 
    /// from a datum plane or axis
    /// </summary>
    [Serializable()]
    public class GDTCheckAngularityToy : GDTCheckOrientationToy
    {
        /// <summary>
        /// All settings come from the orientation base; this class adds only its name.
        /// </summary>
        public GDTCheckAngularityToy() : base() { }

        public override string DescriptiveName
        {
            get { return Strings.Angularity; }
        }

        public GDTCheckAngularityToy(GDTCheckAngularityToy source)
        { 
            Set(source);
        }
    }
}
