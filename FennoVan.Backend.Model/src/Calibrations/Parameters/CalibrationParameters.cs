/*
 * Base model item for calibration parameters, holding a component item reference in a
 * DependencyProperty. When it is loaded from a data item, the component's key is registered with
 * the converter. Convert writes the component's id back. A Component property change message
 * resolves the key through the model manager. Subclasses add their numeric fields and call base
 * for each step, so the component is handled in one place.
 */
using System;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Calibrations.Parameters
{
    [TypeMapping(typeof(FennoVan.Core.Data.Calibrations.Parameters.CalibrationParameters))]
    public class CalibrationParameters : Item
    {
        private readonly DependencyProperty _component;

        internal CalibrationParameters(IModelManager modelManager)
            : base(modelManager)
        {
            // Unlike the alignment dependencies, this one is created without the extra boolean
            // argument.
            _component = new DependencyProperty(this, nameof(Component));
        }

        internal CalibrationParameters(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            _component = new DependencyProperty(this, nameof(Component));

            if (!(item is FennoVan.Core.Data.Calibrations.Parameters.CalibrationParameters dataItem))
                return;
            // Only the key is registered; the constructor does not resolve the component itself.
            converter.RegisterReference(_component, dataItem.Component);
        }

        public Item Component
        {
            get => _component.Get<Item>();
            set => _component.SetAndNotify(value);
        }

        public override string DefaultName => "Parameters";

        internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
        {
            if (item is FennoVan.Core.Data.Calibrations.Parameters.CalibrationParameters dataItem)
            {
                // A null component is written as a null id.
                dataItem.Component = Component?.Id;
            }
            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(Component):
                    // A value that is not a BfKey becomes null through as. The component is
                    // replaced only when TryResolve succeeds; a failed lookup keeps the old one.
                    if (ModelManager.TryResolve(newValue as LanreFen.FennoVan.Core.Data.BfKey, out Item component))
                        _component.Set(component);
                    break;
            }
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
