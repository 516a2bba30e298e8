/*
 * Opens a watch window for each watch window toy view model in the context, passing the primary
 * HUD model's toy, or null when there is none. Other context items are ignored, and with none
 * present execution does nothing.
 */
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class ShowWatchWindowUserAction : UserAction
    {
        protected override async Task OnExecute()
        {
            var toys = ContextToyViewModels.OfType<WatchWindowToyViewModel>().ToList();
            foreach (var toy in toys)
            {
                WatchWindowManager.Show(toy.Toy, Facade.InstManager.PrimaryHudModel?.Toy);
            }
        }
        public override string MenuTitle => Strings.Show_Watch_Window;
        public override int Priority => 950;
        public override string IconResource { get; } = "WatchWindowIcon";
    }
}
