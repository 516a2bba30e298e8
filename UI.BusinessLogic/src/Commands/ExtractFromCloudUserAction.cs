/*
 * Menu action that shows the view model for extracting geometry from a cloud and awaits its Show;
 * its subscription flags combine prompting with cloud existence in the facade.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.ViewModels;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class ExtractFromCloudUserAction : SubscribingUserAction
    {
        /// <summary>
        /// Two flags combined with bitwise OR into one value for the base class.
        /// </summary>
        protected override Subscriptions Subscription => Subscriptions.Prompting | Subscriptions.CloudExistenceInFacade;

        protected override async Task OnExecute()
        {
            var extractFlow = new ExtractFeaturesFromCloudViewModel();
            await extractFlow.Show();
        }

        public override string MenuTitle => Strings.Extract_Geometry_from_Cloud;
        public override string Tooltip => Strings.ExtractFromCloudTooltip;
        public override string IconResource { get; } = "ExtractFromCloudIcon";
    }
}
