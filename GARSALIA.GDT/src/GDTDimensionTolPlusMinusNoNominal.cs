/*
 * A tolerance given by Plus and Minus limits alone, layered on GDTDimensionTol through overrides
 * of Set, Scale, ToString and Dump that each run the base step first.
 */
namespace GARSALIA.GDT
{
    using System;
        
    [Serializable]
    public class GDTDimensionTolPlusMinusNoNominal : GDTDimensionTol
    {                
        public double Plus { get; set; }

        public double Minus { get; set; }

        public GDTDimensionTolPlusMinusNoNominal()
        {
                        
        }

        public GDTDimensionTolPlusMinusNoNominal(GDTDimensionTolPlusMinusNoNominal source)
        {
            Set(source);
        }

        /// <summary>
        /// Being virtual, this also runs from a subclass copy constructor such as the one in
        /// GDTDimensionTolPlusMinus, which then adds its own field; a source that is not this type
        /// gives 0 for both limits.
        /// </summary>
        public override void Set(GDTDimensionTol source)
        {
            base.Set(source);
            GDTDimensionTolPlusMinusNoNominal x = source as GDTDimensionTolPlusMinusNoNominal;
            Plus = x?.Plus ?? 0;
            Minus = x?.Minus ?? 0;
        }

        public override string ToString()
        {            
            string format = GDTBase.DoubleFormatString;
            return base.ToString() + $", Plus: {Plus.ToString(format)}, Minus: {Minus.ToString(format)}";
        }
        
        /// <summary>
        /// Both limits are multiplied by s with their signs kept, e.g. s = 2 turns a Plus of 0.02
        /// into 0.04.
        /// </summary>
        public override void Scale(double s)
        {            
            base.Scale(s);
            Plus *= s;
            Minus *= s;
        }

        public override void Dump(string indent, LogMethod logger)
        {
            string format = GDTBase.DoubleFormatString;
            base.Dump(indent, logger);
            indent += "   ";
            logger($"{indent}Plus: {Plus.ToString(format)}");
            logger($"{indent}Minus: {Minus.ToString(format)}");
        }
    }
}
