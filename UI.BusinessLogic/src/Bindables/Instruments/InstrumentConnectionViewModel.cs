/*
 * Builds the dialog view model for editing an instrument's connection settings. The connection
 * parameters are split two ways: selectable parameters get a checkbox whose command changes which
 * one is selected, and every other parameter gets an editor chosen by its type (IP address, COM
 * port or ID string). User edits become commands on the Facade, collected by an OperationGrouper;
 * Save serializes and accepts them, and Cancel rolls them back. ProcessorRefresh passes down to
 * each wrapper, so every editor re-reads the one shared ConnectionAttributes object. A background
 * task can load the add-in to list discoverable devices, and picking one writes its address into
 * the IP editor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments;
using GARSALIA.Instruments.Interface;
using Prism.Commands;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Settings.Instruments;
using CommPort = GARSALIA.Instruments.CommPortConnectionParameter;
using I18N = UI.Localization.Strings;
using UI.Localization;

namespace UI.BusinessLogic.Bindables.Instruments
{
    /// <summary>
    /// Every wrapper, checkbox and command reads or changes the same ConnectionAttributes instance
    /// passed in, so edits made anywhere are visible to Save and to the validity check.
    /// </summary>
    public class InstrumentConnectionViewModel : ViewBoss
    {
        /// <summary>
        /// Only read by Save: when it is null, Save calls Accept(true, true) instead of the plain
        /// Accept().
        /// </summary>
        private readonly Instrument _toy;
        /// <summary>
        /// Starts empty and is filled once, on the dispatcher, after background discovery finishes.
        /// </summary>
        public ObservableCollection<ConnectionAttributesWrapper> DiscoverableIps { get; } = new ObservableCollection<ConnectionAttributesWrapper>();
        public ConnectionAttributes ConnectionAttributes { get; private set; }
        private BoolValue _simulate, _compensateLevel;
        private ButtonValue _save;
        public InstrumentConnectionViewModel(ConnectionAttributes connectionAttributes, IInstrumentAddInInfo addInHelper, Instrument toy = null)
            : base(new WindowParameters(null, true, null, true, true), null, true, true, true, true)
        {
            _toy = toy;
            ConnectionAttributes = connectionAttributes;
            AddInHelper = addInHelper;
            // Collects the commands issued while the dialog is open, so Save can accept them
            // together and Cancel can undo them together.
            OperationGrouper = new OperationGrouper(Facade, I18N.Configure_Instrument_Connection, true, ProcessorRefresh);

            var selectableConnectionParameters = connectionAttributes.parameters.OfType<ISelectableConnectionParameter>().ToList();
            // The factory runs each time a selection checkbox is changed, and captures the
            // selection at that moment. For example, if A is selected and the user ticks B, Do
            // selects B and Undo re-selects A.
            _selectableConnectionParamWrappers = selectableConnectionParameters.Select(s => GetConnectionParamterWrapper(Facade, s, param =>
            {
                var cmd = new GenericCommand(Facade);
                var currentSelected = ConnectionAttributes.Selected;
                cmd.OnDo = async () =>
                {
                    ConnectionAttributes.SetSelected(param);
                    ProcessorRefresh();
                };
                cmd.OnUndo = async () =>
                {
                    ConnectionAttributes.SetSelected(currentSelected);
                    ProcessorRefresh();
                };
                return cmd;
            })).ToList();

            // Takes every parameter that is not selectable; a parameter type the factory does not
            // know throws ArgumentOutOfRangeException here, inside the constructor.
            _connectionParamWrappers = connectionAttributes.parameters.ToList().Where(p => !(p is ISelectableConnectionParameter)).Select(p => GetConnectionParameterWrapper(Facade, p)).ToList();

            // Runs discovery on a pool thread so the constructor returns without waiting for the
            // add-in to load and probe.
            Task.Run(() =>
            {
                GetDiscoverableIPs();
            });
        }

        private void GetDiscoverableIPs()
        {
            // Leaves DiscoverableIps untouched when auto-detect is unsupported. If the add-in
            // fails to load, an empty list is still posted to the dispatcher.
            if (SupportsAutoDetect)
            {

                var connParams = new List<ConnectionAttributesWrapper>();
                InstrumentConduit conduit = new InstrumentConduit();
                if (conduit.LoadAddIn(AddInHelper.AddIn))
                {
                    // Safeguards are set up after loading and before any query is sent to the
                    // add-in.
                    conduit.EstablishIsolationSafeguards(InstrumentManager.HostAssemblyDirectory, InstrumentManager.AddInAssemblyDirectory);
                    foreach (var discoverableConnectionParameter in conduit.GetDiscoverableConnectionParameters(AddInHelper.ModelId))
                    {
                        // Pairs each discovered parameter set with the add-in info found from its
                        // own model id, which gives the display name used by
                        // ConnectionAttributesWrapper.
                        var conduitWrapper = new ConnectionAttributesWrapper(InstrumentManager.FindAddinInfo(discoverableConnectionParameter.modelID.GetAddInInfo().ModelId), discoverableConnectionParameter);
                        connParams.Add(conduitWrapper);
                    }
                    // The add-in is unloaded only after the whole result list has been built.
                    conduit.UnLoadAddIn();
                }
                // DiscoverableIps is bound to the UI, so it is changed on the dispatcher thread
                // and not on the discovery task's thread.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    DiscoverableIps.AddRange(connParams);
                    RaisePropertyChanged("DiscoverableIps");
                }));
            }
        }

        public bool SupportsAutoDetect
        {
            get
            {
                return ConnectionAttributes.hasConnectionParameters && ConnectionAttributes.canDiscoverParameters;
            }
        }

        /// <summary>
        /// Looks for the IP editor first among the plain wrappers, then inside a selectable IP
        /// wrapper, and throws when neither exists. It then runs the same set-address command a
        /// typed edit would produce.
        /// </summary>
        private async void RunCommand(string newIp)
        {
            var ipConnectionParameterWrapper = ConnectionParamWrappers.OfType<IPConnectionParameterWrapper>().FirstOrDefault()
                                               ?? SelectableConnectionParamWrappers.OfType<SelectableConnectionParameterWrapper<IPAddressConnectionParameter>>().FirstOrDefault()?.ConnectionParameterWrapper as IPConnectionParameterWrapper;
            if (ipConnectionParameterWrapper == null)
            {
                throw new InvalidOperationException("Errror finding IPConnectionParameterWrapper");
            }
            await ipConnectionParameterWrapper.SetIpAddressCmd(newIp).Run();
        }

        /// <summary>
        /// While the simulator is on, the manual connection fields are disabled.
        /// </summary>
        public bool IsConnectionParametersEnabled => !ConnectionAttributes.runSimulator;

        public ConnectionAttributesWrapper SelectedDiscoverableIp
		{
			// Computed on every read: it returns the discovered entry whose IP equals the current
			// IP parameter. After RunCommand changes the address and ProcessorRefresh raises the
			// change, the list highlight follows it. With no IP parameter, both sides compare
			// against null.
			get { return DiscoverableIps.FirstOrDefault(d => d.ConnectionParams.GetIpAddressConnectionParameter.ipAddress == ConnectionAttributes.GetIpAddressConnectionParameter?.ipAddress); }
			set
			{
				// A null value, for example when the list clears its selection, leaves the stored
				// address as it is.
				if (value != null)
					RunCommand(value.Address);
			}
		}

        [Refreshable]
        public BoolValue Simulate
        {
            get
            {
                // Created lazily, once. Its delegates read ConnectionAttributes live, so every
                // refresh shows the current value.
                if (_simulate == null)
                {
                    _simulate = new BoolValue(() => I18N.Simulate, DisplayPropertyTooltip.None);
                    _simulate.VisibilityCheck = () => ConnectionAttributes?.hasSimulator ?? false;
                    _simulate.DataSource = () => { return ConnectionAttributes?.runSimulator; };
                    // The field is named by string, so this string must stay in step with the
                    // runSimulator member of ConnectionAttributes.
                    _simulate.OnUserChanged = () => { return new SetPropertyOrFieldCommand(Facade, ConnectionAttributes, "runSimulator", _simulate.BuildingValue); };
                }
                return _simulate;
            }
        }
        
        [Refreshable]
        public BoolValue CompensateLevel
        {
            get
            {
                if (_compensateLevel == null)
                {
                    _compensateLevel = new BoolValue(() => I18N.Level_Compensator, DisplayPropertyTooltip.None);
                    _compensateLevel.DataSource = () => { return ConnectionAttributes?.setLevelCompOn; };
                    _compensateLevel.VisibilityCheck = () => ConnectionAttributes?.hasLevelComp ?? false;
                    // Same pattern as Simulate: the string "setLevelCompOn" must match the field
                    // on ConnectionAttributes.
                    _compensateLevel.OnUserChanged = () => { return new SetPropertyOrFieldCommand(Facade, ConnectionAttributes, "setLevelCompOn", _compensateLevel.BuildingValue); };
                }
                return _compensateLevel;
            }
        }

        [Refreshable]
        public ButtonValue Save
        {
            get
            {
                if (_save == null)
                {
                    _save = new ButtonValue(() => I18N.OK, () => I18N.OK, DisplayPropertyTooltip.None);
                    // The click returns null rather than a command. The actual work, serialize,
                    // then accept the grouped edits, then close, runs in that order on a
                    // background task.
                    _save.OnUserClicked = () =>
                    {
                        Task.Run(async () =>
                        {
                            // Serializes before accepting, so the stored settings match the edits
                            // that are about to be committed.
                            SaveConnectionParameters(AddInHelper, ConnectionAttributes);
                            if (_toy != null)
                                await OperationGrouper.Accept();
                            else
                                await OperationGrouper.Accept(true, true);

                            ForceClose();
                        });
                        return null;
                    };
                    _save.VisibilityCheck = () => true;
                    // Enabled when every parameter, selectable ones included, passes IsValid, or
                    // when the simulator is on. For example, an invalid IP with Simulate ticked
                    // still allows OK.
                    _save.EnabledCheck = () => ConnectionAttributes.parameters.All(c => c.IsValid()) || ConnectionAttributes.runSimulator;
                }
                return _save;
            }
        }
        public bool Canceled { get; set; }
        
        public ICommand Cancel
        {
            get
            {
                // A new command object is created on each read of Cancel.
                return new DelegateCommand(async () =>
                {
                    OnUserCanceled();
                    ForceClose();
                });
            }
        }

        /// <summary>
        /// Does nothing when either argument is null; addIn is only checked for null, and the
        /// serialization itself is done by connectionAttributes.
        /// </summary>
        public static void SaveConnectionParameters(IInstrumentAddInInfo addIn, ConnectionAttributes connectionAttributes)
        {
            if (connectionAttributes == null || addIn == null)
                return;

            connectionAttributes.Serialize();
        }

        public override void OnUserCanceled()
        {
            // Blocks until the grouped changes are undone, and only then sets Canceled and runs
            // the base cancel logic.
            Task.Run(() => OperationGrouper.CancelChanges()).Wait();
            Canceled = true;
            base.OnUserCanceled();
        }

        public override string Title => I18N.Configure_Instrument_Connection;


        /// <summary>
        /// Returns null when addInHelper is null or the add-in fails to load. A null ModelId goes
        /// through a local LiveInstrumentInterface; any other value queries the add-in through an
        /// InstrumentConduit for that model.
        /// </summary>
        public static ConnectionAttributes GetConnectionParameters(IInstrumentAddInInfo addInHelper)
        {
            if (addInHelper == null)
                return null;

            ConnectionAttributes connectionAttributes = null;
            switch (addInHelper.ModelId)
            {
                case null:
                    // local 
                    if (string.IsNullOrWhiteSpace(addInHelper.ModelId))
                    {
                        var gaugeModel = InstrumentManager.GetLocalModelData(addInHelper);
                        var liveInstrumentInterface = new LiveInstrumentInterface();
                        if (liveInstrumentInterface.LoadAddIn(addInHelper.AddIn, InstrumentManager.HostAssemblyDirectory,
                            InstrumentManager.AddInAssemblyDirectory))
                        {
                            connectionAttributes = liveInstrumentInterface.GetConnectionParameters(gaugeModel?.ModelId);
                            // Disposed only on the path where LoadAddIn succeeded.
                            liveInstrumentInterface.Dispose();
                        }
                    }
                    break;
                default:
                    var hostConduit = new InstrumentConduit();
                    if (hostConduit.LoadAddIn(addInHelper.AddIn))
                    {
                        hostConduit.EstablishIsolationSafeguards(InstrumentManager.HostAssemblyDirectory,
                            InstrumentManager.AddInAssemblyDirectory);
                        connectionAttributes = hostConduit.GetConnectionParams(addInHelper.ModelId);
                        hostConduit.UnLoadAddIn();
                    }
                    break;
            }

            return connectionAttributes;
        }

        /// <summary>
        /// Chooses the wrapper by the selectable parameter's generic type: IP address, COM port or
        /// ID string. Any other type throws ArgumentOutOfRangeException.
        /// </summary>
        public static IRefreshable GetConnectionParamterWrapper(IFacade facade, ISelectableConnectionParameter selectableConnParam, Func<ISelectableConnectionParameter, ICommandBase> setSelection)
        {
            switch (selectableConnParam)
            {
                case SelectableConnectionParameter<IPAddressConnectionParameter> ipSelectable:
                    return new SelectableConnectionParameterWrapper<IPAddressConnectionParameter>(facade, ipSelectable, setSelection);
                case SelectableConnectionParameter<CommPort> comSelectable:
                    return new SelectableConnectionParameterWrapper<CommPort>(facade, comSelectable, setSelection);
                case SelectableConnectionParameter<IDStringConnectionParameter> idSelectable:
                    return new SelectableConnectionParameterWrapper<IDStringConnectionParameter>(facade, idSelectable, setSelection);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Plain counterpart of the selectable factory above. It is also used by
        /// SelectableConnectionParameterWrapper to build its inner editor.
        /// </summary>
        public static IRefreshable GetConnectionParameterWrapper(IFacade facade, ConnectionParameter connParam)
        {
            switch (connParam)
            {
                case IPAddressConnectionParameter ipSelectable:
                    return new IPConnectionParameterWrapper(facade, ipSelectable);
                case CommPort comSelectable:
                    return new ComConnectionParameterWrapper(facade, comSelectable);
                case IDStringConnectionParameter idSelectable:
                    return new IDStringConnectionParameterWrapper(facade, idSelectable);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        private readonly List<IRefreshable> _selectableConnectionParamWrappers;
        public List<IRefreshable> ConnectionParamWrappers { get { return _connectionParamWrappers; } }
        public List<IRefreshable> SelectableConnectionParamWrappers { get { return _selectableConnectionParamWrappers; } }
        private readonly List<IRefreshable> _connectionParamWrappers;
        public IInstrumentAddInInfo AddInHelper { get; }
        private OperationGrouper OperationGrouper { get; }

        /// <summary>
        /// Refreshes the base, then every plain and selectable wrapper. It then raises change
        /// notifications for the computed properties, which would otherwise keep showing stale
        /// values in the UI.
        /// </summary>
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            ConnectionParamWrappers.ForEach(c => c.ProcessorRefresh());
            SelectableConnectionParamWrappers.ForEach(c => c.ProcessorRefresh());
            RaisePropertyChanged(nameof(SelectedDiscoverableIp));
            RaisePropertyChanged(nameof(Save));
            RaisePropertyChanged(nameof(IsConnectionParametersEnabled));
        }

    }

    /// <summary>
    /// One discovered device as shown in the DiscoverableIps list: its connection parameters plus
    /// the add-in info that supplies its name.
    /// </summary>
    public class ConnectionAttributesWrapper
    {
        public ConnectionAttributesWrapper(IInstrumentAddInInfo addInInfo, ConnectionAttributes connectionAttributes)
        {
            ConnectionParams = connectionAttributes;
            AddInInfo = addInInfo;

        }

        public ConnectionAttributes ConnectionParams { get; }

        public string Name => AddInInfo.Name.Translate();

        public IInstrumentAddInInfo AddInInfo { get; }

        /// <summary>
        /// Reads only the first parameter and yields null when that parameter is not an IP address;
        /// the parameters list must contain at least one entry.
        /// </summary>
        public string Address => (ConnectionParams.parameters[0] as IPAddressConnectionParameter)?.ipAddress;

        public override string ToString()
        {
	        return string.IsNullOrWhiteSpace(Name)
		        ? Address
		        : $"{Address} - {Name}";
        }
    }

    /// <summary>
    /// Common base for the per-type editors; it holds the facade used to build commands and the
    /// parameter those commands change.
    /// </summary>
    public abstract class ConnectionParameterWrapper<TConParam> : RefreshableVmBase where TConParam : ConnectionParameter
    {
        protected readonly IFacade _facade;
        protected readonly TConParam _connectionParameter;
        public ConnectionParameterWrapper(IFacade facade, TConParam connectionParameter)
        {
            _facade = facade;
            _connectionParameter = connectionParameter;
        }

        public string Label => _connectionParameter.label.Translate();

        /// <summary>
        /// Evaluated on each read, so it reflects the parameter's current value.
        /// </summary>
        public bool IsValid => _connectionParameter.IsValid();
    }

    public class IPConnectionParameterWrapper : ConnectionParameterWrapper<IPAddressConnectionParameter>
    {
        public IPConnectionParameterWrapper(IFacade facade, IPAddressConnectionParameter connectionParameter) : base(facade, connectionParameter)
        {
            // Refreshing here starts the connectability check, so IpConnectable reflects the
            // stored address from the start.
            ProcessorRefresh();
        }

        private TextValue _value;
        [Refreshable]
        public TextValue Value
        {
            get
            {
                if (_value == null)
                {
                    var textValue = new TextValue(() => _facade, () => Label, DisplayPropertyTooltip.None, false)
                        {DataSource = () => _connectionParameter.ipAddress};
                    textValue.OnUserChanged = () => SetIpAddressCmd(_value.BuildingValue);
                    // Starts a connectability probe on the typed text without awaiting it, so
                    // validation returns at once and IpConnectable updates later.
                    textValue.ValidChange = val =>
                    {
                        CheckIfConnectable(val);
                        return IPAddressConnectionParameter.ValidCheck(val) ? null : I18N.Not_valid_IP_address;
                    };
                    _value = textValue;
                }
                return _value;
            }
        }

        public ICommandBase SetIpAddressCmd(string newIP)
        {
            // Shared by typed edits and by the view model's selection of a discovered IP, so both
            // paths change ipAddress the same way.
            return new SetPropertyOrFieldCommand(_facade, _connectionParameter, "ipAddress", newIP);
        }

        private bool _ipConnectable;
        public bool IpConnectable
        {
            get { return _ipConnectable; }
            set
            {
                // Notifies only on a real change, so repeated probes with the same result do not
                // raise change events.
                if (value == _ipConnectable)
                    return;
                _ipConnectable = value;
                RaisePropertyChanged();
            }
        }

        public IPAddressConnectionParameter Connection => _connectionParameter;

        public async Task CheckIfConnectable(string ip)
        {
            IpConnectable = await _connectionParameter.IsCurrentConnectable(ip);
        }

        public override async void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            await CheckIfConnectable(_connectionParameter.ipAddress);
        }
    }

    public class ComConnectionParameterWrapper : ConnectionParameterWrapper <CommPort>
    {
        public ComConnectionParameterWrapper(IFacade facade, CommPort connectionParameter) : base(facade, connectionParameter)
        {
        }

        private IntIterator _value;
        [Refreshable]
        public IntIterator Value
        {
            get
            {
                if (_value == null)
                {
                    // The editable port number is limited to 1–100, and a change through this
                    // value becomes a SetPropertyOrFieldCommand on commValue.
                    var intValue = new IntValue(() => _facade, () => Label, DisplayPropertyTooltip.None, false)
                    {
                        DataSource = () => _connectionParameter.commValue,
                        CommandWhenChanged = value => new SetPropertyOrFieldCommand(_facade, _connectionParameter, "commValue", value),
                        MinValue = 1,
                        MaxValue = 100
                    };
                    // The iterator's callback writes commValue straight onto the parameter and
                    // refreshes, whereas edits through intValue go through CommandWhenChanged.
                    _value = new IntIterator(_facade, intValue, value =>
                    {
                        _connectionParameter.commValue = value;
                        ProcessorRefresh();
                    });
                }
                return _value;
            }
        }
    }

    public class IDStringConnectionParameterWrapper : ConnectionParameterWrapper<IDStringConnectionParameter>
    {
        public IDStringConnectionParameterWrapper(IFacade facade, IDStringConnectionParameter connectionParameter) : base(facade, connectionParameter)
        {
        }

        private TextValue _value;
        [Refreshable]
        public TextValue Value
        {
            get
            {
                if (_value == null)
                {
                    // A rejected value reports the parameter's translated label in the message.
                    var textValue = new TextValue(() => _facade, () => Label, DisplayPropertyTooltip.None, false)
                    {
                        DataSource = () => _connectionParameter.id
                    };
                    textValue.OnUserChanged = () => new SetPropertyOrFieldCommand(_facade, _connectionParameter, "id", _value.BuildingValue);
                    textValue.ValidChange = val =>
                    {
                        // The typed text is checked, not the stored ID.
                        return new IDStringConnectionParameter(_connectionParameter.label, val).IsValid() ? null : string.Format(I18N.Not_a_valid__0__address, Label);
                    };
                    _value = textValue;
                }
                return _value;
            }
        }
    }

    public class SelectableConnectionParameterWrapper<TConParam> : ConnectionParameterWrapper<TConParam> where TConParam : ConnectionParameter
    {
        private readonly ISelectableConnectionParameter _selectable;
        private readonly Func<ISelectableConnectionParameter, ICommandBase> _setSelection;

        /// <summary>
        /// The base receives the inner ConnParam, so Label and IsValid come from the wrapped
        /// parameter, while _selectable keeps the selection state.
        /// </summary>
        public SelectableConnectionParameterWrapper(IFacade facade, SelectableConnectionParameter<TConParam> selectable, Func<ISelectableConnectionParameter, ICommandBase> setSelection ) : base(facade,selectable.ConnParam)
        {
            _selectable = selectable;
            _setSelection = setSelection;
        }
        private BoolValue _selected;
        [Refreshable]
        public BoolValue Selected
        {
            get
            {
                if (_selected == null)
                {
                    var boolValue = new BoolValue(() => Label, DisplayPropertyTooltip.None);
                    boolValue.DataSource = () => _selectable.Selected;
                    // Asks the view model's factory for a command for this parameter; running it
                    // selects this parameter and can undo back to the previous selection.
                    boolValue.OnUserChanged = () => _setSelection(_selectable);
                    _selected = boolValue;
                }
                return _selected;
            }
        }

        private IRefreshable _connectionParameterWrapper;
        /// <summary>
        /// Built lazily with the plain factory, so a selectable IP parameter has an inner
        /// IPConnectionParameterWrapper, which RunCommand looks for when no plain IP editor exists.
        /// </summary>
        [Refreshable]
        public IRefreshable ConnectionParameterWrapper => _connectionParameterWrapper ?? (_connectionParameterWrapper = InstrumentConnectionViewModel.GetConnectionParameterWrapper(_facade, _connectionParameter));
    }
}
