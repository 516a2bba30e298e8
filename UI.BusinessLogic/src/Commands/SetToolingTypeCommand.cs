/*
 * Replaces a tooling definition's whole ToolingDefinitionType with another one as an undoable
 * change. The command keeps the type that is not in use, and Swap exchanges it with the
 * definition's current type. Do and Undo therefore both flip between the new and the previous
 * type. Each swap then refreshes the instrument's live view model when available and invokes the
 * optional refresh action.
 */
using System;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings.SettingsModels;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetToolingTypeCommand : CommandBase
    {
        #region member data
        private readonly ToolingDefinition _toolingDefinition;
        /// <summary>
        /// Holds the new type until the first Swap, then the replaced type, which Undo writes back.
        /// </summary>
        private ToolingType _otherValue;
        private readonly Action _refreshAction;
        #endregion
        public SetToolingTypeCommand(IFacade facade, Instrument instrument, ToolingDefinition toolingDefinition, ToolingType newValue, Action refreshAction) : base(facade)
        {
            Instrument = instrument;
            _toolingDefinition = toolingDefinition;
            _otherValue = newValue;
            _refreshAction = refreshAction;
        }

        public Instrument Instrument { get; }

        private void Swap()
        {
            var temp = _toolingDefinition.ToolingDefinitionType;
            _toolingDefinition.ToolingDefinitionType = _otherValue;
            _otherValue = temp;
            // Skips the refresh if the instrument has no view model, but the refresh action below
            // still runs.
            var vm = ((InstrumentToyViewModel)Facade.ViewModelForToy(Instrument))?.LiveInstrumentVM;
            if (vm != null)
                Facade.RequestRefresh(vm);
            
            _refreshAction?.Invoke();
        }

        #region Overrides of CommandBase
        public override async Task Do()
        {
            Swap();
        }

        public override async Task Undo()
        {
            Swap();
        }

        public override string Description
        {
            get => Strings.Set_Instrument_Tooling;
            set { }
        }

        #endregion
    }
}
