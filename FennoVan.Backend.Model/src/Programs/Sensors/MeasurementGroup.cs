/*
 * Sensor command that also holds a collection of associated features and calibrations and a
 * ClearData flag. The sensor itself comes from SensorCommand. Associations are loaded by giving
 * each stored key to the converter and saved by writing each item's Id back. Drag-and-drop fills
 * either the sensor or the associations. List-change messages and list lookups that use the name
 * "Associations" are sent to the same collection, so that name has to match the one the collection
 * is given.
 */
using System;
using System.Collections.Generic;
using FennoVan.Backend.Model.Calibrations;
using FennoVan.Backend.Model.Collections;
using FennoVan.Backend.Model.Conversion;
using FennoVan.Backend.Model.Features;
using FennoVan.Backend.Model.Interfaces;
using FennoVan.Backend.Model.Programs.Framework;
using FennoVan.Backend.Model.Sensors;
using FennoVan.Communication.Messaging.Data;
using FennoVan.Communication.Messaging.Services.Business;
using LanreFen.FennoVan.Core.Attributes;

namespace FennoVan.Backend.Model.Programs.Sensors
{
    [TypeMapping(typeof(Core.Data.Programs.Sensors.MeasurementGroup))]
    public class MeasurementGroup : SensorCommand
    {
        bool _clearData;

        internal MeasurementGroup(IModelManager modelManager)
            : base(modelManager)
        {
            // The name passed here is the string that OnListChanged and GetListByName compare
            // against.
            Associations = new ObservableInputsCollection(this, "Associations", modelManager);
        }

        internal MeasurementGroup(IModelManager modelManager, IConverter converter, object item, bool keepDataId)
            : base(modelManager, converter, item, keepDataId)
        {
            Associations = new ObservableInputsCollection(this, "Associations", modelManager);

            if (!(item is Core.Data.Programs.Sensors.MeasurementGroup measurementGroup)) return;

            _clearData = measurementGroup.ClearData;

            // Keys are handed to the converter one by one; no item is looked up here.
            foreach (var key in measurementGroup.Associations)
                converter.RegisterReference(Associations, key);
        }

        #region Overrides of Item

        public override string DefaultName => "Measurement Group";

        #endregion

        #region Properties

        public ObservableReferenceCollection Associations { get; }

        public bool ClearData
        {
            get => _clearData;
            set => Set(ref _clearData, value, nameof(ClearData));
        }

        #region Overrides of Item

        public override bool IsLeaf => false;

        #endregion

        #endregion

        #region Drag & Drop

        public
 override void Drop(List<Item> dropItems, DropPosition dropPosition)
        {
            // A single Sensor dropped inside replaces the command's sensor, and nothing else
            // happens.
            if (dropPosition == DropPosition.Inside && dropItems.Count == 1)
            {
                if (dropItems[0] is FennoVan.Backend.Model.Sensors.Sensor sensor)
                {
                    Sensor = sensor;
                    return;
                }
            }
            // Features and calibrations dropped inside are appended to Associations; one item of
            // any other kind sends the whole drop to the base. List.TrueForAll is true for an
            // empty list, so an empty inside drop reaches AddRange with nothing to add.
            if (dropPosition == DropPosition.Inside && dropItems.TrueForAll(item => item is Feature || item is Calibrations.Calibration))
            {
                Associations.AddRange(dropItems);
                return;
            }

            // Mixed drops and other positions go to SensorCommand.Drop, which handles only a
            // single sensor and passes everything else on.
            base.Drop(dropItems, dropPosition);
        }

        #endregion

        #region Conversion

        internal override void Convert(ModelToDataConverter converter, Core.Data.Item item)
        {
            if (item is Core.Data.Programs.Sensors.MeasurementGroup measurementGroup)
            {
                measurementGroup.ClearData = ClearData;
                // Ids are appended to the list the data item already holds, in the collection's
                // order.
                foreach (var aItem in Associations)
                    measurementGroup.Associations.Add(aItem.Id);
            }

            base.Convert(converter, item);
        }

        #endregion

        #region Message Handling

        public override void OnPropertyChanged(string propertyName, object oldValue, object newValue)
        {
            switch (propertyName)
            {
                case "ClearData":
                    // Unboxing cast: a null or non-bool value throws.
                    _clearData = (bool)newValue;
                    break;
            }

            base.OnPropertyChanged(propertyName, oldValue, newValue);
        }

        #region Message Handling - Lists

        public override void OnListChanged(string listName, ListChangedEvent listMessage)
        {
            // Only messages named "Associations" are applied to the collection; every message
            // still goes on to the base.
            if (listName == "Associations")
            {
                Associations.HandleListChanged(listMessage);
            }
            base.OnListChanged(listName, listMessage);
        }

        public override IObservableList<Item> GetListByName(string listName)
        {
            if (listName == "Associations")
            {
                return Associations;
            }
            return base.GetListByName(listName);
        }

        #endregion

        #endregion
    }
}
