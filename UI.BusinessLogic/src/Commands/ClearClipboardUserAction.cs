/*
 * Menu action that runs a ClearClipboardCommand and is enabled only while the clipboard bucket
 * reports data.
 */
using System;
using System.Threading.Tasks;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class ClearClipboardUserAction : UserAction, Interfaces.Commands.Base.IMenuUserAction
    {
        public ClearClipboardUserAction(IFacade facade)
            : base(facade)
        {
        }

        protected override async Task OnExecute()
        {
            // The enable condition is checked again at run time, so an empty clipboard creates no
            // command.
            if (!CanExecute(null)) return;
            var command = new ClearClipboardCommand(Facade);
            await command.Run();
        }

        protected override bool OnCanExecute()
        {
            return Facade.ClipboardBucket.HasData;
        }

        public override string MenuTitle => Strings.Clear_Clipboard;
    }
}
