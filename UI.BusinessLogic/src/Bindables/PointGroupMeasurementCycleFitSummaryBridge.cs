/*
 * Wraps a point group measurement cycle for display: three fit summaries (plain, best fitted and
 * best fitted scale free) and the scale free scale factor. Each is created on first read and then
 * reused. Its getter lambdas read Owner's current results each time, so the same instance shows
 * new data after a refresh. All three summaries share one tolerance check, taken from the nearest
 * PointGroupMeasurement above the cycle.
 */
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.BusinessLogic.DisplayProperties;
using GARSALIA.Fitting;
using UI.Localization;
using Strings = UI.Localization.Strings;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Bindables
{
    public class PointGroupMeasurementCycleFitSummaryBridge : RefreshableVmBase
    {
        private PointGroupMeasurementCycle Owner;

        public PointGroupMeasurementCycleFitSummaryBridge(PointGroupMeasurementCycle owner) => Owner = owner;

        /// <summary>
        /// Finds the first PointGroupMeasurement on the paths to the root and takes its view
        /// model's tolerance. If Owner, the measurement or the view model is null, the chain yields
        /// null, and null == true gives false, so the value counts as inside tolerance.
        /// </summary>
        private bool IsOutsideTolerance(double val) => Owner?.
                GetFirstTypeInPathsToRoot<PointGroupMeasurement>()?.
                GetViewModel<UI.BusinessLogic.ViewModels.Toys.IPointGroupMeasurementViewModel>()?.
                GetToleranceDouble.IsOutsideTolerance(val) == true;

        private FitSummaryBindable _cycleResultsBindable;

        /// <summary>
        /// Passes the results as a lambda rather than a value, so the summary reads
        /// Owner.CycleResults whenever it asks for them.
        /// </summary>
        [Refreshable]
        public FitSummaryBindable CycleResultsBindable => _cycleResultsBindable
            ?? (_cycleResultsBindable = new FitSummaryBindable(Owner.GetFacade(), () => Owner.CycleResults, IsOutsideTolerance));

        private FitSummaryBindable _bestFittedCycleResultsBindable;

        [Refreshable]
        public FitSummaryBindable BestFittedCycleResultsBindable => _bestFittedCycleResultsBindable
            ?? (_bestFittedCycleResultsBindable = new FitSummaryBindable(Owner.GetFacade(), () => Owner.BestFittedCycleResults, IsOutsideTolerance));

        private FitSummaryBindable _bestFittedScaleFreeCycleResultsBindable;

        [Refreshable]
        public FitSummaryBindable BestFittedScaleFreeCycleResultsBindable => _bestFittedScaleFreeCycleResultsBindable
            ?? (_bestFittedScaleFreeCycleResultsBindable = new FitSummaryBindable(Owner.GetFacade(), () => Owner.BestFittedScaleFreeCycleResults, IsOutsideTolerance));

        private ScaleValue _bestFittedScaleFreeScaleFactor;

        [Refreshable]
        public ScaleValue BestFittedScaleFreeScaleFactor
        {
            get
            {
                if (_bestFittedScaleFreeScaleFactor == null)
                {
                    // The scale value is created read only, and DataSource is assigned right after
                    // it so that it always reads Owner's current factor.
                    _bestFittedScaleFreeScaleFactor = new ScaleValue(() => Owner.GetFacade(), () => Strings.Scale_Factor, toolTip: DisplayPropertyTooltip.None, readOnly: true);
                    _bestFittedScaleFreeScaleFactor.DataSource = () => Owner.BestFittedScaleFreeScaleFactor;
                }
                return _bestFittedScaleFreeScaleFactor;
            }
        }
    }
}
