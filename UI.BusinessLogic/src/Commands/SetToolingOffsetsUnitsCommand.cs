/*
 * Changes the unit a tooling definition displays its values in, with undo support. It keeps the
 * unit that is not currently shown and exchanges it with DisplayAs on each Swap. Because Do and
 * Undo both call Swap, repeated calls alternate between the new and the old unit. Each swap
 * refreshes the instrument's live view model, if one exists, and then invokes the optional refresh
 * callback.
 */
using System;
using System.Threading.Tasks;
using static GARSALIA.Core.UnitOfLength;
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
    public class SetToolingOffsetsUnitsCommand : CommandBase
    {
        #region member data
        /// <summary>
        /// The requested unit until Do runs. From then on it is the unit that Undo or the next swap
        /// will restore.
        /// </summary>
        private UnitType _otherUnit;
        private readonly ToolingDefinition _toolingDefinition;
        private readonly Action _refreshAction;
        #endregion

        public SetToolingOffsetsUnitsCommand(IFacade facade, Instrument instrument, ToolingDefinition toolingDefinition, UnitType newUnit, Action refreshAction) : base(facade)
        {
            _toolingDefinition = toolingDefinition;
            _otherUnit = newUnit;
            Instrument = instrument;
            _refreshAction = refreshAction;
        }
        public Instrument Instrument { get; }

        private void Swap()
        {
            var tempUnit = _toolingDefinition.DisplayAs;
            _toolingDefinition.DisplayAs = _otherUnit;
            _otherUnit = tempUnit;
            // The view model is looked up on every swap instead of being stored, and the refresh
            // is skipped when the lookup returns null.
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
            get => string.Format(Strings.Set__0_, Strings.Display_Units);
            set { }
        }
        #endregion
    }
}
