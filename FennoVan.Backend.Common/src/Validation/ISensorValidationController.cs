/*
 * Validation counterpart of the sensor controller: the same three operations, but each returns a
 * list of errors instead of a Success.
 */
using FennoVan.Backend.Common.Controller;
using LanreFen.FennoVan.Core.Data.Measurements;
using LanreFen.FennoVan.Core.StatusObjects.ErrorObjects;
using System.Collections.Generic;

namespace FennoVan.Backend.Common.Validation
{
    public interface ISensorValidationController : IMachineController
    {
        List<Error> CanMeasure();

        List<Error> TryStartMeasuring(IMeasurementSettings settings);

        List<Error> TryStopMeasuring();
    }
}
