/*
 * Script wrapper for a circle toy view model, exposing its radius as a nullable double.
 */
using IN_UserScripts.Data.Base;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;

namespace IN_UserScripts.Data
{
    public class IN_Circle : IN_DataTyped<CircleToyViewModel>
    {
        public IN_Circle(CircleToyViewModel toyVm) : base(toyVm)
        {
        }

        /// <summary>
        /// Radius measured item (Input/Output)
        /// </summary>
        [Parameter("Radius of a circle")]
        public double? Radius
        {
            get { return ViewModel.Radius.DisplayValue.Value; }
            // Writes the radius as text through BindableText, formatted by the number's ToString,
            // instead of setting the value directly.
            set { ViewModel.Radius.BindableText = value.ToString(); }
        }
    }
}
