/*
 * Menu command that clears the whole selection through the selection manager and awaits its
 * completion, shown with the Ctrl+Shift+A shortcut text.
 */
using System.Threading.Tasks;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class DeselectAllUserAction : UserAction, IMenuUserAction
    {
        public DeselectAllUserAction(IFacade facade) : base(facade) { }

        protected override async Task OnExecute()
        {
            await Facade.SelectionManager.DeselectAll();
        }

        /// <summary>
        /// Sealed, so derived actions cannot change this menu title.
        /// </summary>
        public sealed override string MenuTitle => Strings.Deselect_All;
        public override string InputGestureText => "Ctrl+Shift+A";
    }
}
