/*
 * Adds an instrument identified by an add-in id, then sets its connection parameters and
 * optionally connects it through its view model. AddInstrument is static, so other callers can
 * pass their own connection attributes and auto-connect choice.
 */
using GARSALIA.Instruments;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Commands;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings.Base;
using IFacade = UI.Interfaces.Data.IFacade;

namespace UI.BusinessLogic
{
    public class AddInstrumentUserAction : UserAction
    {
        public AddInstrumentUserAction(IFacade facade) : base(facade)
        {
        }

        public string AddInUniqueId { get; set; }

        protected override async Task OnExecute()
        {
            // Auto-connect follows the InstrumentAutoConnect setting from the instrument defaults
            // profile.
            await AddInstrument(Facade, AddInUniqueId, OverwriteSettingsProfile<Settings.InstrumentAppDefaultSettings>.Instance.InstrumentAutoConnect);
        }

        public static async Task AddInstrument(IFacade facade, string addInUniqueId, bool connectAfterAdd, ConnectionAttributes connectionAttributes = null)
        {
            // A blank or null id makes the whole call do nothing.
            if (string.IsNullOrWhiteSpace(addInUniqueId))
                return;

            var cmd = new AddInstrumentCommand(facade, addInUniqueId);
            await cmd.Run();
            // Waits for queued building changes so that the view model for the new instrument can
            // be looked up below.
            await facade.WaitForBuildingChangeQueueToCatchUp();

            var toy =  (GARSALIA.Data.Metrology.Instrument)cmd.NewCubbiesCreated.First().Data;

            var iwrap = ((InstrumentToyViewModel)facade.ViewModelForToy(toy));
            iwrap.SetConnectionParametersOnWrapped(connectionAttributes);

            // Connecting is triggered the same way as clicking the tree node's adornment.
            if (connectAfterAdd)
                ((ITreeNodeDescriptor)facade.ViewModelForToy(cmd.NewCubbiesCreated.First().GetToy())).OnAdornmentClick.Execute(null);
        }

        public override string MenuTitle => Strings.Add_Instrument;
        public override string IconResource => "BlankControlTemplate";
    }
}
