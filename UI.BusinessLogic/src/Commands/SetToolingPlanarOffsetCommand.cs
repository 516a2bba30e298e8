/*
 * Sets the planar offset of a tooling definition's type as a reversible exchange. The new offset
 * is stored as the other value, and Swap trades it with the current PlanarOffset, so the field
 * always holds the offset that is not applied. Do and Undo share Swap, so one call applies the
 * change and the next reverts it. The live instrument view model and the caller-supplied refresh
 * action are both refreshed after every swap.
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
    public class SetToolingPlanarOffsetCommand : CommandBase
    {
        #region member data
        private readonly ToolingDefinition _toolingDefinition;
        /// <summary>
        /// Example: with a current offset of 2.0 and a new value of 3.5, Do sets 3.5 and keeps 2.0
        /// here, and Undo sets 2.0 and keeps 3.5 again.
        /// </summary>
        private double _otherValue;
        private readonly Action _refreshAction;
        #endregion

        public SetToolingPlanarOffsetCommand(IFacade facade, Instrument instrument, ToolingDefinition toolingDefinition, double newValue, Action refreshAction) : base(facade)
        {
            _toolingDefinition = toolingDefinition;
            Instrument = instrument;
            _otherValue = newValue;
            _refreshAction = refreshAction;
        }

        public Instrument Instrument { get; }

        private void Swap()
        {
            var tempOffset = _toolingDefinition.ToolingDefinitionType.PlanarOffset;
            _toolingDefinition.ToolingDefinitionType.PlanarOffset = _otherValue;
            _otherValue = tempOffset;
            var vm = ((InstrumentToyViewModel)Facade.ViewModelForToy(Instrument))?.LiveInstrumentVM;
            if (vm != null)
                Facade.RequestRefresh(vm);
            
            // Runs after the view model refresh and is optional, so a null action is simply
            // skipped.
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
            get => string.Format(Strings.Set__0_, Strings.Planar_Offset);
            set { }
        }
        #endregion
    }
}
