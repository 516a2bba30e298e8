/*
 * Asks the graphics pane to save its graphical CAD entities as scene objects, then publishes a
 * notification toast through the shared event aggregator. The toast goes out only after the save
 * call returns, so a throwing save shows no toast. `Undo` is empty, so the save cannot be reverted
 * through the command stack.
 */
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SaveCADAsHSFCommand : CommandBase
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("SaveCADAsHSFCommand");

        public SaveCADAsHSFCommand(IFacade facade)
            : base(facade)
        {
        }

        public override async Task Do()
        {
            Facade.MainGraphicsViewModel.GraphicsPaneViewModel.GraphicsPane.SaveGraphicalCADEntitiesAsSceneObjects();
            var ttsp = new ShowToastPayload(Strings.Results_Summary, Strings.Saved_CAD__instrument_and_imported_CAD__as__hsf_files, ToastSeverity.Notification);
            GarsaliaLightVmBase.Aggregator.GetEvent<ShowToastEvent>().Publish(ttsp);
        }

        /// <summary>
        /// Intentionally empty: the saved files are left in place.
        /// </summary>
        public override async Task Undo()
        {
        }

        public override string Description { get; set; }
    }
}
