/*
 * Forces a full refresh in a fixed order. It runs a dirt sweep and waits for queued building
 * changes. It then refreshes the property and criteria panels when present, waits for those
 * refreshes, and updates graphics for all objects.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.ViewModels;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class ForceRefreshCommand : UI.BusinessLogic.Base.CommandBase
    {
        public ForceRefreshCommand(IFacade facade) : base(facade)
        {

        }

        public override async Task Do()
        {
            await Facade.DemandDirtSweep();
            await Facade.WaitForBuildingChangeQueueToCatchUp();
            Facade.PropertyPanelViewModel?.ProcessorRefresh();
            Facade.CriteriaPanelViewModel?.ProcessorRefresh();

            await Facade.WaitForRefreshesToComplete();
            
            Facade.RequestGraphicsUpdateForAllObjects();
        }

        protected override bool Undoable => false;


        /// <summary>
        /// The setter discards values, so the description is always the localized menu title.
        /// </summary>
        public override string Description { get => UI.Localization.Strings.ForceRefreshMenuTitle; set => _ = value; }
    }
}
