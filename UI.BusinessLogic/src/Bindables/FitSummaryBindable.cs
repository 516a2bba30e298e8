/*
 * Exposes fit statistics (RMS, average, maximum and count) as display values that pull from a
 * results delegate on each read instead of storing results. Each value object is built on first
 * access and keeps a DataSource lambda, so a refresh re-runs the delegate and aggregates through
 * Define. The tolerance delegate decides which statistics get flagged.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using GARSALIA.Fitting;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Bindables {
    [DebuggerDisplay("Fit Summary:\nRMS: {Rms}\nAvg: {Avg}\nMax: {Max}\nCount: {Count}\n")]
    public class FitSummaryBindable : RefreshableVmBase {
        private readonly IFacade _facade;
        private readonly Func<List<FitResults>> _getFitResults;
        private readonly Func<double, bool> _isOutsideTolerance;

        public FitSummaryBindable(IFacade facade, Func<List<FitResults>> getFitResults, Func<double, bool> isOutsideTolerance) {
            _facade = facade;
            _getFitResults = getFitResults;
            _isOutsideTolerance = isOutsideTolerance;
        }

        /// <summary>
        /// Wraps each call's single result in a one-element list; a null result gives a list
        /// holding one null, so LastFitResultsNull stays false and the per-result lambdas receive
        /// null.
        /// </summary>
        public FitSummaryBindable(IFacade facade, Func<FitResults> getFitResults, Func<double, bool> isOutsideTolerance)
            : this(facade, () => new List<FitResults> { getFitResults() }, isOutsideTolerance) { }

        public IFitDetailsBindable FitDetails { get; set; }

        /// <summary>
        /// Both properties invoke the delegate on every read, so each returns whatever the source
        /// holds at that moment.
        /// </summary>
        public List<FitResults> FitResults => _getFitResults();
        public List<FitResults> LastFitResults => _getFitResults();
        public bool LastFitResultsNull => FitResults == null;

        public bool IsExpanded { get; set; } = true;

        private LengthValue _rms;
        [Refreshable] public LengthValue Rms => _rms ?? (_rms = new LengthValue(() => _facade, () => "RMS", DisplayPropertyTooltip.None, true) { DataSource = () => GetRms });
        private double? GetRms => FitResults?.Define(result => result?.Rms);

        private LengthValue _avg;
        [Refreshable] public LengthValue Avg => _avg ?? (_avg = new LengthValue(() => _facade, () => "Avg", DisplayPropertyTooltip.None, true) { DataSource = () => FitResults?.Define(result => result?.Avg) });

        private double? GetMax => FitResults?.Define(result => result?.Max);

        private LengthValue _max;
        [Refreshable] public LengthValue Max => _max ?? (_max = new LengthValue(() => _facade, () => Strings.Max, DisplayPropertyTooltip.None, true) {
            DataSource = () => GetMax,
            VisibilityCheck = () => _max.DisplayValue.Value != null,
            DataValueIsOutOfRangeCheck = () => FitResults != null && GetMax != null ? _isOutsideTolerance.Invoke(GetMax.Value) : (bool?)null
        });

        private IntValue _count;
        [Refreshable] public IntValue Count => _count ?? (_count = new IntValue(() => _facade, () => Strings.Count, DisplayPropertyTooltip.None, true) { DataSource = () => FitResults?.Define(result => result?.Count) });

        /// <summary>
        /// Both flags are false when the statistic is null, because the type pattern fails before
        /// the tolerance delegate is called.
        /// </summary>
        [Refreshable] public bool RmsLinearOutsideTolerance => GetRms is double r && _isOutsideTolerance.Invoke(r);
        [Refreshable] public bool MaxLinearOutsideTolerance => GetMax is double m && _isOutsideTolerance.Invoke(m);

        public override void ProcessorRefresh() {
            // LastFitResultsNull carries no [Refreshable] attribute, so it is notified by name
            // after the base refresh.
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(LastFitResultsNull));
            RaisePropertyChanged(nameof(MaxLinearOutsideTolerance));
            RaisePropertyChanged(nameof(RmsLinearOutsideTolerance));
        }

    }
}
