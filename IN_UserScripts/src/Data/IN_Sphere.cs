/*
 * Wraps a sphere toy's view model so scripts can read and set its position, radius and diameter.
 * Position is read from and written to the transform. Radius and diameter read DisplayValue and
 * write their ToString text into BindableText.
 */
using GARSALIA.Core;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using IN_UserScripts.Data.Base;
using System.Globalization;

namespace IN_UserScripts.Data
{
    public class IN_Sphere : IN_UserScripts.Data.Base.IN_DataTyped<SphereToyViewModel>
    {
        public IN_Sphere(SphereToyViewModel toyVm) : base(toyVm)
        {
          
        }
        
        [Parameter("Position")]
        public NVector Position
        {
            get
            {
                return ViewModel.Transform.DisplayValue.Value?.GetTranslation();
            }
            set
            {
                // The three coordinates go into separate text fields in invariant culture, so a
                // "." decimal separator is used in any locale. The getter gives null when no
                // transform value is displayed.
                ViewModel.Transform.BindableText = value.X.ToString(CultureInfo.InvariantCulture);
                ViewModel.Transform.BindableText2 = value.Y.ToString(CultureInfo.InvariantCulture);
                ViewModel.Transform.BindableText3 = value.Z.ToString(CultureInfo.InvariantCulture);
            }
        }

        [Parameter("Radius")]
        public double? Radius
        {
            get { return ViewModel.Radius.DisplayValue.Value; }
            set { ViewModel.Radius.BindableText = value.ToString(); }
        }

        [Parameter("Length")]
        public double? Diameter
        {
            get { return ViewModel.Diameter.DisplayValue.Value; }
            set { ViewModel.Diameter.BindableText = value.ToString(); }
        }
    }
}
