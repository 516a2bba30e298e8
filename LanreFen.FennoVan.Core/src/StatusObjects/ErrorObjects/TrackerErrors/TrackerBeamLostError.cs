/*
 * Metrology-category error keyed by the sensor, with no extra data.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.TrackerErrors
{
    [Serializable]
    public class TrackerBeamLostError : Error
    {
        public TrackerBeamLostError(BfKey sensor) : base(sensor, Category.Metrology) {}
    }
}
