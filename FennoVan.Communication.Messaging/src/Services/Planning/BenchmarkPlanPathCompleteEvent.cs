/*
 * Planning result holding per-step timings, their labels, a count of checked positions and the
 * min, max and average times, which it can write out as a CSV row and a matching header.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;


namespace FennoVan.Communication.Messaging.Services.Planning
{
    [System.Serializable]
    public class BenchmarkPlanPathCompleteEvent : ServiceEvent, IPlanningEvent
    {
        /// <summary>
        /// These are get-only, so only the full constructor fills the statistics; the parameterless
        /// one leaves the lists null and the numbers zero.
        /// </summary>
        public List<long> TimesMs { get; }

        public List<string> TimeStep { get;  }

        public int PositionsChecked { get; }

        public double Min { get; }

        public double Max { get; }

        public double Average { get; }

        public IPlanningEvent PlanPathEvent;

        public BenchmarkPlanPathCompleteEvent() {}

        public BenchmarkPlanPathCompleteEvent(IPlanningEvent planPathEvent, List<long> timesMs, List<String> timeStep, int positionsChecked, double min, double max, double average)
        {
            
            PlanPathEvent = planPathEvent;
            TimesMs = timesMs;
            PositionsChecked = positionsChecked;
            TimeStep = timeStep;
            Min = min;
            Max = max;
            Average = average;

        }

        /// <summary>
        /// Joins each timing, then positions, min, max and average, separated by ", ". For example,
        /// times [12, 15], 40 positions, min 1.5, max 3 and average 2.25 give "12, 15, 40, 1.5, 3,
        /// 2.25". TimesMs must hold at least one entry, and the doubles follow the current
        /// culture's format.
        /// </summary>
        public string ToCsvString()
        {
            var csvString = TimesMs[0].ToString();
            for (int i = 1; i < TimesMs.Count; i++)
            {
                csvString += ", " + TimesMs[i].ToString();
            }

            csvString += ", " + PositionsChecked.ToString();
            csvString += ", " + Min.ToString();
            csvString += ", " + Max.ToString();
            csvString += ", " + Average.ToString();

            return csvString;
        }

        /// <summary>
        /// The column count comes from TimesMs.Count, so TimeStep needs at least that many labels;
        /// this keeps the labels in line with the values ToCsvString writes.
        /// </summary>
        public string ToHeaderCsvString()
        {
            var csvString = TimeStep[0];
            for (int i = 1; i < TimesMs.Count; i++)
            {
                csvString += ", " + TimeStep[i];
            }


            csvString += ", positions_checked";
            csvString += ", min_time";
            csvString += ", max_time";
            csvString += ", average_time";
            return csvString;
        }
    }
}
