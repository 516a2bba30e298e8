/*
 * Model-side Alrinor AT960 tracker sensor holding the tracker's range, tracker info and a
 * 6D-validity flag. Range and TrackerInfo are copied from the data object in the converting
 * constructor and back to it in Convert. Changes arrive either through the setters or through
 * OnPropertyChanged, which writes the fields directly and then hands the message on to the base
 * sensor.
 */
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Core.Data.Sensors.Tracker.Alrinor;
using LanreFen.FennoVan.Core.Attributes;
using LanreFen.FennoVan.Core.Data.Sensors.Tracker;

namespace FennoVan.Backend.Model.Sensors.Tracker.Alrinor
{
    /// <summary>
    /// Model-side counterpart of the shared AlrinorAT960Sensor data object; the mapping attribute
    /// ties the two types together for conversion.
    /// </summary>
    [TypeMappingAttribute(typeof(FennoVan.Core.Data.Sensors.Tracker.Alrinor.AlrinorAT960Sensor))]
    public class AlrinorAT960Sensor : TrackerSensor
    {
        /// <summary>
        /// Unlike the other two fields, this flag is neither read from nor written to the data
        /// object; it changes only through its setter or an Is6DValid message.
        /// </summary>
        private bool _is6DValid;
        private AT960Range _range;

        private TrackerInfo _trackerInfo;

        internal AlrinorAT960Sensor(IModelManager modelManager) : base(modelManager)
        {
        }

        internal AlrinorAT960Sensor(IModelManager modelManager, IConverter converter, object item, bool keepDataId) : base(modelManager, converter, item, keepDataId)
        {
            if (!(item is FennoVan.Core.Data.Sensors.Tracker.Alrinor.AlrinorAT960Sensor trackerAT960Sensor)) return;

            _range = trackerAT960Sensor.Range;
            _trackerInfo = trackerAT960Sensor.TrackerInfo;
        }

        public override string DefaultName { get { return "Alrinor AT 960"; } }

        public bool Is6DValid
        {
            get { return _is6DValid; }
            set { Set(ref _is6DValid, value, nameof(Is6DValid)); }
        }

        public AT960Range Range
        {
            get { return _range; }
            set { Set(ref _range, value, nameof(Range)); }
        }

        public TrackerInfo TrackerInfo
        {
            get { return _trackerInfo; }
            set { Set(ref _trackerInfo, value, nameof(TrackerInfo)); }
        }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is FennoVan.Core.Data.Sensors.Tracker.Alrinor.AlrinorAT960Sensor tAT960Sensor)
            {
                tAT960Sensor.Range = Range;
                tAT960Sensor.TrackerInfo = TrackerInfo;
            }

            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case "Is6DValid":
                    // Unboxing a null or non-bool newValue throws, so messages for this flag must
                    // carry a bool.
                    _is6DValid = (bool)newValue;
                    break;
                case "Range":
                    _range = (AT960Range)newValue;
                    break;
                case "TrackerInfo":
                    _trackerInfo = (TrackerInfo)newValue;
                    break;
            }

            // Runs for every property name, including the ones handled above, so base sensor
            // properties are updated here too.
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
    }
}
