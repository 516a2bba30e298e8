/*
 * Renames a tooling definition's profile as an undoable change. Swap exchanges ProfileName with
 * the stored name, and Do and Undo both call it, so each call toggles between the new and the old
 * name. Unlike the other tooling commands it takes no refresh action. Instead it finds the
 * bindable tooling entry in the live instrument view model that wraps this exact definition, and
 * refreshes both the view model and that entry.
 */
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Bindables.Instruments;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings.SettingsModels;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetToolingProfileNameCommand : CommandBase
    {
        #region member data
        private readonly ToolingDefinition _toolingDefinition;
        /// <summary>
        /// The requested name until the first swap, afterwards whichever name is not currently set.
        /// </summary>
        private string _otherName;
        #endregion

        public SetToolingProfileNameCommand(IFacade facade, Instrument instrument, ToolingDefinition toolingDefinition, string newName) : base(facade)
        {
            _toolingDefinition = toolingDefinition;
            _otherName = newName;
            Instrument = instrument;
        }
        public Instrument Instrument { get; }

        private void Swap()
        {
            var tempName = _toolingDefinition.ProfileName;
            _toolingDefinition.ProfileName = _otherName;
            _otherName = tempName;
            var vm = ((InstrumentToyViewModel)Facade.ViewModelForToy(Instrument))?.LiveInstrumentVM;
            // Matches by reference on the definition object. A null view model yields a null
            // bindable, so no refresh happens.
            var bindable = vm?.DefinedTooling.FirstOrDefault(tooling => tooling.ToolingDefinition == _toolingDefinition);
            // Refreshes only when the matching bindable exists. If this definition is not in
            // DefinedTooling, the name still changes but nothing is refreshed.
            if (bindable != null)
            {
                Facade.RequestRefresh(vm);
                Facade.RequestRefresh(bindable);
            }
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
            get => string.Format(Strings.Set__0_, Strings.Name);
            set { }
        }
        #endregion
    }
}
