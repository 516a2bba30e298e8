/*
 * Applies a tooling definition to a connected instrument. It reuses a matching defined tooling
 * entry, or otherwise adds a new one built from a copy. The switch itself runs as a nested
 * SetToolingCommand, and Undo removes any tooling it added before undoing that switch.
 */
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Bindables.Instruments;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings.SettingsModels;
using GARSALIA.Core;

using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetPlayToolingCommand : CommandBase
    {
        private readonly Instrument _instrument;
        private readonly ToolingDefinition _toolingDefinition;

        private ToolingDefinitionBindable _newToolingDefinitionBindable;
        private SetToolingCommand _setToolingCmd;

        public SetPlayToolingCommand(IFacade facade, Instrument instrument, ToolingDefinition toolingDefinition) : base(facade)
        {
            _instrument = instrument;
            _toolingDefinition = toolingDefinition;
        }

        public override async Task Do()
        {
            var instVm = ((InstrumentToyViewModel)Facade.WaitForToyToBeWrapped(_instrument))?.LiveInstrumentVM;
            if(instVm == null)
                throw new CommandFailureException(string.Format(Strings._0__must_be_connected_, _instrument.Name));
            
            var matchingTool = instVm.DefinedTooling.FirstOrDefault(t => t.ToolingDefinition == _toolingDefinition);

            ToolingDefinition toolingDefinitionToSet;
            if (matchingTool == null)
            {
                // Add a new tooling definition and use the values from the play jump.
                _toolingDefinition.ProfileName = AddToolingViewModel.NextNewProfileName(instVm.DefinedTooling);
                toolingDefinitionToSet = _toolingDefinition.MakeCopy();
                _newToolingDefinitionBindable = new ToolingDefinitionBindable(Facade, toolingDefinitionToSet, _instrument);
                // Registration happens immediately, outside the nested command, which is why Undo
                // removes it explicitly.
                ToolingManager.AddNewToolingDefinition(Facade, _newToolingDefinitionBindable);
            }
            else
            {
                toolingDefinitionToSet = matchingTool.ToolingDefinition;
            }

            _setToolingCmd = new SetToolingCommand(Facade, _instrument, toolingDefinitionToSet);
            await DoNestedCommand(_setToolingCmd);
        }

        public override async Task Undo()
        {
            // _newToolingDefinitionBindable is set only when Do added a definition, so Undo leaves
            // reused tooling in place.
            if (_newToolingDefinitionBindable != null)
            {
                ToolingManager.RemoveToolingDefinition(Facade, _newToolingDefinitionBindable);
            }
            await _setToolingCmd.Undo();
        }

        /// <summary>
        /// The description has no default and stays null until assigned.
        /// </summary>
        public override string Description { get; set; }
    }
}
