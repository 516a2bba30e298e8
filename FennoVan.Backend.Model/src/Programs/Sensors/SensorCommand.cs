/*
 * Base command holding one sensor reference, used by the measuring and tracker commands and by
 * MeasurementGroup. The reference is a DependencyProperty. It is loaded by giving the stored key
 * to the converter and saved as the sensor's Id. It is set from the UI by dropping a single
 * sensor, and from messages by resolving a key through the model manager.
 */
using System.Collections.Generic;
using System.Linq;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Programs.Commands;
using FennoVan.Backend.Model.Sensors;
using FennoVan.Communication.Messaging.Services.Business;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Sensors
{
    [TypeMapping(typeof(Core.Data.Programs.Sensors.SensorCommand))]
    public class SensorCommand : Command
    {
        readonly DependencyProperty _sensor;

        internal SensorCommand(IModelManager modelManager)
            : base(modelManager)
        {
            _sensor = new DependencyProperty(this, nameof(Sensor), true);
        }

        internal SensorCommand(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            _sensor = new DependencyProperty(this, nameof(Sensor), true);

            if (!(item is Core.Data.Programs.Sensors.SensorCommand sensorCommand)) return;

            // The stored key goes to the converter; the sensor is not looked up here.
            converter.RegisterReference(_sensor, sensorCommand.Sensor);
        }

        #region Overrides of Item

        public override string DefaultName => "Sensor Cmd";

        #endregion

        #region Properties

        public Sensor Sensor
        {
            get => _sensor.Get<Sensor>();
            set => _sensor.SetAndNotify(value);
        }

        #endregion

        #region Drag & Drop

        public
 override void Drop(List<Item> dropItems, DropPosition dropPosition)
        {
            // Only a drop of exactly one item inside, where that item is a Sensor, is handled
            // here; every other drop goes to the base Command.
            if (dropPosition == DropPosition.Inside && dropItems.Count == 1)
            {
                if (dropItems.First() is Sensor sensor)
                {
                    Sensor = sensor;
                    return;
                }
            }

            base.Drop(dropItems, dropPosition);
        }

        #endregion

        #region Conversion

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Programs.Sensors.SensorCommand sensorCommand)
            {
                // A missing sensor is written as a null key.
                sensorCommand.Sensor = Sensor?.Id;
            }

            base.Convert(converter, item);
        }

        #endregion

        #region Message Handling

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(Sensor):
                    // An unresolved key leaves the current sensor; this path stores the sensor
                    // with Set rather than the setter's SetAndNotify.
                    if (ModelManager.TryResolve(newValue as LanreFen.FennoVan.Core.Data.BfKey, out Sensor sensor)) _sensor.Set(sensor);
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }
        #endregion
    }
}
