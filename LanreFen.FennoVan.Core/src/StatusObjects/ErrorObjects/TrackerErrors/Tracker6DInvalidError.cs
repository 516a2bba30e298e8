/*
 * Metrology-category error keyed by the sensor, with no extra data.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.TrackerErrors
{
    [Serializable]
    public class Tracker6DInvalidError : Error
    {
        public Tracker6DInvalidError(BfKey sensor) : base(sensor, Category.Metrology) { }
    }
}
