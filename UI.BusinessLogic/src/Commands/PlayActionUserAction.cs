/*
 * Plays the play toy whose view model is first in the current context by running a
 * SetActivePlayToyCommand on it.
 */
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class PlayActionUserAction : UserAction
    {
        public PlayActionUserAction(IFacade facade)
        {
            Facade = facade;
        }

        protected override bool OnCanExecute()
        {
            return ContextToyViewModels.FirstOrDefault() is IPlayToyViewModel;
        }

        protected override async Task OnExecute()
        {
            // Repeats the enable check, so running with no play toy view model first in context
            // returns without doing anything.
            if (!OnCanExecute())
            {
                return;
            }
            var first = ContextToyViewModels.FirstOrDefault() as IPlayToyViewModel;
            if (first == null) return;
            
            // runCmd defaults to true, so the toy's master play command runs as well, not just the
            // selection change.
            var setActiveCmd = new SetActivePlayToyCommand(Facade, (GARSALIA.Data.Metrology.PlayToy)first.GetToy());
         
            await setActiveCmd.Run();
        }

        public override int Priority => 9;

        public override string MenuTitle => Strings.Play;

        public override string IconResource => "PlayToyTreeIcon";
    }
}
