using System;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using GARSALIA.Logging;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Top of the hierarchy for all GDT checks that have basic style tolerances.  It is worthnoting that this
    /// toy is the single know above GDTCheckToy that has double tolerance parameters (which can change based on units)
    /// </summary>
    [Serializable()]
    public abstract class GDTCheckBasicTolToy : GDTCheckToy
    {
        double tolerance;
        /// <summary>
        /// In length units, so Scale multiplies it by the length factor.
        /// </summary>
        public double Tolerance
        {
            get { return tolerance; }
            set => tolerance = value;
        }

        public GDTCheckBasicTolToy() { }

        public GDTCheckBasicTolToy(GDTCheckBasicTolToy source)
        { 
            Set(source);
        }

        /// <summary>
        /// A source of another check type leaves Tolerance at 0 rather than throwing.
        /// </summary>
        public override void Set(GDTCheckToy source)
        { 
            base.Set(source);
            GDTCheckBasicTolToy bt = source as GDTCheckBasicTolToy;
            Tolerance = bt?.Tolerance ?? 0.0;
        }

        public override string ToString()
        {
            return base.ToString() + string.Format(", Tolerance: {0}", Tolerance);
        }

        /// <summary>
        /// Calls the base first so every level of the hierarchy scales its own values.
        /// </summary>
        public override void Scale(Double sLength, Double sAngle)
        { 
            base.Scale(sLength, sAngle);
            Tolerance *= sLength;
        }
    }
}
