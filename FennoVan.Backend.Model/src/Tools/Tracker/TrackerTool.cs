/*
 * Base model for tracker tools, owning an observable Faces list plus a device type, serial number
 * and lock state. The data constructor converts each stored face into the list and copies the
 * three values. Convert writes the faces, device type and serial number back before calling the
 * base class. Initialize and delete handle Faces before the base class, while top-down iteration
 * visits the base first and then the faces. OnPropertyChanged applies incoming values straight to
 * the backing fields and, for auto-targets, ties visibility to the lock state.
 */
namespace FennoVan.Backend.Model.Tools.Tracker
{
    using System;
    using FennoVan.Backend.Model.Collections;
    using FennoVan.Backend.Model.Conversion;
    using FennoVan.Backend.Model.Interfaces;
    using FennoVan.Backend.Model.Primitives;
    using FennoVan.Communication.Messaging.Data;
    using FennoVan.Core.Data.Sensors.Settings;
    using FennoVan.Core.Data.Sensors.Tracker;
    using FennoVan.Core.Data.Tools.Tracker;
    using LanreFen.FennoVan.Core.Attributes;
    using LanreFen.FennoVan.Core.Data;

    [TypeMapping(typeof(FennoVan.Core.Data.Tools.Tracker.TrackerTool))]
    public class TrackerTool : TargetTool
    {
        /// <summary>
        /// These backing fields are also written directly by OnPropertyChanged, not only through
        /// the setters.
        /// </summary>
        private DeviceType _deviceType;
        private string _serialNumber = string.Empty;

        private bool _isLocked;

        internal TrackerTool(IModelManager modelManager)
            : base(modelManager)
        {
            Faces = new ObservableCollection(this, "Faces", ModelManager);
        }

        internal TrackerTool(
            IModelManager modelManager,
            IConverter converter,
            object item,
            bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            // Faces is created before the type check, so it is never null even when item is not a
            // data TrackerTool; in that case the device type stays at its default, the serial
            // number stays empty and the tool stays unlocked.
            Faces = new ObservableCollection(this, "Faces", ModelManager);

            var trackerTool = item as FennoVan.Core.Data.Tools.Tracker.TrackerTool;

            if (trackerTool == null)
            {
                return;
            }

            foreach (var face in trackerTool.Faces)
            {
                Faces.AddOnLoad(converter.Create<Item>(face));
            }

            _deviceType = trackerTool.DeviceType;
            _serialNumber = trackerTool.SerialNumber;

            _isLocked = trackerTool.IsLocked;
        }

        public override string DefaultName => "Tracker Tool";
        public ObservableCollection Faces { get; }
        public DeviceType DeviceType
        {
            get => _deviceType;
            set => Set(ref _deviceType, value);
        }

        public string SerialNumber
        {
            get => _serialNumber;
            set => Set(ref _serialNumber, value);
        }

        /// <summary>
        /// IsLocked has no setter; it changes only through the data constructor or an IsLocked
        /// property-change message.
        /// </summary>
        public bool IsLocked => _isLocked;

        protected override void OnInitializing(bool publish)
        {
            Faces.InitializeInternal(publish);

            //// Call Parent Class To Initialize Base Class Properties
            base.OnInitializing(publish);
        }

        protected override void OnDeleting()
        {
            Faces.DeleteInternal();

            //// Call Parent Class To Delete Base Class Properties
            base.OnDeleting();
        }

        internal override void IterateAllTopDown(Action<Item> actionOnItem)
        {
            base.IterateAllTopDown(actionOnItem);

            Faces.IterateTopDown(actionOnItem);
        }

        public override MeasurementSettings CreateAppropriateMeasurementSettings()
        {
            // Every tracker tool gets probing measurement settings unless a subclass overrides
            // this method.
            return new ProbingMeasurementSettings();
        }

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            var trackerTool = item as FennoVan.Core.Data.Tools.Tracker.TrackerTool;

            if (trackerTool != null)
            {
                foreach (var face in Faces)
                {
                    trackerTool.Faces.Add(converter.Convert<FennoVan.Core.Data.Tools.Tracker.Face>(face));
                }

                trackerTool.DeviceType = DeviceType;
                trackerTool.SerialNumber = SerialNumber;
            }

            //// Call Parent Class To Convert Base Class Properties
            base.Convert(converter, item);
        }

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            // The cast to DeviceType throws if the message carries null or a value of another
            // type; the same holds for the cast to bool below.
            if (propertyName == nameof(DeviceType))
            {
                // NOTE: _ we do not want to sent the updatedBack to the UI, leave that to the client
                _deviceType = (DeviceType)newValue;
            }

            if (propertyName == nameof(SerialNumber))
            {
                // NOTE: _ we do not want to sent the updatedBack to the UI, leave that to the client
                _serialNumber = (string) newValue;
            }

            if (propertyName == nameof(IsLocked))
            {
                // NOTE: _ we do not want to sent the updatedBack to the UI, leave that to the client
                _isLocked = (bool)newValue;
                // Visibility changes only for auto-targets: unlocking hides the tool and locking
                // shows it. For example, IsAutoTarget true with IsLocked false gives IsVisible
                // false, while tools that are not auto-targets keep their current visibility.
                if (IsLocked == false && IsAutoTarget)
                {
                    IsVisible = false;
                }
                else if (IsLocked && IsAutoTarget)
                {
                    IsVisible = true;
                }
            }

            // The base class is called for every property name, including the three handled above.
            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        public override void OnListChanged(string listName, ListChangedEvent listMessage)
        {
            // Messages for the Faces list are applied here, and then every message goes on to the
            // base class.
            if (listName == nameof(Faces))
            {
                Faces.HandleListChanged(listMessage);
            }

            //// Base IModelList
            base.OnListChanged(listName, listMessage);
        }

        public override IObservableList<Item> GetListByName(string listName)
        {
            if (listName == Faces.ListName)
            {
                return Faces;
            }

            return base.GetListByName(listName);
        }
    }
}
