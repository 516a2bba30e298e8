/*
 * Describes a menu-facing asynchronous command with title, tooltip, shortcut text, icon resource
 * and priority. It also has a settable selection override and facade, and it reacts to culture
 * changes.
 */
using System.Collections.Generic;
using UI.Interfaces.Data;

namespace UI.Interfaces.Commands.Base {
    public interface IUserAction : IAsyncCommand, ICultureChanged {
        string MenuTitle { get; }
        string Tooltip { get; }
        string InputGestureText { get; }
        string IconResource { get; }
        int Priority { get; }
        List<IDataTreeNode> OverrideSelection { get; set; }
        IFacade Facade { get; set; }
    }
}
