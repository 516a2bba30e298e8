using System;
using GARSALIA.Core;
using GARSALIA.Fitting;

namespace GARSALIA.Data.Metrology
{
    [Serializable] public class DriftCheck : PointGroupMeasurement
    {
        public override string DescriptiveName => Strings.Drift_Check;


        public override bool ComputeCycleEx(PointGroupMeasurementCycle cycle)
        {
            // Earlier results are cleared first, so a failed or short run never leaves stale fit
            // values behind.
            cycle.BestFittedCycleResults = null;
            cycle.BestFittedScaleFreeCycleResults = null;
            cycle.BestFittedScaleFreeScaleFactor = 0;
            // At least three point pairs are required before any fit is attempted.
            if ((cycle.DataPairs == null)||(cycle.DataPairs.Count<3)) return false;

            //Initialize
            BestFitPointsToPoints solver = new BestFitPointsToPoints();
            foreach (PointGroupMeasurementCycle.CyclePair dataPair in cycle.DataPairs)
            {
                solver.points.Add(new BestFitPoint() { name = dataPair.name, nominal = dataPair.nominal, actual = dataPair.actual });
            }

            // A failed guess or either failed fit returns false. If the scale-free fit fails, the
            // rigid results stay stored while the scale-free results stay null.
            if (!solver.Guess()) return false;

            //Align as a rigid body first
            if (!solver.RunFit()) return false;

            //We'll store this off as we did versions of these best-fits before
            cycle.BestFittedCycleResults = solver.GetStatistics();

            //Then do the (much longer) search for the best possible scale-free matching
            solver.varyScale = true;
            if (!solver.RunFit()) return false;

            cycle.BestFittedScaleFreeScaleFactor = solver.trans.GetScale();
            cycle.BestFittedScaleFreeCycleResults = solver.GetStatistics();

            return true;
        }

        public override MetrologyBuildingToy GetMeasurementTarget()
        {
            //we can use an individual cycle for targets
            PointGroupMeasurementCycle lastCycle = GetLastMeasurementCycle();
            // The last cycle is the target only when it already holds points, or when there are at
            // least two cycles. Otherwise the reference bucket is measured.
            if (lastCycle?.GetSpecificChildToysAndDrillContainers<PointToy>()?.Count > 0) return lastCycle;
            //but if we have more than one cycle, we're going to need to compare all of them so that we will exploit the uniform
            //formatting
            if ((GetMeasurementCycles()?.Count ?? 0)>1) return lastCycle;
            //we need at least one point, then we can measure the whole set to get a drift
            return GetTouchstoneBucket();
        }
    }
}
