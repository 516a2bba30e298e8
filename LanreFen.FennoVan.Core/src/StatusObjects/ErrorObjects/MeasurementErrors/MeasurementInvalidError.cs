/*
 * Modelling-category error with a null key and no data; PopMessage returns true.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.MeasurementErrors
{
    [Serializable]
    public class MeasurementInvalidError : Error
    {
        public MeasurementInvalidError() : base(null, Category.Modelling) { }
        public override bool PopMessage => true;
    }
}
