/*
 * Context-menu and Ctrl+C action that copies the context cubbies to the clipboard by running
 * CopyToClipboardCommand.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System.Linq;
using System.Threading.Tasks;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class CopyToClipboardUserAction : UserAction, UI.Interfaces.Commands.Base.IMenuUserAction
    {
        public CopyToClipboardUserAction(IFacade facade)
            : base(facade)
        {
        }

        protected override async Task OnExecute()
        {
            // commands themselves will not accept unmarked context
            if (!OnCanExecute())
            {
                return;
            }

            var cubbies = ContextCubbies;

            var cmd = new CopyToClipboardCommand(Facade, cubbies);
            await cmd.Run();
        }

        protected override bool OnCanExecute()
        {
            // Availability is decided by the context toy view models, while OnExecute passes
            // ContextCubbies to the command. With no context view models, the action is
            // unavailable and OnExecute returns without copying.
            return ContextToyViewModels.Any();
        }

        public override string MenuTitle => Strings.Copy;

        public override string IconResource => "CopyIcon";

        public override string InputGestureText => "Ctrl+C";

        public override int Priority
        {
            get { return 120; }
        }
    }
}
