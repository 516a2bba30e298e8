/*
 * Offers a menu action that creates a surface point comparison by running a fresh
 * AddQuickComparisonCommand against the facade. Its subscription combines two flags: CAD existence
 * in the facade and the existence of a primary HUD model.
 */
using System.Threading.Tasks;
using UI.Interfaces;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class QuickComparisonUserAction : SubscribingUserAction
    {
        /// <inheritdoc />
        protected override Subscriptions Subscription =>
            Subscriptions.CadExistenceInFacade | Subscriptions.PrimaryHudModelExists;

        /// <inheritdoc />
        protected override async Task OnExecute()
        {
            AddQuickComparisonCommand command = new AddQuickComparisonCommand(Facade);

            // Awaiting Run keeps execution open until the command has finished.
            await command.Run();
        }

        /// <inheritdoc />
        public override string MenuTitle => Strings.CreateSurfacePointComparison;

        /// <inheritdoc />
        public override string Tooltip => Strings.CreateSurfacePointComparison;

        /// <inheritdoc />
        public override string IconResource { get; } = "PointIcon";
    }
}
