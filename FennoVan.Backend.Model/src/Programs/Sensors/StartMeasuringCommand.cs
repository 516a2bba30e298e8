/*
 * Sensor command that also carries a measurement settings value from the data layer. The settings
 * are taken from the data item on load. Convert writes them into the data item before the sensor
 * key and the base fields are written. A Settings property-change message replaces them whole.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Sensors
{
    [TypeMapping(typeof(Core.Data.Programs.Sensors.StartMeasuringCommand))]
    public class StartMeasuringCommand : SensorCommand
    {
        Core.Data.Sensors.Settings.MeasurementSettings _settings;

        internal StartMeasuringCommand(IModelManager modelManager)
            : base(modelManager)
        {
        }

        internal StartMeasuringCommand(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // An item of another type leaves the settings at their default value.
            if (item is Core.Data.Programs.Sensors.StartMeasuringCommand measurementCmd)
                _settings = measurementCmd.Settings;
        }

        #region Overrides of Item

        public override string DefaultName => "Start Measurement Cmd";

        #endregion

        #region Properties

        public Core.Data.Sensors.Settings.MeasurementSettings Settings
        {
            get => _settings;
            set => Set(ref _settings, value, nameof(Settings));
        }

        #endregion

        #region Conversion

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            // The settings value is assigned to the data item as it is, with no per-field mapping.
            if (item is Core.Data.Programs.Sensors.StartMeasuringCommand measurementCmd)
                measurementCmd.Settings = Settings;

            base.Convert(converter, item);
        }

        #endregion

        #region Message Handling

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(Settings):
                    // The incoming value replaces the settings whole; a value of another type
                    // throws on the cast.
                    _settings = (Core.Data.Sensors.Settings.MeasurementSettings)newValue;
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        #endregion
    }
}
