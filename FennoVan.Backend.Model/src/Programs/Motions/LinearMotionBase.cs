/*
 * Abstract base for the linear, arc and circle motions, owning the linear-motion parameter object.
 * It takes a Clone of a matching data item's parameters on construction and writes a Clone out in
 * Convert before calling the base. OnPropertyChanged calls SetInvalid whenever Parameters changes.
 * Subclasses add their own fields and call through to these methods.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data.Motion;
using FennoVan.Core.Data.Programs.Motions;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Motions
{
    [TypeMapping(typeof(FennoVan.Core.Data.Programs.Motions.LinearMotionBase))]
    public abstract class LinearMotionBase : Motion
    {
        private ILinearMotionParameters _parameters = new LinearMotionParameters();

        internal LinearMotionBase(IModelManager modelManager) : base(modelManager) { }

        internal LinearMotionBase(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            var source = item as FennoVan.Core.Data.Programs.Motions.LinearMotionBase;
            // Reads source.Parameters, which must be non-null; a data item of another type leaves
            // the default parameters in place.
            if (source != null) _parameters = source.Parameters.Clone();
        }

        public override string DefaultName
        {
            // Each concrete motion subclass shown here overrides this name.
            get { return "Linear Motion Base"; }
        }

        public ILinearMotionParameters Parameters
        {
            get { return _parameters; }
            set { SetAndSetInvalid(ref _parameters, value, "Parameters"); }
        }

        internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
        {
            var dataItem = item as FennoVan.Core.Data.Programs.Motions.LinearMotionBase;
            if (dataItem != null)
            {
                dataItem.Parameters = Parameters.Clone();
            }
            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case "Parameters":
                    // The cast is to the concrete LinearMotionParameters, so any other
                    // ILinearMotionParameters implementation throws InvalidCastException.
                    _parameters = (LinearMotionParameters) newValue;
                    SetInvalid();
                    break;
            }
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
