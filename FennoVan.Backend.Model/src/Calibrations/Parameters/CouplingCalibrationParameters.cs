/*
 * Calibration parameters with a single double coupling ratio on top of the inherited component
 * reference. The ratio is copied from a matching data item in the constructor and written back in
 * Convert before the base conversion. It is overwritten directly when a property change message
 * names it.
 */
using System;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Calibrations.Parameters;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Calibrations.Parameters
{
    [TypeMapping(typeof(FennoVan.Core.Data.Calibrations.Parameters.CouplingCalibrationParameters))]
    public class CouplingCalibrationParameters : CalibrationParameters
    {
        private double _couplingRatio;

        internal CouplingCalibrationParameters(IModelManager modelManager)
            : base(modelManager)
        {
        }

        internal CouplingCalibrationParameters(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // Any other object leaves the ratio at 0.0, the default for double.
            if (!(item is FennoVan.Core.Data.Calibrations.Parameters.CouplingCalibrationParameters dataItem))
                return;
            _couplingRatio = dataItem.CouplingRatio;
        }

        public override string DefaultName => "Coupling Parameters";

        public double CouplingRatio
        {
            get => _couplingRatio;
            set => Set(ref _couplingRatio, value);
        }

        internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
        {
            if (item is FennoVan.Core.Data.Calibrations.Parameters.CouplingCalibrationParameters dataItem)
            {
                dataItem.CouplingRatio = CouplingRatio;
            }
            // Base then adds the component id.
            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(CouplingRatio):
                    // This is an unboxing cast, so the message value must be a boxed double. A
                    // boxed int such as 2 throws InvalidCastException rather than becoming 2.0.
                    _couplingRatio = (double) newValue;
                    break;
            }
            // Base runs for every name, so a Component change is still resolved there.
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
