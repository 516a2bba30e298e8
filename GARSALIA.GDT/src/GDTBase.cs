/*
 * Base for a named item holding a list of GDTFeature objects, with copying, unit conversion,
 * scaling and logging as overridable steps. Subclasses override Set, Scale and Dump, run the base
 * version first, then handle their own members, so Convert and the copy constructor reach every
 * level. Convert builds an instance through CreateInstance, fills it with Set and scales that
 * copy, and the optional reuseMgr is passed along to every Set and Scale call.
 */
namespace GARSALIA.GDT
{
    using System.Collections.Generic;
    using System.Linq;
    using GARSALIA.Core;

    public class GDTBase
    {
        /// <summary>
        /// Standard .NET exponential format with 16 decimals, e.g. 1.5 prints as
        /// 1.5000000000000000e+000; doubles in the ToString and Dump output of these types are
        /// formatted with it.
        /// </summary>
        public static readonly string DoubleFormatString = "e16";

        public string Name { get; set; }

        public List<GDTFeature> Features { get; set; }

        public GDTBase()
        {
                        
        }

        public GDTBase(GDTBase source)
        {
            Set(source);
        }

        public virtual void Set(GDTBase source, GDTReuseMgr reuseMgr = null)
        {                        
            Name = source?.Name;
            // A null source gives null Name and Features, and a source without a list gives null
            // Features.
            Features = source?.Features?.DeepCopy(reuseMgr);
        }

        public override string ToString()
        {                        
            return GetType().Name + $", Name: {Name ?? ""}, # Feats: {Features?.Count ?? 0}";
        }

        public GDTBase Convert(UnitsProfile from, UnitsProfile to, GDTReuseMgr reuseMgr = null)
        {
            var x = this.CreateInstance<GDTBase>();
            x.Set(this, reuseMgr);

            // When the two profiles compare equal with ==, the copy is returned without scaling.
            if (from == to)
            {
                return x;
            }

            var sLength = UnitOfLength.GetConversionFactor(from.LengthUnits, to.LengthUnits);
            var sAngle = UnitOfAngle.GetConversionFactor(from.AngleUnits, to.AngleUnits);

            x.Scale(sLength, sAngle, reuseMgr);
            return x;
        }

        public virtual void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
        {
            if (Features == null)
            {
                return;
            }            
            Features.Scale(sLength, sAngle, reuseMgr);
        }

        public virtual void Dump(string indent, LogMethod logger)
        {
            logger($"{indent}{GetType().Name}");
            indent += "   ";
            logger($"{indent}Name: " + Name);

            if (Features?.Any() == true)
            {
                logger($"{indent}Features:");
                for (var id = 0; id < Features.Count; ++id)
                {
                    logger($"{indent}   Feature {id}:");
                    Features[id].Dump(indent + "      ", logger);
                }
            }            
        }
    }
}
