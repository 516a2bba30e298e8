/*
 * Hardware-category error with a null key that carries the rms value it was given.
 */
using System;

namespace LanreFen.FennoVan.Core.StatusObjects.ErrorObjects.MeasurementErrors
{
    [Serializable]
    public class MeasurementRmsError : Error
    {
        public MeasurementRmsError(double rms) : base(null, Category.Hardware)
        {
            Rms = rms;
        }

        public double Rms { get; }
    }
}
