/*
 * Keeps one instrument's list of tooling definitions and keeps it in line with the saved tooling
 * settings. The instance list is built lazily from the facade on first access. The static methods
 * change the saved profile first, save it, and then copy the same change into the list of every
 * connected instrument's manager. Refresh asks the facade to refresh each entry. Dispose frees
 * only the entries that no other instrument's list still holds.
 */
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Bindables.Instruments;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Settings;
using UI.Settings.Base;
using UI.Settings.SettingsModels;

namespace UI.BusinessLogic.Managers
{
    public class ToolingManager : RefreshableVmBase
    {
        private readonly IFacade _facade;
        private readonly GARSALIA.Data.Metrology.Instrument _instrument;
        /// <summary>
        /// Backing list for DefinedTooling; it stays null until the getter is first read.
        /// </summary>
        private SafeObservableCollection<ToolingDefinitionBindable> _definedTooling;

        public ToolingManager(IFacade facade, GARSALIA.Data.Metrology.Instrument instrument)
        {
            _facade = facade;
            _instrument = instrument;
        }

        public IList<ToolingDefinitionBindable> DefinedTooling
        {
            get
            {
                // The list is created and filled once, on the first read. Later reads return the
                // same instance, so the static methods can cast it back and change it in place.
                return _definedTooling ??= new SafeObservableCollection<ToolingDefinitionBindable>() { NeverOnUiThread = false }.Also(_ => _.AddRange(ToolingDefinitionBindable.GetToolingFor(_facade, _instrument)));
            }
        }

        public static void SetToolingDefinitions(IFacade facade, IList<ToolingDefinitionBindable> toolingDefinitions)
        {
            // Entries whose type is NoneToolingType are left out of the saved profile, but the
            // full list, including them, is passed to each instrument's Synchronize.
            OverwriteSettingsProfile<ToolingSettings>.Instance.ToolingProfiles = toolingDefinitions.Where(t => t.ToolingDefinition.ToolingDefinitionType is not NoneToolingType)
                .Select(t => t.ToolingDefinition).ToList();
            OverwriteSettingsProfile<ToolingSettings>.Save();
            // Reading DefinedTooling here loads any list that was not built yet. The cast holds
            // because the getter only ever stores a SafeObservableCollection.
            facade.InstManager.ConnectedInstruments.OfType<InstrumentToyViewModel>()
                .ForEach(toyVm => ((SafeObservableCollection<ToolingDefinitionBindable>)toyVm.LiveInstrumentVM.ToolingManager.DefinedTooling).Synchronize(toolingDefinitions));
        }

        public static void AddNewToolingDefinition(IFacade facade, ToolingDefinitionBindable toolingDefinitionBindable)
        {
            // The shared bindable itself is added to every instrument's list, so one instance can
            // be held by several managers; OnDispose relies on this.
            OverwriteSettingsProfile<ToolingSettings>.Instance.ToolingProfiles.Add(toolingDefinitionBindable.ToolingDefinition);
            OverwriteSettingsProfile<ToolingSettings>.Save();

            facade.InstManager.ConnectedInstruments.OfType<InstrumentToyViewModel>().ForEach(toyVm => ((SafeObservableCollection<ToolingDefinitionBindable>)toyVm.LiveInstrumentVM.ToolingManager.DefinedTooling).Add(toolingDefinitionBindable));
        }

        public static void RemoveToolingDefinition(IFacade facade, ToolingDefinitionBindable toolingDefinitionBindable)
        {
            // Removal finds the definition and the bindable by equality with the objects passed
            // in, so the caller must pass the same instances that were added.
            OverwriteSettingsProfile<ToolingSettings>.Instance.ToolingProfiles.Remove(toolingDefinitionBindable.ToolingDefinition);
            OverwriteSettingsProfile<ToolingSettings>.Save();

            facade.InstManager.ConnectedInstruments.OfType<InstrumentToyViewModel>().ForEach(toyVm => ((SafeObservableCollection<ToolingDefinitionBindable>)toyVm.LiveInstrumentVM.ToolingManager.DefinedTooling).Remove(toolingDefinitionBindable));
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();
            // The getter never returns null, so this reads the list and builds it on the first
            // refresh if needed.
            if (DefinedTooling != null)
            {
                foreach (var toolingDefinitionBindable in DefinedTooling)
                    _facade.RequestRefresh(toolingDefinitionBindable);
            }
        }
        protected override void OnDispose()
        {
            // Bindables that are also in another connected instrument's list stay alive. A
            // bindable is disposed only by the last manager that holds it.
            _definedTooling?.Where(t => !IsHeldByOtherInstrument(t)).ToList().ForEach(t => t?.Dispose());
            base.OnDispose();
        }

        /// <summary>
        /// Reads the other managers' backing fields directly, so this check never makes them load
        /// their lists. It compares by reference, so this manager is excluded.
        /// </summary>
        private bool IsHeldByOtherInstrument(ToolingDefinitionBindable tooling)
        {
            return _facade.InstManager.ConnectedInstruments.OfType<InstrumentToyViewModel>()
                .Select(vm => vm.LiveInstrumentVM.ToolingManager)
                .Any(m => m != null && m != this && m._definedTooling != null && m._definedTooling.Contains(tooling));
        }
    }
}
