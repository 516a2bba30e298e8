/*
 * Holds data for one row of a watch window. WWTolerancePack computes the plotting range that
 * surrounds a value's tolerance band. The row type is a plain property bag. The pack derives a
 * minimum and maximum from whichever tolerance limits are in use.
 */
using GARSALIA.Core;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using DisplayProperty = UI.BusinessLogic.DisplayProperties.DisplayProperty;

namespace UI.BusinessLogic.Bindables.Instruments
{
    public class WatchWindowRowDataContext
    {
        public string Label { get; set; }
        public string Pos { get; set; }
        /// <summary>
        /// A row counts as a length tolerance only when LowLength is set. HighLength is not
        /// checked.
        /// </summary>
        public bool IsLengthTolerance => LowLength != null;
        public LengthValue HighLength { get; set; }
        public LengthValue LowLength { get; set; }
        public AngleValue HighAngle { get; set; }
        public AngleValue LowAngle { get; set; }
        public BoolValue ZeroValue { get; set; }
        public BoolValue ShowRow { get; set; }
        public WWTolerancePack Tolerance { get; set; }
        public string RowTooltip { get; set; }
    }

    public class WWTolerancePack
    {
        const double defaultRange = 1;

        public double Value { get; set; }
        public ToleranceDouble Tolerance { get; set; }
        public bool Valid { get; set; }
        public double ToleranceSize => Tolerance.HighTol - Tolerance.LowTol;

        public double ToleranceRange => MaxValue - MinValue;

        /// <summary>
        /// With both limits in use, the band is padded by half its size on each side. For example,
        /// LowTol -1 and HighTol 1 give size 2, so MinValue is -2 and MaxValue is 2, a range of 4.
        /// With one limit in use, the range is that limit ±0.5. With neither, it is -0.5 to 0.5.
        /// </summary>
        public double MinValue
        {
            get
            {
                if (Tolerance.UseLow && Tolerance.UseHigh)
                {
                    return Tolerance.LowTol - ToleranceSize / 2;
                }
                if (Tolerance.UseLow)
                {
                    return Tolerance.LowTol - 0.5;
                }
                if (Tolerance.UseHigh)
                {
                    return Tolerance.HighTol - 0.5;
                }
                return -0.5;
            }
        }

        public double MaxValue
        {
            get
            {
                if (Tolerance.UseLow && Tolerance.UseHigh)
                {
                    return Tolerance.HighTol + ToleranceSize / 2;
                }
                if (Tolerance.UseLow)
                {
                    return Tolerance.LowTol + 0.5;
                }
                if (Tolerance.UseHigh)
                {
                    return Tolerance.HighTol + 0.5;
                }
                return 0.5;
            }
        }

        public WWTolerancePack()
        {

            Value = 0;
            Tolerance = new ToleranceDouble();
        }
    }
}
