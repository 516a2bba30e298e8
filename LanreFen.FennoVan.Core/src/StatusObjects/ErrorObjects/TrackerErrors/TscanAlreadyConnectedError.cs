/*
 * Hardware-category error keyed by the sensor it is given, no extra data.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.TrackerErrors
{
    [Serializable]
    public class TscanAlreadyConnectedError : Error
    {
        public TscanAlreadyConnectedError(BfKey sensor) : base(sensor, Category.Hardware) { }
    }
}
