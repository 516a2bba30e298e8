/*
 * Named timing meter contract with recorded measurements, an average, and start and stop calls.
 */
using System.Collections.Generic;

namespace LanreFen.FennoVan.Core.Logging
{
    public interface IPerformanceMeter
    {
        List<PerformanceMeasurement> Measurements { get; }
        double AveragePerformance { get; }
        string Name { get; }
        void StartMesuring();
        void StopMeasuring();
    }
}
