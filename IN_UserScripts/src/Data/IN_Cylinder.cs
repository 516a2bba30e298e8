/*
 * Wraps a cylinder toy's view model for scripts, exposing its transform, radius, diameter and
 * length as script parameters. Each getter reads the current DisplayValue of that view model
 * field, and each setter writes the value's text form into BindableText instead of assigning a
 * number.
 */
using GARSALIA.Core;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Data
{
    public class IN_Cylinder : IN_UserScripts.Data.Base.IN_DataTyped<CylinderToyViewModel>
    {
        public IN_Cylinder(CylinderToyViewModel toyVm) : base(toyVm)
        {
        }
        [Parameter("Transform")]
        public NTransform Transform
        {
            get { return ViewModel.Transform.DisplayValue.Value; }
            set { ViewModel.Transform.BindableText = value.ToString(); }
        }

        [Parameter("Radius")]
        public double? Radius
        {
            get { return ViewModel.Radius.DisplayValue.Value; }
            // The nullable double is turned into text with the current culture. A null radius
            // becomes empty text, because Nullable ToString returns an empty string when there is
            // no value.
            set { ViewModel.Radius.BindableText = value.ToString(); }
        }

        [Parameter("Diameter")]
        public double? Diameter
        {
            get { return ViewModel.Diameter.DisplayValue.Value; }
            set { ViewModel.Diameter.BindableText = value.ToString(); }
        }

        [Parameter("Length")]
        public double? Length
        {
            get { return ViewModel.Length.DisplayValue.Value; }
            set { ViewModel.Length.BindableText = value.ToString(); }
        }
    }
}
