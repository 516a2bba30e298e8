/*
 * Holds a thread-safe list of scalar error items and derives summary statistics, a worst-first
 * subset and a thinned series for charts from it. Items can be built from raw doubles, taken from
 * another set, or tied one-for-one to source entities, whose names may be copied onto them.
 * ErrorItem, the record in the list, carries a name, a value and an optional source object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Fitting;

namespace GARSALIA.Data.Metrology
{
    [Serializable()]
    public class ErrorSet
    {
        public GarsaliaThreadSafeList<ErrorItem> ErrorList;

        public ErrorSet()
        {
            ErrorList = new GarsaliaThreadSafeList<ErrorItem>();
        }

        public ErrorSet(ErrorSet source)
        {
            // source must not be null; its list is taken through MakeCopy.
            ErrorList = source.ErrorList.MakeCopy();
        }

        public ErrorSet(double[] errors)
        {
            // Null or empty input still yields an empty list, never null, so later calls can
            // enumerate ErrorList.
            if (errors == null || !errors.Any())
            { 
                ErrorList = new GarsaliaThreadSafeList<ErrorItem>();
                return;
            }
            // Each double becomes one item with no name or source.
            var internalList = errors.Select(error => new ErrorItem() { Value = error }).ToList();
            ErrorList = new GarsaliaThreadSafeList<ErrorItem>(internalList);
        }

        public FitResults ComputeStatistics()
        {
            // The list is snapshotted with ToList before its values are read.
            List<double> errorValue = ErrorList.ToList().Select(pt => pt.Value).ToList();
            // An empty set gives null rather than zeroed results, so callers must check.
            if (!errorValue.Any())
                return null;

            return new FitResults() { Count = errorValue.Count, Avg = errorValue.Avg(), Max = errorValue.MaxAbs(), Rms = errorValue.RMS() };
        }

        public List<ErrorItem> ErrorListWorstSubset(int desiredCount)
        {
            // Ranks by absolute value, so -5 comes before 3; asking for more than the list holds
            // returns every item.
            return ErrorList.OrderByDescending(foo => Math.Abs(foo.Value)).Take(desiredCount).ToList();
        }

        //This function computes the lowest and highest value for a set of
        //values with some number of discretizations (based on desiredResolution)
        public List<ErrorItem> GetLimitedResolutionForChart(int desiredResolution)
        {
            // Short lists are returned whole as a copy; with desiredResolution 50, any list under
            // 100 items is not thinned.
            if (ErrorList.Count < desiredResolution * 2)
            { 
                return ErrorList.GetCopy();
            }

            double increment = ErrorList.ComputeIncrement(desiredResolution);
            List<ErrorItem> retVal = new List<ErrorItem>();
            // count and val are doubles so a fractional increment can step through the list;
            // indexes are truncated when read.
            double count = 0;
            while (count < ErrorList.Count)
            {
                List<double> portion = new List<double>();
                // Reads the window from count up to count + increment, stopping at the end of the
                // list.
                for (double val = count; val < count + increment && val < ErrorList.Count; val++)
                    portion.Add(ErrorList[(int)val].Value);

                List<double> realPortion = new List<double>();
                // Windows of one or two values are kept as they are; larger windows shrink to
                // their min then max, so each window adds at most two points and its extremes
                // survive.
                if (portion.Count < 3)
                {
                    realPortion.AddRange(portion);
                }
                else
                {
                    realPortion.Add(portion.Min());
                    realPortion.Add(portion.Max());
                }

                foreach (double item in realPortion)
                    retVal.Add(new ErrorItem() { Value = item });

                count += increment;
            }

            return retVal;
        }

        public void SetSourceEntities(List<object> sources, bool setNames)
        {
            if (sources == null)
                return;
            // Mismatched counts leave every item unchanged rather than assigning part of the list.
            if (sources.Count != ErrorList.Count) // Need a 1-1 mapping.
                return;
            for (int i = 0; i < sources.Count; i++)
            {
                ErrorList[i].SourceEntity = sources[i];
                if (setNames)
                    ErrorList[i].Name = (sources[i] as GARSALIA.Data.Framework.Toy)?.Name;
            }
        }

        private static readonly GARSALIA.Logging.ILogIt logger = GARSALIA.Logging.LogItFactory.Instance.GetLogger("ErrorSet");
        public void DebugWrite()
        {
            // Returns quietly when the list is null; otherwise logs one line per item.
            if (ErrorList == null)
                return;
            foreach (var item in ErrorList)
                logger.Info(item.ToString());
        }
    }

    [Serializable()]
    public class ErrorItem
    {
        public string Name;
        public double Value;
        public object SourceEntity;

        /// <summary>
        /// This just exists to help explain the errors in under the hood.
        /// </summary>
        public override string ToString()
        {
            // A null Name prints as empty text.
            return string.Format("Error: {0}, Value: {1}", Name, Value);
        }
    }
}
