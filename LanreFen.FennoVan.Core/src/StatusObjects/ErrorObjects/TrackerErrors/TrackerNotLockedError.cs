/*
 * Metrology-category error keyed by the sensor, with no extra data.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.TrackerErrors
{
    [Serializable]
    public class TrackerNotLockedError : Error
    {
        public TrackerNotLockedError(BfKey sensor) : base(sensor, Category.Metrology) { }
    }
}
