/*
 * Edits the list of tooling definitions for one instrument in a dialog. The constructor copies the
 * live instrument's defined tooling, minus any NoneToolingType entry, into a bindable collection.
 * It gives each entry a duplicate-name check and preselects the current tooling, or else the first
 * entry. Adding and removing run as GenericCommand operations whose Do steps change the collection
 * on the dispatcher. Cancel hands the pending changes to the OperationGrouper to cancel. Save puts
 * a None entry back at the front, stores the list through ToolingManager, reactivates the
 * previously active tooling or falls back to None, and then accepts the grouped changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using Prism.Commands;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.SettingsModels;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables.Instruments
{
    public class AddToolingViewModel : ViewBoss
    {
        private readonly IFacade _facade;

        public LiveInstrumentViewModel LiveInstrumentVm { get; }

        private readonly Instrument _instrument;

        /// <summary>
        /// Created once in the constructor under the ModifyToolingDefinitions label; OnCancel ends
        /// it with CancelChanges and OnSave with Accept, and SaveEnabled reads its undo list.
        /// </summary>
        private OperationGrouper OperationGrouper { get; }

        public AddToolingViewModel(
            IFacade facade,
            Instrument instrument) : base(new WindowParameters(), null, true)
        {
            _instrument = instrument;
            // The live instrument view model supplies DefinedTooling and CurrentTooling here, and
            // later ActiveTooling and SetActiveTooling in OnSave.
            LiveInstrumentVm =
                _instrument.GetViewModel<InstrumentToyViewModel>().LiveInstrumentVM;

            _facade = facade;
            // Initialize the tooling list.
            ToolingDefinitions = new SafeObservableCollection<ToolingDefinitionBindable>(LiveInstrumentVm
                .DefinedTooling
                .Where(t => t.ToolingDefinition.ToolingDefinitionType as NoneToolingType == null))
            {
                NeverOnUiThread = false
            };

            // Entries of NoneToolingType were filtered out above, so the dialog never lists or
            // renames them; OnSave inserts a fresh one before storing.
            foreach (var toolingDefinition in ToolingDefinitions)
            {
                toolingDefinition.InvalidName = InvalidName;
            }

            // Initialize the selected tooling definition.
            _selectedToolingDefinition = LiveInstrumentVm.CurrentTooling ?? ToolingDefinitions.FirstOrDefault();

            // Initialize the operation grouper.
            OperationGrouper = new OperationGrouper(
                _facade,
                Strings.ModifyToolingDefinitions);
        }


        /// <summary>
        /// Re-raised in ProcessorRefresh because it is computed from the collection rather than
        /// stored.
        /// </summary>
        public bool CanAddNewTooling => ToolingDefinitions.Any();

        public SafeObservableCollection<ToolingDefinitionBindable> ToolingDefinitions { get; private set; }

        private ToolingDefinitionBindable _selectedToolingDefinition;

        [Refreshable]
        public ToolingDefinitionBindable SelectedToolingDefinition
        {
            get { return _selectedToolingDefinition; }
            set
            {
                // There is no equality guard, so assigning the same item again still raises the
                // change and requests a refresh.
                _selectedToolingDefinition = value;
                RaisePropertyChanged("SelectedToolingDefinition");
                Facade.RequestRefresh(this);
            }
        }

        /// <summary>
        /// A new DelegateCommand is built on every read; it can execute only while the selected
        /// definition's name is not invalid.
        /// </summary>
        public ICommand AddNewTooling => new DelegateCommand(
            () =>
            {
                // Defaults: the radius and unit of the first static radius option, a
                // PinNestToolingType built from 0.125 and 1, and a profile name not yet used in
                // the list.
                var newBindable = new ToolingDefinitionBindable(_facade, new ToolingDefinition()
                    {
                        ForProbeRadius = RadiusWithUnits.StaticRadiusOptions.First().Radius,
                        ProbeUnits = RadiusWithUnits.StaticRadiusOptions.First().Unit,
                        ToolingDefinitionType = new PinNestToolingType(0.125, 1),
                        ProfileName = NextNewProfileName(ToolingDefinitions)
                    }, 
                    _instrument
                );

                // The new item gets the same duplicate-name check as the entries loaded in the
                // constructor.
                newBindable.InvalidName = InvalidName;

                // Start an operation.
                var operation = new GenericCommand(_facade)
                {
                    OnDo = async () =>
                    {
                        // Both the collection change and the selection happen inside one
                        // dispatcher call, so the list and its bound selection change together.
                        await GarsaliaLightVmBase.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ToolingDefinitions.Add(newBindable);
                            SelectedToolingDefinition = newBindable;
                        }));

                        Facade.RequestRefresh(this);
                    },
                    OnUndo = async () =>
                    {
                        await GarsaliaLightVmBase.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            ToolingDefinitions.Remove(newBindable);
                            // Undo selects the first remaining entry, or null when the list is now
                            // empty.
                            SelectedToolingDefinition = ToolingDefinitions.FirstOrDefault();
                        }));
                    }
                };

                operation.Run();
            },
            () => CanChangeSelectedToolingDefinition);

        /// <summary>
        /// Returns true when any listed entry's bindable name text equals the proposed name; the
        /// item being edited is itself in the list, so its own current text takes part.
        /// </summary>
        private bool InvalidName(string proposedName)
        {
            return ToolingDefinitions.Any(t => t.ProfileName.BindableText.Equals(proposedName));
        }

        private AsyncDelegateCommand _removeCurrentTooling;
        /// <summary>
        /// Built lazily and cached in _removeCurrentTooling, because ProcessorRefresh raises
        /// CanExecuteChanged on that field directly.
        /// </summary>
        public ICommand RemoveCurrentTooling => _removeCurrentTooling ?? (_removeCurrentTooling = new AsyncDelegateCommand(
            async _ =>
            {
                var operation = new GenericCommand(_facade)
                {
                    OnDo = async () =>
                    {
                        await GarsaliaLightVmBase.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // The next selection is found before Remove runs, while the selected
                            // item's position in the list is still known.
                            var nextToSelectTooling = ToolingDefinitions.GetNextElementInListIfCurrentRemoved(SelectedToolingDefinition);
                            ToolingDefinitions.Remove(SelectedToolingDefinition);
                            SelectedToolingDefinition = nextToSelectTooling;
                        }));

                        Facade.RequestRefresh(this);
                    },

                    OnUndo = async () =>
                    {
                        
                    }
                };

                await operation.Run();
            },
            o => ToolingDefinitions.Any()));

        public ICommand OnCancel => new DelegateCommand(async () =>
            {
                await OperationGrouper.CancelChanges();
                ForceClose();
            });

        public ICommand OnSave => new DelegateCommand(async () =>
            {
                // The None entry filtered out in the constructor goes back in at index 0 before
                // the whole list is stored.
                ToolingDefinitions.Insert(
                    0,
                    new ToolingDefinitionBindable(Facade, new ToolingDefinition() { ToolingDefinitionType = new NoneToolingType() }, _instrument));

                ToolingManager.SetToolingDefinitions(Facade, ToolingDefinitions);

                // DefinedTooling is read again after SetToolingDefinitions to find the entry whose
                // definition equals ActiveTooling.
                var definitionToActivate = LiveInstrumentVm.DefinedTooling
                    .FirstOrDefault(definedTooling => definedTooling.ToolingDefinition == LiveInstrumentVm.ActiveTooling)
                    ?.ToolingDefinition;

                if (definitionToActivate == null)
                {
                    // If the active tooling is no longer defined, the None entry is activated;
                    // First throws if no None entry is present.
                    definitionToActivate = LiveInstrumentVm.DefinedTooling
                        .First(t => t.ToolingDefinition.ToolingDefinitionType as NoneToolingType != null).ToolingDefinition;
                }

                LiveInstrumentVm.SetActiveTooling(definitionToActivate);

                // Changes are accepted only after the new list and active tooling are set; the
                // live instrument is refreshed after the dialog closes.
                await OperationGrouper.Accept();

                ForceClose();

                Facade.RequestRefresh(LiveInstrumentVm);
            },
            () => SaveEnabled);

        /// <summary>
        /// True when nothing is selected or the selected name is valid; false only when
        /// DisplayValueIsInvalid is true.
        /// </summary>
        public bool CanChangeSelectedToolingDefinition => SelectedToolingDefinition?.ProfileName.DisplayValueIsInvalid != true;

        /// <summary>
        /// Save needs at least one recorded undo in the grouper's runner plus a valid selected
        /// name.
        /// </summary>
        public bool SaveEnabled => OperationGrouper.DesiredRunner.Undoer.Undos.Any() && CanChangeSelectedToolingDefinition;

        public static string NextNewProfileName(IList<ToolingDefinitionBindable> toolingDefinitions)
        {
            var nextProfileName = Strings.New_Tooling;
            // Compares against each stored ToolingDefinition.ProfileName, not the edited bindable
            // text, and keeps applying IncrementOrStartNumbering until the name is unused.
            while (toolingDefinitions.Select(t => t.ToolingDefinition.ProfileName).Contains(nextProfileName))
            {
                nextProfileName = nextProfileName.IncrementOrStartNumbering();
            }

            return nextProfileName;
        }

        public override string Title => Strings.Tooling_Manager;

        [SuppressMessage("ReSharper", "RedundantNameQualifier")]
        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            
            RaisePropertyChanged("CanAddNewTooling");
            // OnSave builds a new command on each read, so raising it makes bindings fetch a fresh
            // command whose enabled state reflects SaveEnabled.
            RaisePropertyChanged("OnSave");
            RaisePropertyChanged("SaveEnabled");
            RaisePropertyChanged("CanChangeSelectedToolingDefinition");
            _removeCurrentTooling.RaiseCanExecuteChangedOnUi();

            foreach (var displayToolingDefinition in ToolingDefinitions)
            {
                // Each listed bindable gets its own refresh request, so their name-validity
                // displays follow changes elsewhere in the list.
                Facade.RequestRefresh(displayToolingDefinition);
            }
        }
    }
}
