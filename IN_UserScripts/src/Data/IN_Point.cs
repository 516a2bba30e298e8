/*
 * Wraps a point toy's view model so scripts can read and set its position through the view model's
 * transform.
 */
using GARSALIA.Core;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using IN_UserScripts.Data.Base;
using System.Globalization;

namespace IN_UserScripts.Data
{
    public class IN_Point : IN_UserScripts.Data.Base.IN_DataTyped<PointToyViewModel>
    {
        public IN_Point(PointToyViewModel toyVm) : base(toyVm)
        {
          
        }

        [Parameter("Position")]
        public NVector Position
        {
            get
            {
                // Returns null when the transform has no display value, through the
                // null-conditional call.
                return ViewModel.Transform.DisplayValue.Value?.GetTranslation();
            }
            set
            {
                // Each coordinate goes into its own text field in invariant culture. X = 1.5 is
                // written as "1.5" even where the local decimal separator is a comma.
                ViewModel.Transform.BindableText = value.X.ToString(CultureInfo.InvariantCulture);
                ViewModel.Transform.BindableText2 = value.Y.ToString(CultureInfo.InvariantCulture);
                ViewModel.Transform.BindableText3 = value.Z.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
}
