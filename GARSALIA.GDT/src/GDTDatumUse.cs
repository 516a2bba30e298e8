/*
 * Ties a datum to a check with its order, material modifier and translation flag. Set asks
 * reuseMgr for a copy already made of the source datum and builds a new copy only when none is
 * returned, so uses that name one datum can share one copy. Scale skips a datum that reuseMgr
 * reports as scaled, so a shared datum is scaled once.
 */
namespace GARSALIA.GDT
{
    using GARSALIA.Core;
    
    /// <summary>
    /// Invalid is the first value, so a new use reads Invalid until an order is set.
    /// </summary>
    public enum GDTDatumOrder
    {
        Invalid,
        Primary,
        Secondary,
        Tertiary,        
    }

    public class GDTDatumUse
    {              
        public GDTDatumOrder DatumOrder { get; set; }
        
        public GDTMatMod Mod { get; set; }

        public bool TranslationMod { get; set; }

        public GDTDatum Datum { get; set; }

        public GDTDatumUse()
        {

        }

        public GDTDatumUse(GDTDatumUse source)
        {
            Set(source, null);
        }

        public void Set(GDTDatumUse source, GDTReuseMgr reuseMgr = null)
        {
            // A null source resets these three fields to Invalid, None and false, while Datum
            // keeps its current value.
            DatumOrder = source?.DatumOrder ?? GDTDatumOrder.Invalid;
            Mod = source?.Mod ?? GDTMatMod.None;
            TranslationMod = source?.TranslationMod ?? false;
            if (source?.Datum != null)
            {
                // Without a reuseMgr, or when it returns null, a fresh datum is built from the
                // source, and its Set registers the pair with reuseMgr when one is given.
                Datum = reuseMgr?.GetDatumCopy(source.Datum);
                if(Datum == null)
                {
                    Datum = source.Datum.CreateInstance<GDTDatum>();
                    Datum.Set(source.Datum, reuseMgr);
                }
            }
        }

        public override string ToString()
        {                                    
            return GetType().Name + $", DatumOrder: {DatumOrder}, Mod: {Mod}, TranslationMod: {TranslationMod}, " + Datum;            
        }

        public GDTDatumUse Convert(UnitsProfile from, UnitsProfile to, GDTReuseMgr reuseMgr = null)
        {
            var x = this.CreateInstance<GDTDatumUse>();
            x.Set(this, reuseMgr);

            if (from == to)
            {
                return x;
            }

            var sLength = UnitOfLength.GetConversionFactor(from.LengthUnits, to.LengthUnits);
            var sAngle = UnitOfAngle.GetConversionFactor(from.AngleUnits, to.AngleUnits);

            x.Scale(sLength, sAngle, reuseMgr);
            return x;
        }

        public void Scale(double sLength, double sAngle, GDTReuseMgr reuseMgr = null)
        {
            if (Datum != null)
            {
                // Also true when reuseMgr is null, since null != true, so without a manager the
                // datum is always scaled.
                if (reuseMgr?.IsDatumScaled(Datum) != true)
                {
                    Datum.Scale(sLength, sAngle, reuseMgr);
                }
            }
        }

        public void Dump(string indent, LogMethod logger)
        {
            logger($"{indent}{GetType().Name}");
            indent += "   ";

            logger($"{indent}DatumOrder: {DatumOrder}");
            logger($"{indent}Mod: {Mod}");
            logger($"{indent}TranslationMod: {TranslationMod}");
            Datum?.Dump(indent, logger);                        
        }
    }
}
