/*
 * Keeps named timing meters, each with a rolling window of its recent durations. PerformanceLogger
 * hands out one PerformanceMeter per name and lets callers raise WasUpdated. A meter times the
 * span from StartMesuring to StopMeasuring. On a thread-pool task it then shifts its 100-slot
 * window, appends the new time and recomputes AveragePerformance. When the
 * Diagnostics/CollectPerformanceData setting read at construction is false, both calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using LanreFen.FennoVan.Core.Interfaces;
using LanreFen.FennoVan.Core.Math;

namespace LanreFen.FennoVan.Core.Logging
{
    public class PerformanceMeasurement
    {
        public PerformanceMeasurement(int cycle, double time)
        {
            Cycle = cycle;
            PerformanceTime = time;
        }

        /// <summary>
        /// Settable because PerformanceMeter renumbers each entry to its slot index on every log,
        /// so an entry taken from Measurements can see its Cycle change later.
        /// </summary>
        public int Cycle { get; set; }

        public double PerformanceTime { get; }
    }

    public class PerformanceLogger : IPerformanceLogger
    {
        private readonly IConfiguration _configuration;

        private readonly Dictionary<string, IPerformanceMeter> _perfomanceMeters = new Dictionary<string, IPerformanceMeter>();

        public PerformanceLogger(IConfiguration config)
        {
            _configuration = config;
        }

        /// <summary>
        /// Returns a new list, so later adds or removes do not alter a list already handed out.
        /// </summary>
        public List<IPerformanceMeter> PerformanceMeters
        {
            get
            {
                return _perfomanceMeters.Values.ToList();
            }
        }

        /// <summary>
        /// A repeated name returns the existing meter, so callers share its window and average; a
        /// null name makes the dictionary throw ArgumentNullException.
        /// </summary>
        public IPerformanceMeter CreatePerformanceMeter(string name)
        {
            if (!_perfomanceMeters.TryGetValue(name, out var perfMeter))
            {
                perfMeter = new PerformanceMeter(name, _configuration);
                _perfomanceMeters.Add(name, perfMeter);
            }

            return perfMeter;
        }

        /// <summary>
        /// Removing an absent name does nothing.
        /// </summary>
        public void RemovePerformanceMeter(string name)
        {
            _perfomanceMeters.Remove(name);
        }

        public void PublishUpdate()
        {
            WasUpdated?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler WasUpdated;
    }

    class PerformanceMeter : IPerformanceMeter
    {
        private readonly IConfiguration _configuration;

        /// <summary>
        /// Window length: oldest time at index 0, newest at index 99.
        /// </summary>
        static readonly int _maxMeasurements = 100;

        private readonly bool _collectPerformanceData;

        private readonly Stopwatch _stopWatch = new Stopwatch();

        /// <summary>
        /// Starts all null and fills from the end, so unused slots stay null at the front; also the
        /// lock shared by Measurements and LogPerformanceAsync.
        /// </summary>
        private readonly PerformanceMeasurement[] _measurements = new PerformanceMeasurement[_maxMeasurements];

        public PerformanceMeter(string name, IConfiguration config)
        {
            Name = name;
            _configuration = config;
            // Read once, so a later change to the setting does not affect an existing meter.
            _collectPerformanceData = _configuration.GetValue<bool>("Diagnostics", "CollectPerformanceData");
        }

        /// <summary>
        /// Copies under the logging lock, giving a consistent 100-entry list that includes the
        /// leading nulls.
        /// </summary>
        public List<PerformanceMeasurement> Measurements
        {
            get
            {
                lock (_measurements)
                {
                    return _measurements.ToList();
                }
            }
        }

        public double AveragePerformance { get; private set; }

        public string Name { get; }

        public void StartMesuring()
        {
            if (_collectPerformanceData)
            {
                _stopWatch.Restart();
            }
        }

        public void StopMeasuring()
        {
            if (_collectPerformanceData)
            {
                // The window and average update later on a pool thread, so AveragePerformance may
                // still hold the old value when this returns.
                LogPerformanceAsync(_stopWatch.Elapsed.TotalSeconds);
            }
        }

        private async void LogPerformanceAsync(double elapsedTime)
        {
            await Task.Run(() =>
            {
                lock (_measurements)
                {
                    var count = 0;
                    var sum = 0.0;
                    // Moves slots 1..99 down one, dropping slot 0, and in the same pass renumbers
                    // and totals the non-null entries.
                    for (var i = 0; i < _maxMeasurements - 1; i++)
                    {
                        var measurement = _measurements[i + 1];
                        _measurements[i] = _measurements[i + 1];
                        if (measurement != null)
                        {
                            count++;
                            measurement.Cycle = i;
                            sum += measurement.PerformanceTime;
                        }
                    }
                    // The new entry always fills slot 99, so count is at least 1 and the division
                    // cannot be by zero.
                    var meas = new PerformanceMeasurement(_maxMeasurements - 1, elapsedTime);
                    sum += meas.PerformanceTime;
                    _measurements[_maxMeasurements - 1] = meas;
                    count++;

                    // Example: only 0.1 in slot 99 and a new time of 0.2 give count 2 and sum 0.3,
                    // so 0.15.
                    AveragePerformance = BfMath.Round(sum / count, 4);
                }

            }).ConfigureAwait(false);
        }
    }
}
