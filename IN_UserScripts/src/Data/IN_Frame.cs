/*
 * Wraps a frame toy's view model so scripts can read and set its transform: reads come from the
 * transform's DisplayValue, and writes pass the value's ToString text to BindableText.
 */
using GARSALIA.Core;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Data
{
    public class IN_Frame : IN_UserScripts.Data.Base.IN_DataTyped<FrameToyViewModel>
    {
        public IN_Frame(FrameToyViewModel toyVm) : base(toyVm)
        {
        }
        [Parameter("Transform")]    
        public NTransform Transform
        {
            get { return ViewModel.Transform.DisplayValue.Value; }
            set { ViewModel.Transform.BindableText = value.ToString(); }
        }
    }
}
