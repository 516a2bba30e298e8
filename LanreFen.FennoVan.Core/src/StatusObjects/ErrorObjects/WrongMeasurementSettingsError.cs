/*
 * Metrology-category error keyed by the sensor, with no extra data.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects
{
    [Serializable]
    public class WrongMeasurementSettingsError : Error
    {
        public WrongMeasurementSettingsError(BfKey sensor) : base(sensor, Category.Metrology) { }
    }
}
