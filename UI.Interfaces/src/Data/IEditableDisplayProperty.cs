/*
 * A refreshable editable property with focus state and a factory that yields a command when the
 * user changes it.
 */
using System;
using UI.Interfaces.Commands.Base;

namespace UI.Interfaces.Data {
    public interface IEditableDisplayProperty : IRefreshable {
        Func<ICommandBase> OnUserChanged { get; }
        bool HasFocus { get; set; }
    }
}
