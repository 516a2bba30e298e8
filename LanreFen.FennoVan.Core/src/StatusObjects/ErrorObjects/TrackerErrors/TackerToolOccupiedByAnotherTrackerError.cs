/*
 * Metrology-category error keyed by the sensor it is given, with no extra data.
 */
using LanreFen.FennoVan.Core.Data;
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.TrackerErrors
{
    [Serializable]
    public class TackerToolOccupiedByAnotherTrackerError : Error
    {
        public TackerToolOccupiedByAnotherTrackerError(BfKey sensor) : base(sensor, Category.Metrology) { }
    }
}
