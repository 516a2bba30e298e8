/*
 * Menu action that creates the extract-features-from-CAD view model and awaits its Show. The
 * extraction mode comes from the application settings profile through a delegate, so the step
 * reads the current setting each time it asks instead of a value fixed when the action runs.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels;
using UI.Settings.Base;
using UI.Settings;
using UI.Interfaces.Graphics;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class ExtractFromCadUserAction : SubscribingUserAction
    {
        public override string IconResource { get; } = "ExtractFromCadIcon";

        protected override Subscriptions Subscription => Subscriptions.Prompting | Subscriptions.CadExistenceInFacade;

        protected override async Task OnExecute()
        {
            var viewModel = new ExtractFeaturesFromCadViewModel(Facade,
                new ExtractFeaturesFromCadStep(() => OverwriteSettingsProfile<ApplicationSettings>.Instance.CadExtractionMode, null));

            await viewModel.Show();
        }

        public override string MenuTitle => Strings.Extract_Features_from_CAD;

        public override string Tooltip => Strings.ExtractFromCadTooltip;
    }
}
