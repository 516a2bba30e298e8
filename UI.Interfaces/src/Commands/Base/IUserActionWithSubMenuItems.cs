/*
 * A user action that also exposes a list of child user actions for a submenu.
 */
using System.Collections.Generic;
using UI.Interfaces.Data;

namespace UI.Interfaces.Commands.Base {
    public interface IUserActionWithSubMenuItems : IUserAction {
        List<IUserAction> SubMenuItems { get; }
    }
}
