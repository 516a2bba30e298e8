/*
 * Menu command that runs a forced refresh on a background task and then publishes a notification
 * toast through the shared event aggregator.
 */
using System;
using System.Threading.Tasks;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Allows the user to refresh the bindings in the UI.
    /// </summary>
    public class ForceRefreshUserAction : UserAction, IMenuUserAction
    {
        protected override async Task OnExecute()
        {
            // The refresh and the toast both run off the calling thread, and the toast is
            // published only after the refresh command has finished.
            await Task.Run(async () =>
            {
                var command = new ForceRefreshCommand(Facade);
                await command.Run();
                var payload = new ShowToastPayload(Strings.RefreshComplete, String.Empty, ToastSeverity.Notification);
                UserAction.Aggregator.GetEvent<ShowToastEvent>().Publish(payload);
            });
        }

        public override string MenuTitle => Strings.ForceRefreshMenuTitle;
        public override string InputGestureText => "Ctrl+R";
    }
}
