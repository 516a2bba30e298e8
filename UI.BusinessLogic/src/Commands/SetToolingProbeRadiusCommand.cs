/*
 * Changes a tooling definition's ForProbeRadius by exchanging it with a stored value. The
 * constructor stores the new radius, and each Swap writes the stored value and keeps the radius it
 * replaced. Do and Undo both call Swap, so they move back and forth between the two radii. After
 * every swap the instrument's live view model, when found, is refreshed, and the caller's optional
 * refresh action is invoked.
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
    public class SetToolingProbeRadiusCommand : CommandBase
    {
        #region Member Data
        /// <summary>
        /// The new radius before Do runs, then the radius currently not applied, which the next
        /// Swap will write back.
        /// </summary>
        private double _otherRadius;
        private readonly ToolingDefinition _toolingDefinition;
        private readonly Action _refreshAction;
        #endregion
        public SetToolingProbeRadiusCommand(IFacade facade, Instrument instrument, ToolingDefinition toolingDefinition, double newRadius, Action refreshAction) : base(facade)
        {
            Instrument = instrument;
            _toolingDefinition = toolingDefinition;
            _otherRadius = newRadius;
            _refreshAction = refreshAction;
        }

        public Instrument Instrument { get; }

        private void Swap()
        {
            var tempOffset = _toolingDefinition.ForProbeRadius;
            _toolingDefinition.ForProbeRadius = _otherRadius;
            _otherRadius = tempOffset;
            // Skips the view model refresh when no view model is returned for the instrument, but
            // still runs the refresh action.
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
            get => string.Format(Strings.Set__0_, Strings.Probe_Diameter);
            set { }
        }
        #endregion
    }
}
