/*
 * Menu action that, when run, asks the facade's selection manager to select everything, tagging
 * the request with the Backplane selection source, and shows Ctrl+A as its shortcut.
 */
using System.Threading.Tasks;
using UI.Interfaces.Prompting;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class SelectAllUserAction : UserAction, UI.Interfaces.Commands.Base.IMenuUserAction
    {
        public SelectAllUserAction(UI.Interfaces.Data.IFacade facade)
            : base(facade)
        {
        }

        protected override async Task OnExecute()
        {
            await Facade.SelectionManager.SelectAll(SelectionSource.Backplane);
        }

        #region Visual Properties

        public sealed override string MenuTitle { get { return Strings.Select_All; } }
        public override string InputGestureText { get { return "Ctrl+A"; } }

        #endregion
    }
}
