/*
 * Exposes the measurement cycles of one PointGroupMeasurement for selection and removal.
 * SelectedCycle is the shared state: it falls back to the first cycle whenever the stored one is
 * missing or disconnected. MeasurementCycles and the remove command both read it. ProcessorRefresh
 * re-raises the command and property notifications so the view follows changes to the underlying
 * data.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Core;

namespace UI.BusinessLogic.Bindables
{
    public class MeasurementCyclesBindable : RefreshableVmBase
    {
        private readonly IFacade _facade;
        private readonly PointGroupMeasurement _toy;
        private PointGroupMeasurementCycle _selectedCycle;
        private AsyncDelegateCommand _onRemoveCheck;
        private SelectableValue<PointGroupMeasurementCycle> _measurementCycles;

        public MeasurementCyclesBindable(IFacade facade, PointGroupMeasurement toy)
        {
            _facade = facade;
            _toy = toy;
        }
        
        public AsyncDelegateCommand OnRemoveCheck
        {
            get
            {
                if (_onRemoveCheck == null)
                {
                    // Deletes what GetFirstHolderOfMe returns for the stored selection, wrapped by
                    // Yield. Can-execute goes through the SelectedCycle getter, so a disconnected
                    // selection is replaced by the first available cycle before the check.
                    _onRemoveCheck = new AsyncDelegateCommand(
                        async (_) =>
                            await new DeleteCommand(_facade, _selectedCycle?.GetFirstHolderOfMe().Yield(), DeletionMode.Default).Run(),
                        _ => SelectedCycle != null);
                }

                return _onRemoveCheck;
            }
        }

        public PointGroupMeasurementCycle SelectedCycle
        {
            get
            {
                // A null selection counts the same as a disconnected one, and either is replaced
                // by the first cycle. The result stays null when the measurement has no cycles.
                if (_selectedCycle?.IsDisconnected() ?? true)
                {
                    _selectedCycle = _toy.GetMeasurementCycles()?.FirstOrDefault();
                }

                return _selectedCycle;
            }
            set
            {
                if (_selectedCycle == value)
                {
                    return;
                }
                _selectedCycle = value;

                // ReSharper disable once InvertIf
                if (value != null)
                {
                    // A non-null selection is passed to OnToyWrapped together with a callback that
                    // requests a refresh of the owning measurement's view model.
                    _facade.OnToyWrapped(value, (toyVm) => _facade.RequestRefresh(_toy.GetViewModel(_facade)));
                }
            }
        }

        [Refreshable]
        public SelectableValue<PointGroupMeasurementCycle> MeasurementCycles
        {
            get
            {
                if (_measurementCycles == null)
                {
                    // Cycles are compared by their underlying toy, so two wrappers of the same toy
                    // match when the current selection is located in the list.
                    _measurementCycles = new SelectableValue<PointGroupMeasurementCycle>(true, () => _toy?.GetMeasurementCycles(), () => SelectedCycle, () => "MeasurementCycles", equality: (cycle1, cycle2) => cycle1?.GetToy() == cycle2?.GetToy())
                    {
                        OnUserChanged = () =>
                        {
                            // The user's pick goes through the SelectedCycle setter, and the
                            // remove command's can-execute is re-evaluated afterwards.
                            SelectedCycle = _measurementCycles.CurrentSelection;

                            OnRemoveCheck.RaiseCanExecuteChangedOnUi();

                            return null;
                        }
                    };
                }

                return _measurementCycles;
            }
        }

        /// <summary>
        /// False when the measurement, its cycle bucket or any cycle descendant is absent.
        /// </summary>
        public bool IsVisible => _toy?.GetCycleBucket()?.GetSpecificDescendentToys<PointGroupMeasurementCycle>().Any() ?? false;

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();

            // The command is only re-raised if it has already been created.
            _onRemoveCheck?.RaiseCanExecuteChangedOnUi();
            (SelectedCycle.GetViewModel(_facade))?.ProcessorRefresh();
            RaisePropertyChanged(nameof(IsVisible));
            RaisePropertyChanged(nameof(SelectedCycle));
        }
    }
}
