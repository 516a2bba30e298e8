/*
 * Drives a dialog where the user picks a manufacturer and one of its instruments, can edit
 * connection parameters, and then adds the instrument with or without connecting. Picking a
 * manufacturer refreshes the instrument list and selects its first entry. Each change made in the
 * pickers stores the last selection, recomputes the connection attributes and re-evaluates the
 * commands. Outside the getting-started flow, the last manufacturer and instrument are restored
 * from the shared instrument settings; in that flow a None placeholder is preselected instead.
 * SaveInstrumentSettings saves the profile, and finishing the dialog calls it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GARSALIA.Graphics;
using GARSALIA.Instruments;
using Prism.Commands;
using UI.BusinessLogic.Bindables.Instruments;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Settings.Base;
using UI.Localization;
using UI.Settings;
using LocalizedStrings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels
{
    /// <summary>
    /// Placeholder manufacturer offered only in the getting-started flow; AvailableAddinInfo is
    /// never assigned and stays null, and Init does nothing.
    /// </summary>
    public class DummyNoneOption : Interfaces.Settings.Instruments.IInstrumentOem
    {
        public string Name => "None";
        public string Logo => "BlankControlTemplate";
        public List<Interfaces.Settings.Instruments.IInstrumentAddInInfo> AvailableAddinInfo { get; }

        public void Init(string name, string logo)
        {
        }
    }

    public class AddInstrumentViewModel : ViewBoss
    {
        private readonly bool _usedByGettingStarted;
        private readonly List<Interfaces.Settings.Instruments.IInstrumentAddInInfo> _instrumentsForManufacturer;
        private AsyncDelegateCommand<object> _onOk;
        private AsyncDelegateCommand<object> _onOkAndConnect;
        private AsyncDelegateCommand<object> _onConfigure;
        private ConnectionAttributes _connectionAttributes;
        private SelectableValue<Interfaces.Settings.Instruments.IInstrumentAddInInfo> _instruments;
        private SelectableValue<Interfaces.Settings.Instruments.IInstrumentOem> _manufacturers;
        private List<Interfaces.Settings.Instruments.IInstrumentOem> _availableManufacturers;
        private Interfaces.Settings.Instruments.IInstrumentOem _currentManufacturer;
        private Interfaces.Settings.Instruments.IInstrumentAddInInfo _currentInstrument;
        private bool _makeDefault;

        public AddInstrumentViewModel(bool usedByGettingStarted) : base(new WindowParameters(null, true, null, true, true))
        {
            _usedByGettingStarted = usedByGettingStarted;
            SetupManufacturers();
            // Must run after SetupManufacturers fills the list. The None placeholder is skipped
            // because its null instrument list cannot be enumerated. The remaining manufacturers'
            // instruments are flattened into one list, keeping non-null entries whose ShowInList
            // is set.
            _instrumentsForManufacturer = _availableManufacturers
                .Where(m => !(m is DummyNoneOption))
                .SelectMany(m => m?.AvailableAddinInfo.Where(info => info != null && info.ShowInList).Select(t => t)).ToList();
            // Restoring the instrument through the property setter also computes its connection
            // attributes.
            if (!_usedByGettingStarted)
                CurrentInstrument = OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.LastSelectedInstrument;
        }

        private void SetupManufacturers()
        {
            _availableManufacturers = new List<Interfaces.Settings.Instruments.IInstrumentOem>();
            _availableManufacturers.AddRange(InstrumentManager.AvailableManufacturers);

            if (_usedByGettingStarted)
            {
                var newItem = new DummyNoneOption();
                // Placed first and selected so that ValidManufacturerIsSelected starts false and
                // the instrument picker starts disabled.
                _availableManufacturers.Insert(0, newItem); //add in a none option!
                CurrentManufacturer = newItem;
            }
            else
            {
                var lastManufacturer = OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.LastSelectedInstrument?.Parent;
                if (lastManufacturer != null)
                    CurrentManufacturer = _availableManufacturers.FirstOrDefault(m => m == lastManufacturer);
            }
        }

        public Interfaces.Settings.Instruments.IInstrumentOem CurrentManufacturer
        {
            get => _currentManufacturer;
            set
            {
                if (value == _currentManufacturer) return;
                _currentManufacturer = value;
                RaisePropertyChanged(nameof(CurrentManufacturer));
            }
        }

        [Refreshable]
        public SelectableValue<Interfaces.Settings.Instruments.IInstrumentOem> Manufacturers
        {
            get
            {
                if (_manufacturers != null) return _manufacturers;
                _manufacturers = new SelectableValue<Interfaces.Settings.Instruments.IInstrumentOem>(
                    false, () => _availableManufacturers, () => CurrentManufacturer, () => LocalizedStrings.Manufacturer, DisplayPropertyTooltip.None, null,
                    inst => inst.Name.Translate());
                _manufacturers.OnUserChanged = () =>
                {
                    CurrentManufacturer = _manufacturers.CurrentSelection;
                    RaisePropertyChanged(nameof(ValidManufacturerIsSelected));
                    // The instrument list is refreshed before its first option is taken, so the
                    // choice comes from the new manufacturer. If that manufacturer has no listed
                    // instruments, the selection becomes null and the save commands become
                    // unavailable.
                    Instruments.ProcessorRefresh();
                    Instruments.CurrentSelection = Instruments.AvailableOptionsList.OfType<Interfaces.Settings.Instruments.IInstrumentAddInInfo>().FirstOrDefault();
                    UpdateCurrentInstrument();
                    return null;
                };
                return _manufacturers;
            }
        }

        public bool ValidManufacturerIsSelected => CurrentManufacturer != null && !(CurrentManufacturer is DummyNoneOption);

        public Interfaces.Settings.Instruments.IInstrumentAddInInfo CurrentInstrument
        {
            get => _currentInstrument;
            private set
            {
                if (value == _currentInstrument) return;
                _currentInstrument = value;
                RaisePropertyChanged(nameof(CurrentInstrument));
                // Each instrument change replaces the connection attributes with the defaults for
                // that instrument, discarding any set through the configure command.
                _connectionAttributes = InstrumentConnectionViewModel.GetConnectionParameters(CurrentInstrument);
            }
        }

        [Refreshable]
        public SelectableValue<Interfaces.Settings.Instruments.IInstrumentAddInInfo> Instruments
        {
            get
            {
                if (_instruments != null) return _instruments;

                _instruments = new SelectableValue<Interfaces.Settings.Instruments.IInstrumentAddInInfo>(
                    true,
                    () => _instrumentsForManufacturer.Where(inst => inst != null && inst.Parent == Manufacturers.CurrentSelection),
                    () => CurrentInstrument,
                    () => LocalizedStrings.Instrument,
                    DisplayPropertyTooltip.None,
                    () => ValidManufacturerIsSelected,
                    i => i?.Name.Translate());

                _instruments.OnUserChanged = () =>
                {
                    UpdateCurrentInstrument();
                    return null;
                };
                _instruments.EnabledCheck = () => ValidManufacturerIsSelected;

                return _instruments;
            }
        }

        private void UpdateCurrentInstrument()
        {
            // Reads the _instruments field directly, so the Instruments property must have been
            // created first, and both callers ensure this. The last selection is stored in memory
            // here and saved later by SaveInstrumentSettings. Commands that have not been created
            // yet are skipped.
            CurrentInstrument = _instruments.CurrentSelection;
            OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.LastSelectedInstrument = _instruments.CurrentSelection;
            RaisePropertyChanged(nameof(InstrumentSelected));
            _onOk?.RaiseCanExecuteChangedOnUi();
            _onOkAndConnect?.RaiseCanExecuteChangedOnUi();
            _onConfigure?.RaiseCanExecuteChangedOnUi();
            RaisePropertyChanged(nameof(MakeDefault));
        }

        public bool InstrumentSelected => CurrentInstrument != null;
        public bool MakeDefault
        {
            get => _makeDefault;
            set
            {
                if (value == _makeDefault) return;
                _makeDefault = value;
                RaisePropertyChanged(nameof(MakeDefault));
            }
        }
        public InstrumentAppDefaultSettings InstrumentDefaults => OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance;

        public void SaveInstrumentSettings()
        {
            // The default key is written only when an instrument is chosen and MakeDefault is set,
            // but the profile is saved in every case, which also persists the last selection.
            if (CurrentInstrument != null && MakeDefault)
            {
                OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Instance.DefaultInstrumentKey = CurrentInstrument.ModelId;
            }
            OverwriteSettingsProfile<InstrumentAppDefaultSettings>.Save();
        }

        public async Task FinishAddInstrumentDialog(bool connect)
        {
            SaveInstrumentSettings();
            var modelId = CurrentInstrument?.ModelId;
            // The window closes even when no instrument is selected and nothing is added.
            if (modelId != null) await AddInstrumentUserAction.AddInstrument(Facade, modelId, connect, _connectionAttributes);
            ForceClose();
        }

        public ICommand OnSave 
        {
            get
            {
                if (_onOk != null) return _onOk;
                // Created once and kept, so that UpdateCurrentInstrument can raise
                // CanExecuteChanged on it; it differs from OnSaveAndConnect only in passing false
                // for connect.
                _onOk = new AsyncDelegateCommand<object>(async _ => await FinishAddInstrumentDialog(false), _ => CurrentInstrument != null);
                return _onOk;
            }
        }

        public ICommand OnSaveAndConnect
        {
            get
            {
                if (_onOkAndConnect != null) return _onOkAndConnect;
                _onOkAndConnect = new AsyncDelegateCommand<object>(async _ => await FinishAddInstrumentDialog(true), _ => CurrentInstrument != null);
                return _onOkAndConnect;
            }
        }

        public ICommand OnConfigureInstrument
        {
            get
            {
                if (_onConfigure != null) return _onConfigure;
                _onConfigure = new AsyncDelegateCommand<object>(async _ =>
                {
                    // After Show completes, the connection dialog's attributes replace the current
                    // ones, so they are what FinishAddInstrumentDialog passes on.
                    var currentInstrumentData = Instruments.CurrentSelection;
                    _connectionAttributes = _connectionAttributes ?? InstrumentConnectionViewModel.GetConnectionParameters(currentInstrumentData);
                    var vm = new InstrumentConnectionViewModel(_connectionAttributes, currentInstrumentData);
                    await vm.Show();
                    _connectionAttributes = vm.ConnectionAttributes;
                }, _ => _connectionAttributes != null && _connectionAttributes.hasConnectionParameters);
                return _onConfigure;
            }
        }

        public ICommand OnCancel => new DelegateCommand(ForceClose);

        public override string Title => LocalizedStrings.Add_New_Instrument;
    }
}
