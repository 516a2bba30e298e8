/*
 * Metrology-category error keyed by the sensor, optionally wrapping an inner Error passed to the
 * base; PopMessage returns true.
 */
using System;
using LanreFen.FennoVan.Core.Data;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.MeasurementErrors
{
    [Serializable]
    public class AutoMeasureFailedError : Error
    {
        public AutoMeasureFailedError(BfKey sensor) : base(sensor, Category.Metrology) { }
        public AutoMeasureFailedError(BfKey sensor, Error inner) : base(sensor, inner, Category.Metrology) { }
        public override bool PopMessage => true;
    }
}
