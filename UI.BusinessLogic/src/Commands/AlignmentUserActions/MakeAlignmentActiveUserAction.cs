/*
 * Context-menu action that makes the selected alignment the active one, offered only when exactly
 * one toy is selected and it is an alignment.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using System;
using System.Threading.Tasks;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands.AlignmentUserActions
{
    internal class MakeAlignmentActiveUserAction : UserAction
    {
        public override string MenuTitle => Strings.Make_Active;

        public override int Priority { get; } = 20;

        public override string IconResource => "AlignmentIcon";

        protected override bool OnCanExecute()
        {
            var contextToys = ContextToys;
            return contextToys.Count == 1 && contextToys[0] is Alignment alignment;
        }

        protected override async Task OnExecute()
        {
            var contextToys = ContextToys;
            // Takes the first context toy and, if it is an Alignment, runs
            // SetAlignmentActiveCommand with true and awaits it; otherwise it does nothing.
            if(contextToys.Count > 0 && contextToys[0] is Alignment)
            {
                SetAlignmentActiveCommand command = new SetAlignmentActiveCommand(Facade, (Alignment)contextToys[0], true);
                await command.Run();
            }
        }
    }
}
