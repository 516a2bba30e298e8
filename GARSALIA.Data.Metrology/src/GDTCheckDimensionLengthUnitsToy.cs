using System;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using GARSALIA.Logging;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// This is an abstract-only type.  This type covers dimensions in length units.
    /// </summary>
    [Serializable()]
    public abstract class GDTCheckDimensionLengthUnitsToy : GDTCheckDimensionToy
    {
        public GDTCheckDimensionLengthUnitsToy() : base() { }

        public GDTCheckDimensionLengthUnitsToy(GDTCheckDimensionLengthUnitsToy source)
        {
            Set(source);
        }

        /// <summary>
        /// Length-based dimensions scale by the length factor only; the angle factor is ignored.
        /// </summary>
        public override void Scale(Double sLength, Double sAngle)
        { 
            base.Scale(sLength, sAngle);
            Tolerance?.Scale(sLength);
        }
    }
}
