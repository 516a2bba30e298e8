/*
 * Sets the radial offset on a tooling definition's type through a value exchange that serves both
 * Do and Undo. The stored field starts as the new offset. Each Swap writes it into RadialOffset
 * and keeps the value that was there, so alternate calls apply and revert the change. After each
 * exchange the instrument's live view model is refreshed when one is found, and the optional
 * refresh action runs regardless.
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
    public class SetToolingRadialOffsetCommand : CommandBase
    {
        #region member data
        private readonly ToolingDefinition _toolingDefinition;
        private readonly Action _refreshAction;
        /// <summary>
        /// Swapped with RadialOffset on each call, so it always holds the offset that is not
        /// currently in effect.
        /// </summary>
        private double _otherRadialOffset;
        #endregion
        public SetToolingRadialOffsetCommand(IFacade facade, Instrument instrument, ToolingDefinition toolingDefinition, double newValue, Action refreshAction) : base(facade)
        {
            Instrument = instrument;
            _toolingDefinition = toolingDefinition;
            _otherRadialOffset = newValue;
            _refreshAction = refreshAction;
        }

        public Instrument Instrument { get; }

        private void Swap()
        {
            var tempOffset = _toolingDefinition.ToolingDefinitionType.RadialOffset;
            _toolingDefinition.ToolingDefinitionType.RadialOffset = _otherRadialOffset;
            _otherRadialOffset = tempOffset;
            // Looked up fresh on every swap. A null result means only the refresh action runs.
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
            get => string.Format(Strings.Set__0_, Strings.Radial_Offset);
            set { }
        }
        #endregion
    }
}
