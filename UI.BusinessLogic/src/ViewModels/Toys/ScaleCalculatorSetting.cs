/*
 * A plain settings holder with a material, reference and actual temperatures, and a custom CTE
 * value.
 */
namespace UI.BusinessLogic.ViewModels.Toys
{
    public class ScaleCalculatorSetting
    {
        public Materials CTEMaterial { get; set; }

        public double ReferenceTemperature { get; set; }

        public double ActualTemperature { get; set; }

        public double CustomCte { get; set; }
    }
}
