/*
 * A plus/minus tolerance that adds a nominal value to the Plus and Minus limits of its base,
 * copying, scaling and printing it after the base fields.
 */
namespace GARSALIA.GDT
{
    using System;
        
    [Serializable]
    public class GDTDimensionTolPlusMinus : GDTDimensionTolPlusMinusNoNominal
    {                
        public double Nominal { get; set; }

        public GDTDimensionTolPlusMinus() : base()
        {
                        
        }

        public GDTDimensionTolPlusMinus(GDTDimensionTolPlusMinus source) : base()
        {
            Set(source);
        }

        public override void Set(GDTDimensionTol source)
        {
            base.Set(source);
            GDTDimensionTolPlusMinus x = source as GDTDimensionTolPlusMinus;
            // A source of any other GDTDimensionTol type still passes its base fields through, but
            // sets Nominal to 0.
            Nominal = x?.Nominal ?? 0;
        }

        public override string ToString()
        {            
            string format = GDTBase.DoubleFormatString;
            return base.ToString() + $", Nominal: {Nominal.ToString(format)}";
        }
        
        /// <summary>
        /// All three values take the same factor, e.g. s = 2 turns Plus 0.1, Minus 0.05 and Nominal
        /// 10 into 0.2, 0.1 and 20.
        /// </summary>
        public override void Scale(double s)
        {            
            base.Scale(s);
            Nominal *= s;
        }

        public override void Dump(string indent, LogMethod logger)
        {
            string format = GDTBase.DoubleFormatString;
            base.Dump(indent, logger);
            indent += "   ";
            logger($"{indent}Nominal: {Nominal.ToString(format)}");            
        }
    }
}
