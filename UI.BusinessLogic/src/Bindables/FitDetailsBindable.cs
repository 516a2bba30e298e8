/*
 * Provides the generic fit-details view model that turns a toy's error set into bindable rows,
 * tolerance displays and chart state. Subclasses supply the error set and validity, and may
 * replace the wrapper factory. The Errors collection pulls CurrentErrors, which calls
 * InitErrorItems to reduce the set and then wraps each item with tolerance, delete and remove
 * callbacks. FilterWorst picks between a chart-sized sample and the worst rows up to the
 * MaxRowsPerTable setting. A flag tracks whether the error chart was published as open, so it is
 * not opened twice and is closed on dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

using Prism.Commands;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting;
using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Settings;
using UI.Interfaces.UI;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using UI.BusinessLogic.Helpers;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables
{
    public abstract class FitDetailsBindable<TToy, TErrorItem>
        : RefreshableVmBase, IFitDetailsBindable
        where TToy : Toy
        where TErrorItem : ErrorItem
    {
        /// <summary>
        /// Target sample size passed to GetLimitedResolutionForChart when the full list is not
        /// being filtered to its worst rows.
        /// </summary>
        protected const int DESIRED_CHART_DATA_BINS = 500;

        protected readonly TToy _toy;
        /// <summary>
        /// Tolerance source read again on every MaxErrorTolerance access, so tolerance edits show
        /// without rebuilding this object.
        /// </summary>
        IHaveLinearToleranceValue _maxErrorOutOfTolerance;

        protected FitDetailsBindable(IFacade facade, TToy toyWithErrorSet, IHaveLinearToleranceValue maxToleranceSettings)
        {
            _toy = toyWithErrorSet;
            _maxErrorOutOfTolerance = maxToleranceSettings;
            Facade = facade;
        }

        #region Bindable Properties

        #region Properties

        public IFacade Facade { get; }
        public bool FilterWorst { get; set; }

        #endregion

        ButtonValue _showSettings;
        [Refreshable]
        public ButtonValue ShowSettings {
            get {
                if (_showSettings == null) {
                    _showSettings = new ButtonValue(
                        () => null,
                        () => string.Format(Strings.FitDetailsBindable_ShowSettings_Showing_worst__0__magnitudes__Click_to_change__, OverwriteSettingsProfile<ApplicationSettings>.Instance.MaxRowsPerTable),
                        DisplayPropertyTooltip.None,
                        HorizontalAlignment.Center);
                    // Shown only when filtering is on and the list is longer than the row limit;
                    // for example, 1200 errors with a limit of 500 shows it. A null error set or
                    // list makes the lifted comparison false, which hides it.
                    _showSettings.VisibilityCheck = () => FilterWorst && ErrorSet?.ErrorList?.Count > OverwriteSettingsProfile<ApplicationSettings>.Instance.MaxRowsPerTable;
                    // Opens the application options on the data-list page, where the row limit is
                    // set; the null return is this action's result.
                    _showSettings.OnUserClicked = () => {
                        var options = Injector.GetInstance<IApplicationOptionsViewModel>();
                        options.SetFacade(Facade);
                        options.SelectedOption = Options.DataList;
                        options.ShowAndForget();
                        return null;
                    };
                }
                return _showSettings;
            }
        }
        #endregion Bindable Properties

        protected UI.BusinessLogic.Commands.DeleteCommand GetDeleteItem(ErrorItemWrapper errorItem)
        {
            // Returns null when the wrapper, its item or the source entity is null; otherwise it
            // deletes whatever holds the source toy.
            return errorItem?.ErrorItem?.SourceEntity != null
            ? new DeleteCommand(Facade, (errorItem.ErrorItem.SourceEntity as Toy).WhoHoldsMe, DeletionMode.Default)
            : null;
        }

        /// <summary>
        /// The computed properties below are not marked Refreshable, so change notices are raised
        /// here after the base refresh to make bindings read them again.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(ShowErrorChart));
            RaisePropertyChanged(nameof(HasErrors));
            RaisePropertyChanged(nameof(ShowAxisLabels));
            RaisePropertyChanged(nameof(IsToyValid));
            RaisePropertyChanged(nameof(HasErrorNames));
            RaisePropertyChanged(nameof(MaxErrorTolerance));
        }

        #region Actions

        /// <summary>
        ///     Opens the error chart.
        /// </summary>
        public ICommand OpenErrorChart => new DelegateCommand(
            () => {
                // Stops a second publish while the chart is open; the flag is cleared through
                // ClosedErrorChartDialog or on dispose.
                if (_errorChartOpened)
                    return;

                Aggregator.GetEvent<OnFacadeOpenReportErrorSet>().Publish(this);
                _errorChartOpened = true;
            });

        /// <summary>
        /// Gets the maximum allowed error tolerance.
        /// </summary>
        /// <value>
        /// The maximum error tolerance.
        /// </value>
        public ToleranceDouble MaxErrorTolerance => _maxErrorOutOfTolerance.GetToleranceDouble;

        LengthValue _highToleranceDisplay;
        [Refreshable]
        public LengthValue HighToleranceDisplay {
            get {
                if (_highToleranceDisplay == null) {
                    _highToleranceDisplay = new LengthValue(() => Facade, () => Strings.Tolerance, DisplayPropertyTooltip.None, true);
                    // Null when no tolerance exists; when the upper bound is off, double.MaxValue
                    // stands for no upper limit.
                    _highToleranceDisplay.DataSource = () => MaxErrorTolerance != null ? (MaxErrorTolerance.UseHigh ? MaxErrorTolerance.HighTol : double.MaxValue) : (double?)null;
                }
                return _highToleranceDisplay;
            }
        }

        LengthValue _lowToleranceDisplay;
        [Refreshable]
        public LengthValue LowToleranceDisplay {
            get {
                if (_lowToleranceDisplay == null) {
                    _lowToleranceDisplay = new LengthValue(() => Facade, () => Strings.Tolerance, DisplayPropertyTooltip.None, true);
                    // Same as the high display, but double.MinValue, the most negative double,
                    // stands for a missing lower bound.
                    _lowToleranceDisplay.DataSource = () => MaxErrorTolerance != null ? (MaxErrorTolerance.UseLow ? MaxErrorTolerance.LowTol : double.MinValue) : (double?)null;
                }
                return _lowToleranceDisplay;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has errors.
        /// </summary>
        public bool HasErrors => ErrorSet?.ErrorList?.Any() ?? false;

        /// <summary>
        /// Indicates whether or not any errors have proper names provided.
        /// </summary>
        public bool HasErrorNames => ErrorSet?.ErrorList?.FirstOrDefault()?.Name != null;

        /// <summary>
        /// Whether tooltips should be shown explaining values or not (true when results not available).
        /// </summary>
        public bool ShowAxisLabels => !HasErrors;


        [Refreshable]
        public IRefreshable Errors {
            get {
                if (_errors == null) {
                    Func<List<ErrorItemWrapper>> listSource = () => CurrentErrors;
                    // listSource rebuilds wrappers from CurrentErrors on every call, so the item
                    // source and the visibility check each create fresh wrapper objects.
                    _errors = new CollectionValue<ErrorItemWrapper>(listSource, () => listSource().FirstOrDefault(), false, Strings.Errors, DisplayPropertyTooltip.None);
                    _errors.MergeOnRefresh = false;
                    _errors.VisibilityCheck = () => listSource()?.Count > 0;
                }
                return _errors;
            }
        }

        /// <summary>
        /// Gets the current related list of errors.
        /// </summary>
        public List<ErrorItemWrapper> CurrentErrors {
            get {
                List<ErrorItemWrapper> errorItems;
                IList<TErrorItem> localErrorList;
                // A true result means nothing to show, so the empty list is returned without
                // building wrappers.
                if (InitErrorItems(out errorItems, out localErrorList))
                    return errorItems;

                for (var i = 0; i < localErrorList.Count; i++)
                {
                    // The index is the position in the reduced list, not in the full error set, so
                    // with filtering on index 0 is the first worst row.
                    errorItems.Add(CreateNewErrorItemWrapper(localErrorList[i], i));
                }

                return errorItems;
            }
        }

        #region Functions
        protected bool IsOutsideTolerance(double val)
        {
            // No value is outside when no tolerance is set, since MaxErrorTolerance is then null.
            return MaxErrorTolerance?.IsOutsideTolerance(val) ?? false;
        }


        /// <summary>
        /// Without filtering, the set is sampled down to about DESIRED_CHART_DATA_BINS items; with
        /// filtering, only the worst MaxRowsPerTable items are kept. Cast throws
        /// InvalidCastException if an item is not TErrorItem. It returns true for a null error set
        /// or an empty result.
        /// </summary>
        protected bool InitErrorItems(out List<ErrorItemWrapper> errorItems, out IList<TErrorItem> localErrorList)
        {
            errorItems = new List<ErrorItemWrapper>();

            if (!FilterWorst)
                localErrorList = ErrorSet?.GetLimitedResolutionForChart(DESIRED_CHART_DATA_BINS).Cast<TErrorItem>().ToList();
            else
                localErrorList = ErrorSet?.ErrorListWorstSubset(OverwriteSettingsProfile<ApplicationSettings>.Instance.MaxRowsPerTable).Cast<TErrorItem>().ToList();

            return localErrorList == null || localErrorList.Count == 0;
        }

        protected Action<ErrorItemWrapper> RemoveItem()
        {
            // _errors is read when the action runs, not when it is made, so the action works on
            // the collection that Errors has built lazily.
            return (ErrorItemWrapper wrapper) => _errors.Items.Remove(wrapper);
        }
        #endregion
        #endregion Actions

        #region Fields

        bool _errorChartOpened;

        #endregion
        #region Bindable Properties

        #region Properties
        public abstract ErrorSet ErrorSet { get; }
        public abstract bool IsToyValid { get; }
        protected CollectionValue<ErrorItemWrapper> _errors;

        /// <summary>
        /// Gets a value indicating whether [show error chart].
        /// </summary>
        /// <value><c>true</c> if [show error chart]; otherwise, <c>false</c>.</value>
        public bool ShowErrorChart => ErrorChartVisibility?.Invoke() ?? HasErrors;

        public Func<bool> ErrorChartVisibility { get; set; }

        /// <summary>
        /// Gets the factory that wraps an error item.
        /// </summary>
        /// <value>The error item wrapper factory.</value>
        protected virtual Func<TErrorItem, int, ErrorItemWrapper> CreateNewErrorItemWrapper => (TErrorItem errorItem, int i) =>
                              new ErrorItemWrapper(Facade,
                                    errorItem,
                                    i,
                                    IsOutsideTolerance,
                                    GetDeleteItem,
                                    RemoveItem());

        #endregion Properties
        #endregion Bindable Properties
        #region Events

        /// <summary>
        /// Called when [close error chart].
        /// </summary>
        /// <param name="obj">The object.</param>
        void OnCloseErrorChart(IFitDetailsBindable obj)
        {
            // Calls for any other instance are ignored; for this one the opened flag is cleared.
            if (obj != this)
                return;

            ClosedErrorChartDialog = true;
        }

        /// <summary>
        /// Called when viewmodel dispose
        /// </summary>
        protected override void OnDispose()
        {
            // Only a chart that was published as open gets a close event, so listeners release
            // this instance before the base disposes it.
            if (_errorChartOpened)
            {
                Aggregator.GetEvent<OnFacadeCloseReportErrorSet>().Publish(this);
                OnCloseErrorChart(this);
            }

            base.OnDispose();
        }
        #endregion Events
        #region Setters

        /// <summary>
        /// Write-only; any assigned value clears the opened flag so OpenErrorChart can publish
        /// again.
        /// </summary>
        public bool ClosedErrorChartDialog { set { _errorChartOpened = false; } }

        #endregion Setters
    }
}
