/*
 * Base model class for measurements, drawn on GraphicLayer.Measurement and never draggable. It
 * carries a MeasurementInfo and a FitError, copies them from the data item when loading, and
 * writes them back in Convert before the base part. It also stores incoming values for them in
 * OnPropertyChanged.
 */
using FennoVan.Backend.Model.Attributes;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data;
using FennoVan.Core.Data.Fitting;
using FennoVan.Core.Data.Measurements.Infos;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Measurements
{
    [ContinuouslyIncreaseName]
    [TypeMapping(typeof(FennoVan.Core.Data.Measurements.Measurement))]
    public class Measurement : VisualItem
    {
        private MeasurementInfo _info;
        private FitError _fitError;

        internal Measurement(IModelManager modelManager) : base(modelManager)
        {
        }

        internal Measurement(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
            var dataItem = item as FennoVan.Core.Data.Measurements.Measurement;

            // For any other data type, the info and fit error stay null.
            if (dataItem == null)
                return;

            _info = dataItem.Info;
            _fitError = dataItem.FitError;
        }

        public override GraphicLayer Layer => GraphicLayer.Measurement;

        public override string DefaultName => "Measurement";

        public override bool CanDrag
        {
            // The setter ignores its value, so measurements always report CanDrag as false.
            get => false;
            set
            {
            }
        }

        public MeasurementInfo Info
        {
            get => _info;
            set => Set(ref _info, value);
        }

        public FitError FitError
        {
            get => _fitError;
            set => Set(ref _fitError, value);
        }

        internal override void Convert(ModelToDataConverter converter, FennoVan.Core.Data.Item item)
        {
            var dataItem = item as FennoVan.Core.Data.Measurements.Measurement;
            
            if (dataItem != null)
            {
                dataItem.Info = Info;
                dataItem.FitError = FitError;
            }

            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(Info):
                    // Incoming values are written to the fields directly instead of through Set;
                    // with the as cast, a value of the wrong type becomes null.
                    _info = newValue as MeasurementInfo;
                    break;
                case nameof(FitError):
                    _fitError = newValue as FitError;
                    break;
            }

            // Other property names are left to the base.
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
