using System;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using GARSALIA.Logging;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// This is an abstract-only type.  This type covers dimensions in angular units.
    /// </summary>
    [Serializable()]
    public abstract class GDTCheckDimensionAngleUnitsToy : GDTCheckDimensionToy
    {
        public GDTCheckDimensionAngleUnitsToy() : base() { }

        public GDTCheckDimensionAngleUnitsToy(GDTCheckDimensionAngleUnitsToy source)
        {
            Set(source);
        }

        /// <summary>
        /// Angle-based dimensions scale by the angle factor only, and a null tolerance is left
        /// alone.
        /// </summary>
        public override void Scale(Double sLength, Double sAngle)
        { 
            base.Scale(sLength, sAngle);
            Tolerance?.Scale(sAngle);
        }
    }
}
