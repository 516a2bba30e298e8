/*
 * Dimension check that holds its tolerance as a GDTDimensionTol object rather than a number. This
 * class does not scale that object; the length-unit and angle-unit subclasses each pass it the
 * matching factor.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Geometry;
using GARSALIA.GDT;
using GARSALIA.Logging;
using GARSALIA.Data.Framework;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// This is an abstract-only type.  This type has a single point of contact through its length/angle + avg/max/rms qualities.
    /// </summary>
    [Serializable()]
    public abstract class GDTCheckDimensionToy : GDTCheckToy
    {
        GDTDimensionTol tolerance;
        public GDTDimensionTol Tolerance
        {
            get { return tolerance; }
            set => tolerance = value;
        }

        public GDTCheckDimensionToy() : base() { }

        public GDTCheckDimensionToy(GDTCheckDimensionToy source)
        { 
            Set(source);
        }

        public override void Set(GDTCheckToy source)
        {  
            base.Set(source);
            GDTCheckDimensionToy dt = source as GDTCheckDimensionToy;
            // Takes MakeCopy of the source's tolerance rather than its object; a source of another
            // type, or one with no tolerance, leaves Tolerance null.
            Tolerance = dt?.Tolerance?.MakeCopy();
        }

        public override string ToString()
        {
            // A missing tolerance prints as "null".
            return base.ToString() + ", Tolerance: " + (Tolerance?.ToString() ?? "null");
        }
    }
}
