/*
 * Dialog model for editing an instrument action's parameters, with named presets. It edits a copy
 * of the action and keeps two more copies of the original: _startingAction enables Apply only once
 * parameters differ, and _startCopy is handed back through the update delegate on Cancel. Presets
 * for the instrument's model ID and action come from the configuration profile settings.
 * SyncOptions merges them into Options, mirrors them into the bound collection, and selects the
 * preset whose action equals the edited one. Choosing a different preset copies its parameters
 * into the working action and rebuilds the parameter view model.
 */
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments;
using Prism.Commands;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using GARSALIA.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables.Instruments
{
    public class SetInstrumentActionParametersViewModel : ViewBoss
    {
        private readonly IFacade _facade;
        private readonly InstrumentAction _action;
        private readonly Instrument _instrument;
        /// <summary>
        /// Passed to every InstrumentActionViewModel created here, and invoked with the original
        /// copy on Cancel.
        /// </summary>
        private readonly Action<InstrumentAction> _updateAction;
        private ButtonValue _save;
        private InstrumentActionPresetViewModel _currentInstrumentActionPresetViewModel;
        /// <summary>
        /// Replaced by SetActive whenever a preset with different parameters is chosen.
        /// </summary>
        private InstrumentActionViewModel _instrumenActionVm;
        private InstrumentToyViewModel InstrumentVm { get; }

        public string InstrumentModelId => InstrumentVm.InstrumentModelId;

        public GarsaliaThreadSafeList<InstrumentActionPresetViewModel> Options { get; }

        private OperationGrouper OperationGrouper { get; }

        public SafeObservableCollection<InstrumentActionPresetViewModel> InstrumentActionOptions { get; }

        public SetInstrumentActionParametersViewModel(IFacade facade, InstrumentAction action, Instrument instrument, Action<InstrumentAction> updateAction)
            : base(new WindowParameters(), null, true, true, true, true)
        {
            _facade = facade;
            _instrument = instrument;
            _updateAction = updateAction;
            InstrumentVm = _instrument.GetViewModel<InstrumentToyViewModel>(facade);
            _action = action.MakeCopy();
            _startingAction = action.MakeCopy();
            ((ResettableSettingsBase)OverwriteSettingsProfile<InstrumentConfigurationProfileSettings>.Instance).ResetInitialState();
            Options = new GarsaliaThreadSafeList<InstrumentActionPresetViewModel>();
            InstrumentActionOptions = new SafeObservableCollection<InstrumentActionPresetViewModel>
            {
                NeverOnUiThread = false
            };
            // Apply and Cancel both await Accept on this grouper before closing.
            OperationGrouper = new OperationGrouper(_facade, "", refreshDialogAction: ProcessorRefresh);
            _startCopy = action.MakeCopy();
            // Runs last because it needs Options, InstrumentActionOptions and _action to be set.
            SyncOptions();
        }

        private InstrumentActionViewModel GetInstrumenActionVm(InstrumentAction action)
        {
            // Each parameter edit reruns ProcessorRefresh. That re-syncs presets, reselects a
            // matching one and re-evaluates Apply and ValidParameters.
            return new InstrumentActionViewModel(_facade, action, _instrument, _updateAction)
            {
                ParameterModifiedAction = ProcessorRefresh,
            };
        }

        [Refreshable]
        public InstrumentActionViewModel InstrumentActionVm => _instrumenActionVm ?? (_instrumenActionVm = GetInstrumenActionVm(_action));

        [Refreshable]
        public InstrumentActionPresetViewModel CurrentInstrumentActionPresetViewModel
        {
            get => _currentInstrumentActionPresetViewModel;
            set
            {
                // A value is adopted when nothing is selected yet or when its action differs from
                // the working action. Picking a preset that already matches keeps the stored
                // selection. A null value leaves the parameters untouched, since SetActive ignores
                // null. Apply is re-raised in either case because its enabled state depends on
                // _action.
                if (_currentInstrumentActionPresetViewModel == null || !_action.Equals(value?.Preset.InstrumentAction))
                {
                    _currentInstrumentActionPresetViewModel = value;
                    SetActive(_currentInstrumentActionPresetViewModel?.Preset);
                }
                RaisePropertyChanged(nameof(CurrentInstrumentActionPresetViewModel));
                RaisePropertyChanged(nameof(Apply));
            }
        }

        public bool PresetSelectorEnabled => InstrumentActionOptions.Any();

        /// <summary>
        /// True only when every wrapped parameter is valid.
        /// </summary>
        public bool ValidParameters => InstrumentActionVm.WrappedParameters.All(w => w.IsValid);

        /// <summary>
        /// Presets are compared with Equals, so existing wrappers are kept and only new presets get
        /// new view models.
        /// </summary>
        public void SyncOptions()
        {
            var presets = GetPresetsForModelIdAndActionType();
            var oldOptions = Options.ToList();
            foreach (var preset in presets)
            {
                if (Options.All(o => !o.Preset.Equals(preset)))
                {
                    Options.Add(new InstrumentActionPresetViewModel(_facade, preset, this));
                }
            }

            foreach (var wrappedPreset in Options.ToList())
            {
                if (presets.All(s => !s.Equals(wrappedPreset.Preset)))
                {
                    Options.Remove(wrappedPreset);
                }
            }

            // The bound collection is rebuilt only when the option set changed or when there were
            // no options before. On the first call oldOptions is empty, so the collection is
            // always filled.
            if (!oldOptions.AreValuesEqual(Options) || !oldOptions.Any())
            {
                InstrumentActionOptions.Clear();
                InstrumentActionOptions.AddRange(Options);
            }

            // Becomes null when no preset matches. For example, once an edited parameter diverges
            // from every preset, the selection clears.
            CurrentInstrumentActionPresetViewModel = InstrumentActionOptions.FirstOrDefault(i => i.Preset.InstrumentAction.Equals(_action));
        }

        [Refreshable]
        public ButtonValue Save => _save ?? (_save = new ButtonValue(() => "SavePreset", () => "SavePreset")
        {
            OnUserClicked = () =>
            {
                // Opens a name dialog prefilled with the selected preset's name. On confirm, the
                // edited parameters are read into the action and stored as a new preset under that
                // name. The click handler returns null and is enabled only while all parameters
                // are valid.
                new EditNameViewModel(_facade, () => Strings.Save_Preset, () => Strings.Save, CurrentInstrumentActionPresetViewModel?.Preset.Name, async (string newName) =>
                {
                    var action = InstrumentActionVm.GetParameters(_action);
                    var command = new AddNewInstrumentActionPresetCommand(_facade, new InstrumentActionPreset(action, newName), this);
                    await command.Run();
                }).Show();
                return null;
            },
            EnabledCheck = () => ValidParameters
        });

        private void SetActive(InstrumentActionPreset preset)
        {
            // The preset's parameters are deep-copied so later edits do not alter the stored
            // preset. The view model is rebuilt because the old one was bound to the previous
            // parameter list.
            if (preset != null && !preset.InstrumentAction.Equals(_action))
            {
                _action.parameters = preset.InstrumentAction.parameters.DeepCopy().ToList();
                _instrumenActionVm = GetInstrumenActionVm(_action);
                RaisePropertyChanged(nameof(InstrumentActionVm));
            }
        }

        public override void OnUserCanceled()
        {
            // ForceClose is queued on a thread-pool task and base.OnUserCanceled runs without
            // waiting for it. Unlike Cancel, this path does not invoke _updateAction.
            Task.Run(async () =>
            {
                ForceClose();
            });
            base.OnUserCanceled();
        }

        public override string Title => _action.name.Translate();

        /// <summary>
        /// Enabled only when every parameter is valid and the working action differs from the
        /// starting copy.
        /// </summary>
        public ICommand Apply =>
            new DelegateCommand(async () =>
            {
                // Waits for pending instrument changes so the measurement check below sees the
                // current state.
                await InstrumentVm.LiveInstrumentVM.WaitForInstrumentChanges();
                if (!InstrumentVm.LiveInstrumentVM.PerformingMeasurement)
                {
                    InstrumentActionVm.ApplyParametersToInstrument();
                    await OperationGrouper.Accept();
                    ForceClose();
                }
                else
                {
                    var toastPayload = new ShowToastPayload(Strings.Currently_Measuring, Strings.Wait_for_instrument_measurement_to_finish_, UI.Interfaces.ToastSeverity.Warning);
                    Aggregator.GetEvent<ShowToastEvent>().Publish(toastPayload);
                }
            }, () => ValidParameters && !_startingAction.Equals(_action));

        public string ApplyName => Strings.Apply;

        private readonly InstrumentAction _startingAction;
        private InstrumentAction _startCopy;

        public ICommand Cancel =>
            new DelegateCommand(async () =>
            {
                // Accepts the grouped operations, then hands the untouched original back through
                // the update delegate before closing.
                await OperationGrouper.Accept();
                _updateAction.Invoke(_startCopy);
                ForceClose();
            });

        public override void ProcessorRefresh()
        {
            // Options are refreshed before SyncOptions runs, which may rebuild the collection.
            // Their names are refreshed again at the end over the collection as it stands after
            // syncing.
            foreach (var option in InstrumentActionOptions)
            {
                option.ProcessorRefresh();
            }
            SyncOptions();
            base.ProcessorRefresh();
            RaisePropertyChanged(nameof(Apply));
            RaisePropertyChanged(nameof(ApplyName));
            RaisePropertyChanged(nameof(PresetSelectorEnabled));
            RaisePropertyChanged(nameof(ValidParameters));
            foreach (var option in InstrumentActionOptions)
            {
                ((IRefreshable)option.Name).ProcessorRefresh();
            }
        }


        /// <summary>
        /// Copied to a list because SyncOptions iterates the result several times.
        /// </summary>
        public List<InstrumentActionPreset> GetPresetsForModelIdAndActionType()
        {
            return OverwriteSettingsProfile<InstrumentConfigurationProfileSettings>.Instance.GetPresetsForModelID(InstrumentModelId, _action).ToList();
        }
    }
}
