/*
 * Lets a command expose a mutable list of nested commands, a flag restricting work to those nested
 * commands, and a callback applied to each nested one.
 */
using System;
using System.Collections.Generic;

namespace UI.Interfaces.Commands.Base {
    public interface IMayRepresentNestedCommands {
        List<ICommandBase> NestedCommands { get; }
        bool OnlyNestedCommands { get; set; }
        Action<ICommandBase> DoOnNested { get; set; }
    }
}
