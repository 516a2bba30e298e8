/*
 * Stores InstrumentKey as the default instrument key in the instrument defaults profile when the
 * action runs.
 */
using System.Threading.Tasks;
using UI.Localization;
using IFacade = UI.Interfaces.Data.IFacade;
using UI.Settings.Base;
using UI.BusinessLogic.Commands;

namespace UI.BusinessLogic
{
    public class SetDefaultInstrumentUserAction : UserAction
    {
        public SetDefaultInstrumentUserAction(IFacade facade) : base(facade)
        {
        }

        public string InstrumentKey { get; set; }

        protected override async Task OnExecute()
        {
            OverwriteSettingsProfile<Settings.InstrumentAppDefaultSettings>.Instance.DefaultInstrumentKey= InstrumentKey;
            // Clearing the key means a second run without setting it again stores null.
            InstrumentKey = null;
        }

        public override string MenuTitle => Strings.Set_as_Default_Instrument;
        public override string IconResource => "BlankControlTemplate";
    }
}
