/*
 * Matches measured point toys among the bucket's children to a list of nominal touchstone points.
 * ComputeCycle first resets earlier results. Then, for each nominal, it scans every valid child
 * point and assigns the point to that nominal when the nominal is its closest. Each match adds an
 * error item and a delete entry, and feeds per-nominal result items, data pairs, coverage and
 * statistics. The best-fitted properties are plain storage with no logic in this file.
 * PointGroupMeasurementResultItem holds one nominal's outcome.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using GARSALIA.Logging;
using GARSALIA.Optimization;

namespace GARSALIA.Data.Metrology
{
        [Serializable]
    public class PointGroupMeasurementCycle :
        InputBucket
    {
        [Serializable]
        public class CyclePair
        {
            /// <summary>
            /// One nominal/actual coordinate pair, added only for measured items.
            /// </summary>
            public string name;
            public NVector nominal;
            public NVector actual;
        }

        private FitResults cycleResults;
        private ErrorSet cycleErrorSet;
        private GarsaliaThreadSafeList<PointGroupMeasurementResultItem> cycleResultItems = null;
        private double coveragePercent;
        private FitResults bestFittedCycleResults;
        private FitResults bestFittedScaleFreeCycleResults;
        private double bestFittedScaleFreeScaleFactor;

        public FitResults CycleResults { get => cycleResults; set => cycleResults = value; }
        public ErrorSet CycleErrorSet { get => cycleErrorSet; set => cycleErrorSet = value; }
        public GarsaliaThreadSafeList<PointGroupMeasurementResultItem> CycleResultItems { get => cycleResultItems; set => cycleResultItems = value; }
        public double CoveragePercent { get => coveragePercent; set => coveragePercent = value; }
        public FitResults BestFittedCycleResults { get => bestFittedCycleResults; set => bestFittedCycleResults = value; }
        public FitResults BestFittedScaleFreeCycleResults { get => bestFittedScaleFreeCycleResults; set => bestFittedScaleFreeCycleResults = value; }
        public double BestFittedScaleFreeScaleFactor { get => bestFittedScaleFreeScaleFactor; set => bestFittedScaleFreeScaleFactor = value; }

        /// <summary>
        /// Always returns true. A null or empty nominal list leaves coverage at 0 and empties the
        /// result items; statistics are still computed from the empty error set.
        /// </summary>
        public bool ComputeCycle(List<PointToy> touchStonePts)
        {
            this.CycleResults = null;
            this.CycleErrorSet = null;
            this.CoveragePercent = 0;
            DataPairs = null;

            List<PointToy> cloudPoints;
            // Only the child enumeration is locked; the matching below runs unlocked.
            lock (this)
                cloudPoints = GetSpecificChildToysAndDrillContainers<PointToy>();
            if (cloudPoints == null)
                cloudPoints = new List<PointToy>();

            this.CycleErrorSet = new ErrorSet();
            DataPairs = new List<CyclePair>();

            var lResultItems = new List<PointGroupMeasurementResultItem>();
            if ((touchStonePts?.Count ?? 0) > 0)
            {
                // found[i] marks nominal i as matched by at least one point.
                bool[] found = new bool[touchStonePts?.Count ?? 0];
                for (int i = 0; i < touchStonePts.Count; i++)
                {
                    PointToy ptNominal = touchStonePts[i];

                    var lResultItem = new PointGroupMeasurementResultItem() { Nominal = ptNominal };
                    lResultItems.Add(lResultItem);

                    // Each nominal rescans all points, so the work grows with the number of
                    // nominals times the number of points.
                    foreach (var lPoint in cloudPoints)
                    {
                        if (lPoint.Valid)
                        {
                            // A point counts only for the nominal nearest to it, and lDistance is
                            // that nearest distance, which is stored as the error value.
                            var closestIndex = touchStonePts.FindClosestPoint(lPoint.GetNVector(), out double lDistance);
                            if (closestIndex == i)
                            {
                                PointToy ptClosestInCycle = touchStonePts[closestIndex];
                                // Later matches overwrite Actual and Delta, so with several shots
                                // near one nominal the last in child order wins, though each still
                                // adds an error item and a delete entry.
                                lResultItem.Actual = lPoint;
                                lResultItem.Delta = (lPoint.GetNVector() - ptClosestInCycle.GetNVector()).ToFreeVector();
                                var lErr = new ErrorItemVec()
                                {
                                    Name = ptClosestInCycle.Name, // the nominal for reference
                                    Value = lDistance,
                                    Delta = new NFreeVector(lPoint.GetNVector() - ptClosestInCycle.GetNVector())
                                };
                                this.CycleErrorSet.ErrorList.Add(lErr);
                                lResultItem.EntitiesToDelete.Add(lPoint);
                                found[closestIndex] = true;
                            }
                        }
                    }

                    // Unmatched nominals still get a result item but no data pair.
                    if (lResultItem.IsMeasured)
                        DataPairs.Add(new CyclePair
                        {
                            name = lResultItem.Name,
                            nominal = lResultItem.Nominal.GetNVector(),
                            actual = lResultItem.Actual.GetNVector()
                        });                        

                    logger.Info(lResultItem.ToString());
                }

                // For example, 3 of 4 nominals matched gives a CoveragePercent of 75.0.
                var lFound = found.Count((b) => b);
                this.CoveragePercent = ((double)lFound / (double)touchStonePts.Count) * 100.0;
            }
            else
            {
                this.CoveragePercent = 0;
            }


            // The list is created on the first run; later runs replace its contents.
            if (CycleResultItems == null)
                CycleResultItems = new GarsaliaThreadSafeList<PointGroupMeasurementResultItem>();
            CycleResultItems.ReplaceWith(lResultItems);

            // Statistics cover every matched shot, not one per nominal.
            this.CycleResults = this.CycleErrorSet.ComputeStatistics();

            return true;
        }

        public PointGroupMeasurementCycle()
        {
        }

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("PointGroupMeasurementCycle");
        
        public List<CyclePair> DataPairs { get => dataPairs; set => dataPairs = value; }

        private List<CyclePair> dataPairs = null;
    }

    [Serializable]
    public class PointGroupMeasurementResultItem
    {
        public string Name//--------------------------------------------------
        {
            get
            {
                // Null when there is no nominal.
                return Nominal?.Name;
            }
        }//--------------------------------------------------

        //--------------------------------------------------
        public bool IsMeasured
        {
            get
            {
                // True once any point has been matched to the nominal.
                return Actual != null;
            }
        }//--------------------------------------------------

        //--------------------------------------------------
        public double DeltaLength
        {
            get
            {
                // 0 when no delta was set, as for an unmeasured item.
                return Delta?.Length() ?? 0;
            }
        }//--------------------------------------------------

        //--------------------------------------------------
        public override string ToString()
        {
            string base_result = $"{Name}, Measured = {IsMeasured}";
            if (IsMeasured)
                base_result += $", Delta {Delta}, Length {DeltaLength}, shots {EntitiesToDelete?.Count}";

            return base_result;
        }//--------------------------------------------------

        public NFreeVector Delta;

        public PointToy Nominal;
        public PointToy Actual;

        //--------------------------------------------------
        public List<Toy> EntitiesToDelete = new List<Toy>();
        //--------------------------------------------------
    }
}
