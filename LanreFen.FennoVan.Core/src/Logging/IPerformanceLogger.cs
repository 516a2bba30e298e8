/*
 * Performance logger contract that lists named meters, creates or removes them by name, and
 * publishes updates through WasUpdated.
 */
using System;
using System.Collections.Generic;

namespace LanreFen.FennoVan.Core.Logging
{
    public interface IPerformanceLogger
    {
        event EventHandler WasUpdated;
        List<IPerformanceMeter> PerformanceMeters { get; }
        IPerformanceMeter CreatePerformanceMeter(string name);
        void RemovePerformanceMeter(string name);
        void PublishUpdate();
    }
}
