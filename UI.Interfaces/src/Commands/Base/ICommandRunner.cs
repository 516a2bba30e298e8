/*
 * Declares a disposable command runner that raises property changes, awaits commands, tests
 * whether each may run, and can be awaited until its queue empties.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace UI.Interfaces.Commands.Base {
    public interface ICommandRunner : IDisposable, INotifyPropertyChanged {
        Task Run(ICommandBase cmd);
        bool CanRun(ICommandBase cmd);

        Task WaitForQueueToEmpty();
    }
}
