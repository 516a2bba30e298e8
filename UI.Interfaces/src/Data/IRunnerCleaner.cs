/*
 * Cleans up commands gathered by an attached runner, with flags for wrapping and for undo. Undo
 * defaults to true, and names are supplied lazily through delegates.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UI.Interfaces.Commands.Base;

namespace UI.Interfaces.Data {
    public interface IRunnerCleaner {
        Task Cleanup(bool wrapCmds, Func<string> cmdName, bool undo = true);

        /// <summary>
        /// The optional custom wrapper receives the commands, facade and name delegate, and returns
        /// the single command to use instead.
        /// </summary>
        Task EmptyCommands(Func<string> name, bool wrap = true, bool undo = true,
            Func<(List<ICommandBase> cmds, IFacade facade, Func<string> cmdName), ICommandBase> customWrapCommands = null);
    }
}
