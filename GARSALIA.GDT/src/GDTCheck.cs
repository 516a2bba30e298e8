namespace GARSALIA.GDT
{
    using System.Collections.Generic;
    using System.Linq;
    using GARSALIA.Core;

    /// <summary>
    /// Abstract base that adds measurement points and datum references to GDTBase and extends each
    /// base step: Set copies both lists after the base fields, Scale applies the factors to
    /// features, then measurements, then datums, and Dump prints them below the base output. Datums
    /// receive reuseMgr in both copy and scale, so a datum shared between uses can be copied and
    /// scaled through it, while Measurements are copied without it.
    /// </summary>
    public abstract class GDTCheck : GDTBase
    {
        public List<GDTMeasurement> Measurements { get; set; }

        public List<GDTDatumUse> Datums { get; set; }

        public GDTCheck() : base()
        {            
                        
        }

        public GDTCheck(GDTCheck source) : base(source)
        {                        
                        
        }

        public override void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
        {
            base.Set(source, reuseMgr);
            // A source that is not a GDTCheck leaves both lists null, while the base fields are
            // still copied.
            GDTCheck x = source as GDTCheck;
            Measurements = x?.Measurements?.DeepCopy();
            Datums = x?.Datums?.DeepCopy(reuseMgr);
        }

        public override string ToString()
        {            
            return base.ToString() + $", # Meas: {Measurements?.Count ?? 0}, # Datums: {Datums?.Count ?? 0}";
        }

        public override void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
        {   
            base.Scale(sLength, sAngle, reuseMgr);
            Measurements?.ForEach(x => x.Scale(sLength, sAngle));
            Datums?.ForEach(x => x.Scale(sLength, sAngle, reuseMgr));            
        }

        public override void Dump(string indent, LogMethod logger)
        {
            base.Dump(indent, logger);
            // Base output already used indent, so the extra three spaces put these lists at the
            // same depth as Name and Features.
            indent += "   ";

            if (Measurements?.Any() == true)
            {
                logger($"{indent}Measurements:");
                for (var id = 0; id < Measurements.Count; ++id)
                {
                    logger($"{indent}   Measurement {id}:");
                    Measurements[id].Dump(indent + "      ", logger);
                }
            }

            if (Datums?.Any() == true)
            {
                logger($"{indent}Datums:");
                for (var id = 0; id < Datums.Count; ++id)
                {
                    logger($"{indent}   Datum {id}:");
                    Datums[id].Dump(indent + "      ", logger);
                }
            }
        }
    }
}
