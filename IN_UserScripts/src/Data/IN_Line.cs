/*
 * Wraps a line toy's view model so scripts can read and set its transform, length, begin and end
 * coordinates and direction. Each getter returns the field's current DisplayValue, and each setter
 * passes the value's ToString text to that field's BindableText.
 */
using GARSALIA.Core;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Data
{
    public class IN_Line : IN_UserScripts.Data.Base.IN_DataTyped<LineToyViewModel>
    {
        public IN_Line(LineToyViewModel toyVm) : base(toyVm)
        {
        }
        [Parameter("Transform")]
        public NTransform Transform
        {
            get { return ViewModel.Transform.DisplayValue.Value; }
            set { ViewModel.Transform.BindableText = value.ToString(); }
        }

        [Parameter("Length")]
        public double? Length
        {
            get { return ViewModel.Length.DisplayValue.Value; }
            set { ViewModel.Length.BindableText = value.ToString(); }
        }

        [Parameter("Begin Coordinate")]
        public NVector BeginCoordinate
        {
            get { return ViewModel.BeginCoordinate.DisplayValue.Value; }
            set { ViewModel.BeginCoordinate.BindableText = value.ToString(); }
        }

        [Parameter("End Coordinate")]
        public NVector EndCoordinate
        {
            get { return ViewModel.EndCoordinate.DisplayValue.Value; }
            set { ViewModel.EndCoordinate.BindableText = value.ToString(); }
        }

        /// <summary>
        /// Unlike the other parameters, direction sits one level deeper, under
        /// DirectionBindable.Direction, so both reads and writes go through that nested object.
        /// </summary>
        [Parameter("Direction")]
        public NUnitVector Direction
        {
            get { return ViewModel.DirectionBindable.Direction.DisplayValue.Value; }
            set { ViewModel.DirectionBindable.Direction.BindableText = value.ToString(); }
        }
    }
}
