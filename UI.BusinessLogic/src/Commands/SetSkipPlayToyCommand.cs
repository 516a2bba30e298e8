/*
 * Toggles a play toy's skip flag through the generic view-model property command, passing the view
 * model itself as the target. After each change, the refresh action has the play toys manager
 * recompute whether next and previous playback are available.
 */
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetSkipPlayToyCommand : SetViewModelPropertyCommand
    {
        public SetSkipPlayToyCommand(IFacade facade, PlayToy playToy, bool newValue, IPropFieldEx getActiveValue) : base(facade, getActiveValue, playToy,
            toyVm => toyVm, newValue)
        {
            ExtraRefreshAction = () =>
             {
                 Facade.PlayToysManager.UpdateCanPlayNextPrevious();
             };
        }

        public override string Description { get { return Strings.Toggle_Skip_Action; } set { } }
    }
}
