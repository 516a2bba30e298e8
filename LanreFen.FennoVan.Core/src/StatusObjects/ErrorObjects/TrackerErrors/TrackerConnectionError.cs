/*
 * Hardware-category error keyed by the sensor, with no extra data.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.TrackerErrors
{
    [Serializable]
    public class TrackerConnectionError : Error
    {
        public TrackerConnectionError(BfKey sensor) : base(sensor, Category.Hardware) { }
    }
}
