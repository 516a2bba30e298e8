/*
 * Sensor command that also targets one visual item, kept in a second DependencyProperty beside the
 * inherited sensor. Loading gives the target key to the converter. Convert writes the target's Id
 * before the sensor and base fields. Messages resolve a target key through the model manager.
 * Dropping decides which reference is set: a single visual item that is not a sensor becomes the
 * target, and a single sensor falls through to SensorCommand and becomes the sensor.
 */
using System.Collections.Generic;
using System.Linq;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Dependencies;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Sensors;
using FennoVan.Communication.Messaging.Services.Business;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Sensors.Tracker
{
    [TypeMapping(typeof(Core.Data.Programs.Sensors.Tracker.LockOnCommand))]
    public class LockOnCommand : SensorCommand
    {
        readonly DependencyProperty _target;

        internal LockOnCommand(IModelManager modelManager)
            : base(modelManager)
        {
            _target = new DependencyProperty(this, nameof(Target), true);
        }

        internal LockOnCommand(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            _target = new DependencyProperty(this, nameof(Target), true);

            if (!(item is Core.Data.Programs.Sensors.Tracker.LockOnCommand lockOnCommand)) return;

            // Only the target key is registered here; the sensor key was already registered by the
            // SensorCommand constructor.
            converter.RegisterReference(_target, lockOnCommand.Target);
        }

        #region Overrides of Item

        public override string DefaultName => "Lock On Cmd";

        #endregion

        #region Properties

        public VisualItem Target
        {
            get => _target.Get<VisualItem>();
            set => _target.SetAndNotify(value);
        }

        #endregion

        #region Drag & Drop

        public
 override void Drop(List<Item> dropItems, DropPosition dropPosition)
        {
            if (dropPosition == DropPosition.Inside && dropItems.Count == 1)
            {
                // Sensors are excluded, so a single dropped sensor goes on to SensorCommand.Drop
                // and sets Sensor rather than Target.
                if (dropItems.FirstOrDefault() is VisualItem visual && !(visual is FennoVan.Backend.Model.Sensors.Sensor))
                {
                    Target = visual;
                    return;
                }
            }

            base.Drop(dropItems, dropPosition);
        }

        #endregion

        #region Conversion

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Programs.Sensors.Tracker.LockOnCommand lockOnCommand)
            {
                // A missing target is written as a null key.
                lockOnCommand.Target = Target?.Id;
            }

            base.Convert(converter, item);
        }

        #endregion

        #region Message Handling

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case nameof(Target):
                    // An unresolved key leaves the current target; like SensorCommand, this path
                    // stores with Set rather than SetAndNotify.
                    if (ModelManager.TryResolve(newValue as LanreFen.FennoVan.Core.Data.BfKey, out VisualItem target))
                        _target.Set(target);
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        #endregion
    }
}
