/*
 * Presents one PointGroupMeasurementCycle to the UI. It keeps a list of wrappers for the cycle's
 * result items, offers buttons that drive the instrument to measure all points or only the
 * selected one, steps between sibling cycles, and starts scale-fixed or scale-free realignment
 * workflows. The enclosing PointGroupMeasurement is looked up at construction and again in
 * RestoreContext; most commands and enabled checks read the instrument, the points and the cycle
 * list through it. ProcessorRefresh drives updates: it reconciles _inputList with
 * Toy.CycleResultItems, mirrors it into the bound Results collection on the dispatcher, and
 * re-evaluates the measure buttons. Tolerance state comes from testing the cycle's maximum result
 * against the parent view model's tolerance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Input;
using GARSALIA;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using Prism.Commands;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using UI.Settings;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class PointGroupMeasurementCycleViewModel : MeasurementTargetViewModel<PointGroupMeasurementCycle>
    {

        #region Serialization

        /// <summary>
        /// Only forwards to the base, because every field of this class is [NonSerialized]; the
        /// parent link and the input list are rebuilt later in RestoreContext.
        /// </summary>
        protected PointGroupMeasurementCycleViewModel(SerializationInfo info, StreamingContext context) : base(info, context) {}

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Writes only base data, since this class keeps no serialized state of its own.
            base.GetObjectData(info, context);
        }

        #endregion


        #region Fields

        [NonSerialized]
        private PointGroupMeasurement _pointGroupMeasurement;

        [NonSerialized]
        private ButtonValue _onMeasureAll;

        [NonSerialized]
        private AsyncDelegateCommand _onMeasureSelected;

        [NonSerialized]
        private ButtonValue _syncActualNamesWithNominals;

        [NonSerialized]
        private PercentageValue _coverageDisplay;

        /// <summary>
        /// Holds one wrapper per nominal in Toy.CycleResultItems and is the source that Results
        /// mirrors. It is readonly, so it is only ever cleared and refilled, never replaced.
        /// </summary>
        [NonSerialized]
        private readonly GarsaliaThreadSafeList<PointGroupMeasurementResultItemWrapper> _inputList = new GarsaliaThreadSafeList<PointGroupMeasurementResultItemWrapper>();

        [NonSerialized]
        private PointGroupMeasurementCycleFitSummaryBridge _fitBridge;

        [NonSerialized]
        private ButtonValue _nextCycle;

        [NonSerialized]
        private ButtonValue _previousCycle;

        [NonSerialized]
        private PromptToggleButtonValue _addInstrument;

        [NonSerialized]
        private PromptToggleButtonValue _addInstrumentScaleFree;

        [NonSerialized]
        private ObservationsBindable _observationsBindable;

        [NonSerialized]
        private SafeObservableCollection<PointGroupMeasurementResultItemWrapper> _results;

        [NonSerialized]
        private PointGroupMeasurementResultItemWrapper _selectedItem;

        #endregion


        #region Constructors

        public PointGroupMeasurementCycleViewModel(PointGroupMeasurementCycle toy, IFacade facade) : base(toy, facade)
        {
            // Cached because the measure commands and the cycle navigation need the enclosing
            // measurement's instrument, points and cycle list.
            _pointGroupMeasurement = toy.GetFirstTypeInPathsToRoot<PointGroupMeasurement>();
        }

        #endregion


        #region Overrides

        public override void RestoreContext(Toy toy, IFacade facade)
        {
            base.RestoreContext(toy, facade);
            // The field is not serialized, so it must be looked up again before UpdateInputList or
            // any command uses it.
            _pointGroupMeasurement = toy.GetFirstTypeInPathsToRoot<PointGroupMeasurement>();
            UpdateInputList();
        }

        public override string IconResource => "PointGroupMeasurementCycleIcon";

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(FirstMeasurementTime));
            // The input list is reconciled before each wrapper is refreshed, so wrappers for newly
            // measured nominals also get refreshed.
            UpdateInputList();
            if (_inputList.NotNullAndNotEmpty())
                foreach (var val in _inputList)
                    val.ProcessorRefresh();
            RaisePropertyChanged(nameof(IsVisible));
            // Runs last so that Measure All and Measure Selected re-check their enabled state
            // after the instrument or the points may have changed.
            SelectionChanged();
        }

        public override HashSet<IToyViewModel> GraphicItemsIAffect(RecursionSafety safety = null)
        {
            safety = safety ?? new RecursionSafety();
            // A view model that HaveBeenHereBefore reports as already visited contributes an empty
            // set; Push and Pop bracket the recursion into the children.
            if (safety.HaveBeenHereBefore(this))
                return new HashSet<IToyViewModel>();
            safety.Push(this);
            var thisList = base.GraphicItemsIAffect(safety);
            // Gathers graphic items from the view models of each direct child toy and skips
            // children that have no view model. A null child list leaves only the base set.
            var asList = Toy.GetDirectChildToys()?.Select(toy => Facade.ViewModelForToy(toy)).Where(vm => vm != null).SelectMany(vm => vm.GraphicItemsIAffect(safety));
            if (asList != null)
                thisList.UnionWith(asList);
            safety.Pop();
            return thisList;
        }

        protected override bool InTolerance()
        {
            var pointGroupVm = PointGroupMeasurementViewModel;
            // The parent is our measurement
            if (Toy.CycleResults != null && pointGroupVm != null && pointGroupVm.GetToleranceDouble.IsOutsideTolerance(Toy.CycleResults.Max))
                return false;
            return true;
        }

        /// <summary>
        /// Resolved on every access instead of using the cached field; yields null when the toy,
        /// the parent measurement or its view model is missing.
        /// </summary>
        private IPointGroupMeasurementViewModel PointGroupMeasurementViewModel => Toy?.GetFirstTypeInPathsToRoot<PointGroupMeasurement>()?.GetViewModel<IPointGroupMeasurementViewModel>();

        protected override bool HasTolerance()
        {
            var pointGroupVm = PointGroupMeasurementViewModel;
            // Comparing with == true turns a missing parent view model into false, so the cycle
            // then has no tolerance.
            return pointGroupVm?.GetToleranceDouble.UseHigh == true;
        }
        #endregion


        #region Observations

        [Refreshable]
        public ObservationsBindable ObservationsBindable => _observationsBindable ?? (_observationsBindable = new ObservationsBindable(Toy));

        public string FirstMeasurementTime
        {
            get
            {
                var firstObs = Toy.GetEarliestAndLatestDescendentObservation().Item1;
                // Item1 is the earliest observation, formatted with the current culture's general
                // short date and time pattern; null when the cycle has no observations.
                return firstObs?.TimeStamp.ToString("g");
            }
        }

        #endregion


        #region Measuring
        private void SelectionChanged()
        {
            // ButtonValue re-runs its EnabledCheck on refresh, and the async command re-queries
            // its can-execute delegate on the UI thread.
            _onMeasureAll?.ProcessorRefresh();
            _onMeasureSelected?.RaiseCanExecuteChangedOnUi();
        }

        [Refreshable]
        public ButtonValue OnMeasureAll
        {
            get
            {
                return _onMeasureAll ?? (_onMeasureAll = new ButtonValue(
                           () => Strings.Measure_All,
                           () => Strings.Measure_All,
                           DisplayPropertyTooltip.None,
                           HorizontalAlignment.Stretch)
                       {
                           OnUserClicked = () => new DriveToPointAndMeasureInCycleCommand(Facade, _pointGroupMeasurement.GetInstrument(),
                                                                                          _pointGroupMeasurement.GetTouchstoneBucket()?.GetSpecificChildToysAndDrillContainers<PointToy>(),
                                                                                          Toy),
                           EnabledCheck = CanDriveMeasureSelectedOrMeasureAll
                       });
            }
        }

        public AsyncDelegateCommand OnMeasureSelected
        {
            get
            {
                return _onMeasureSelected ?? (_onMeasureSelected = new AsyncDelegateCommand(
                                                  async _ =>
                                                  {
                                                      // Measures only the selected item's nominal, wrapped
                                                      // as a one-element list.
                                                      var command = new DriveToPointAndMeasureInCycleCommand(Facade, _pointGroupMeasurement.GetInstrument(),
                                                                                                             SelectedItem.Item.Nominal.YieldList(), Toy);
                                                      await command.Run();
                                                      // advance our selection index
                                                      if (SelectedItem != null)
                                                      {
                                                          // After the run, selection moves to the next wrapper
                                                          // in _inputList order. For example, with three
                                                          // items, measuring the second selects the third, and
                                                          // measuring the third clears the selection, which
                                                          // disables this command through its can-execute
                                                          // check.
                                                          var curIndex = _inputList.IndexOf(SelectedItem);
                                                          if (curIndex < _inputList.Count - 1)
                                                              SelectedItem = _inputList[curIndex + 1];
                                                          else
                                                              SelectedItem = null;
                                                      }
                                                  },
                                                  _ => SelectedItem != null && CanDriveMeasureSelectedOrMeasureAll()));
            }
        }

        [Refreshable]
        public ButtonValue SyncActualNamesWithNominals
        {
            get
            {
                return _syncActualNamesWithNominals ?? (_syncActualNamesWithNominals = new ButtonValue(
                            () => Strings.MatchNominalNames,
                            () => Strings.MatchNominalNames,
                            DisplayPropertyTooltip.None,
                            HorizontalAlignment.Left)

                        {
                            OnUserClicked = () => new RenameActualsForMeasurementCycleCommand(Facade, Toy),
                            EnabledCheck = () => Toy.CycleErrorSet?.ErrorList?.Count > 0
                        });
            }
        }


        private bool CanDriveMeasureSelectedOrMeasureAll()
        {
            // Checks run in order and stop at the first failure: an instrument exists, it has a
            // view model, its live instrument can drive to a point, and the measurement has at
            // least one PointToy.
            Instrument isFake = _pointGroupMeasurement.GetInstrument();
            if (isFake == null)
                return false;
            var instrumentVM = (IInstrumentToyViewModel)Facade.ViewModelForToy(isFake);
            if (instrumentVM == null)
                return false;
            if (instrumentVM.LiveInstrument?.CanDriveToPoint != true)
                return false;
            // Any points?
            if (!_pointGroupMeasurement.GetSpecificChildToysAndDrillContainers<PointToy>().Any())
                return false;
            return true;
        }

        #endregion

        #region Coverage

        [Refreshable]
        public PercentageValue CoverageDisplay
        {
            get
            {
                if (_coverageDisplay == null)
                {
                    _coverageDisplay = new PercentageValue(() => Facade, () => Strings.Coverage, DisplayPropertyTooltip.None, true, true);
                    // The delegate reads Toy.CoveragePercent each time the display refreshes, so
                    // the value stays current without rebuilding the display.
                    _coverageDisplay.DataSource = () => Toy.CoveragePercent;
                }
                return _coverageDisplay;
            }
        }

        #endregion

        #region Inputs

        private void UpdateInputList()
        {
            if (Toy.CycleResultItems != null)
            {
                // Reconciles in place instead of rebuilding: wrappers whose nominal no longer
                // appears are removed, and wrappers for new nominals are added. Existing wrappers,
                // and so the current selection, survive a refresh.
                var nomsMeasured = Toy.CycleResultItems.Select(c => c.Nominal);
                foreach (var input in _inputList)
                    if (!nomsMeasured.Contains(input.DesiredNominal))
                        _inputList.Remove(input);
                foreach (var val in Toy.CycleResultItems)
                    if (!_inputList.Select(i => i.DesiredNominal).Contains(val.Nominal))
                        _inputList.Add(new PointGroupMeasurementResultItemWrapper(Facade, val.Nominal, nomToy => Toy.CycleResultItems.FirstOrDefault(c => c.Nominal == nomToy), value => PointGroupMeasurementViewModel.GetToleranceDouble.IsOutsideTolerance(value), OnRemoveMeasurement));
                // Drops duplicates according to the wrapper's equality and refills the list with
                // the distinct copy.
                var nonDistinct = _inputList.Distinct().ToList();
                _inputList.Clear();
                _inputList.AddRange(nonDistinct);
            }
            else
            {
                _inputList.Clear();
            }

            // Results is bound to the view, so the sync and the refresh requests are queued on the
            // dispatcher and run after this method returns.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Results.Synchronize(_inputList);
                _inputList.ForEach(i => Facade.RequestRefresh(i));
            }));
        }

        private PointToy SelectedPointToy { get; set; }

        public PointGroupMeasurementResultItemWrapper SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                // Setting the same wrapper again does nothing, which avoids redundant button
                // refreshes and change notifications.
                if (_selectedItem == value) return;
                _selectedItem = value;
                SelectionChanged();
                RaisePropertyChanged(nameof(SelectedItem));
            }
        }

        /// <summary>
        /// Created on first access, seeded from _inputList; later changes arrive through
        /// Synchronize in UpdateInputList.
        /// </summary>
        public SafeObservableCollection<PointGroupMeasurementResultItemWrapper> Results => _results ?? (_results = new SafeObservableCollection<PointGroupMeasurementResultItemWrapper>(_inputList) { NeverOnUiThread = false });

        /// <summary>
        /// Visible only when the cycle has at least one result item; a null toy or a null list
        /// gives false.
        /// </summary>
        public bool IsVisible => Toy?.CycleResultItems?.Any() ?? false;

        /// <summary>
        /// Uses the same rule as the Match Nominal Names button and gates both realignment buttons.
        /// </summary>
        private bool IsCycleEnabled => Toy.CycleErrorSet?.ErrorList?.Count > 0;

        private void OnRemoveMeasurement(PointGroupMeasurementResultItem wrapper)
        {
            // Collects every cubby that holds any entity to delete and removes them all with one
            // DeleteCommand. A null item or an empty list does nothing.
            var toys = wrapper?.EntitiesToDelete;
            if (toys != null && toys.Count > 0)
            {
                var cubbiesToRemove = new List<Cubby>();
                foreach (var toy in toys)
                    cubbiesToRemove.AddRange(toy.GetCubbiesWhoHoldMe());
                new DeleteCommand(Facade, cubbiesToRemove).Run();
            }
        }
        #endregion

        #region FitSummaryBridge

        [Refreshable]
        public PointGroupMeasurementCycleFitSummaryBridge FitBridge
        {
            get
            {
                // Built once from Toy on first access.
                return _fitBridge ?? (_fitBridge = new PointGroupMeasurementCycleFitSummaryBridge(Toy));
            }
        }
        #endregion

        #region CycleCommands

        [Refreshable]
        public ButtonValue NextCycle
        {
            get
            {
                return _nextCycle ?? (_nextCycle = new ButtonValue(
                    () => "NextCycle",
                    null,
                           DisplayPropertyTooltip.None,
                           HorizontalAlignment.Left)
                {
                    EnabledCheck = () =>
                    {
                        // Enabled unless this cycle is the last in the measurement's cycle list; a
                        // null list disables the button.
                        var measurementCycles = _pointGroupMeasurement.GetMeasurementCycles();
                        if (measurementCycles == null)
                            return false;
                        return measurementCycles.Last() != Toy;
                    },
                    OnUserClicked = () =>
                    {
                        var measurementCycles = _pointGroupMeasurement.GetMeasurementCycles();
                        var pointGroupMeasurementViewModel = _pointGroupMeasurement.GetViewModel<IPointGroupMeasurementViewModel>(Facade);
                        // Navigates by index. With cycles [A, B, C] and Toy B, the index is 1, so
                        // C becomes the parent's selected cycle. Returning null means no command
                        // object is run; the selection change is the whole action.
                        var currInds = measurementCycles.IndexOf(Toy);
                        var nextToy = measurementCycles[currInds + 1];
                        pointGroupMeasurementViewModel.MeasurementCycleViewModels.SelectedCycle = nextToy;
                        return null;
                    }
                });
            }
        }

        [Refreshable]
        public ButtonValue PreviousCycle
        {
            get
            {
                return _previousCycle ?? (_previousCycle = new ButtonValue(
                    () => "PreviousCycle",
                           null,
                           DisplayPropertyTooltip.None,
                           HorizontalAlignment.Left)
                {
                    EnabledCheck = () =>
                    {
                        var measurementCycles = _pointGroupMeasurement.GetMeasurementCycles();
                        if (measurementCycles == null)
                            return false;
                        // Enabled unless this cycle is the first in the cycle list; a null list
                        // disables the button.
                        return measurementCycles.First() != Toy;
                    },
                    OnUserClicked = () =>
                    {
                        var measurementCycles = _pointGroupMeasurement.GetMeasurementCycles();
                        var pointGroupMeasurementViewModel = _pointGroupMeasurement.GetViewModel<IPointGroupMeasurementViewModel>(Facade);
                        // With cycles [A, B, C] and Toy B, the index is 1, so A becomes the
                        // selected cycle.
                        var currInds = measurementCycles.IndexOf(Toy);
                        var previousToy = measurementCycles[currInds - 1];
                        pointGroupMeasurementViewModel.MeasurementCycleViewModels.SelectedCycle = previousToy;
                        return null;
                    }
                });
            }
        }

        /// <summary>
        /// Builds a new command on every read; it deletes this cycle through the cubbies that hold
        /// it.
        /// </summary>
        public ICommand OnRemove => new DelegateCommand(() => new DeleteCommand(Facade, Toy.WhoHoldsMe).Run());

        #endregion

        #region Realign

        [Refreshable]
        public PromptToggleButtonValue AddInstrument
        {
            get
            {
                // Reassigns the field on every read but keeps the existing instance, so the button
                // is created only once.
                return _addInstrument = (_addInstrument ?? new PromptToggleButtonValue(
                                             () => Facade?.PromptingManager,
                                             null,
                                             () => Strings.Realign__Scale_Fixed,
                                             DisplayPropertyTooltip.None,
                                             HorizontalAlignment.Center)
                    {
                        EnabledCheck = () => IsCycleEnabled,
                        Workflow = () =>
                        {
                            // The holder passes the alignment created by the first step to the
                            // later steps, which is why they read holder.Toy through lambdas
                            // evaluated when each step runs.
                            var holder = new ToyHolder<Alignment>();
                            return new PromptWorkflow(
                                Facade, new List<IPromptStep>()
                                {
                                    new AddBestFitRealignmentStep(() => Toy, false, holder),
                                    new SelectBestFitInputsStep(() => holder.Toy, true),
                                    new AddDriftCheckReferenceInputsStep(() => Toy, holder),
                                    new ShowToyPropertiesStep(() => holder.Toy.YieldList())
                                }, () => Strings.Realign__Scale_Fixed);
                        }
                    }
                );
            }
        }

        [Refreshable]
        public PromptToggleButtonValue AddInstrumentScaleFree
        {
            get
            {
                return _addInstrumentScaleFree = (_addInstrumentScaleFree ?? new PromptToggleButtonValue(
                                             () => Facade?.PromptingManager,
                                             null,
                                             () => Strings.Realign__Scale_Free,
                                             DisplayPropertyTooltip.None,
                                             HorizontalAlignment.Center)
                {
                    EnabledCheck = () => IsCycleEnabled,
                    Workflow = () =>
                    {
                        var holder = new ToyHolder<Alignment>();
                        return new PromptWorkflow(
                            Facade, new List<IPromptStep>()
                            {
                                    new AddBestFitRealignmentStep(() => Toy, true, holder),
                                    new SelectBestFitInputsStep(() => holder.Toy, true),
                                    new AddDriftCheckReferenceInputsStep(() => Toy, holder),
                                    new ShowToyPropertiesStep(() => holder.Toy.YieldList())
                            }, () => Strings.Realign__Scale_Free);
                    }
                }
                    );
            }
        }
        #endregion

        public override MeasurementTargetToleranceState ToleranceState
        {
            get
            {
                // A null results list counts as having no results.
                var hasResults = Toy.CycleResults?.Count > 0;
                var hasTolerance = HasTolerance();
                var inTolerance = true;
                // Without a tolerance, inTolerance stays true and InTolerance is not called.
                if (hasTolerance)
                {
                    inTolerance = InTolerance();
                }

                // The third argument is simply the negation of hasResults.
                return GetToleranceState(hasTolerance,
                    hasResults,
                    !hasResults,
                    inTolerance);
            }

        }
    }
}
