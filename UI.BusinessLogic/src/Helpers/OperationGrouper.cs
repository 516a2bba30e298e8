/*
 * Collects commands on a private QueuedCommandRunner so that a group of edits can later be
 * accepted or cancelled through one runner cleaner. With takeAllCommands, the runner is registered
 * with the facade and the facade supplies the cleaner. Otherwise a RunnerCleaner is built against
 * targetRunner, or against the facade's command runner when none is given.
 */
using System;
using System.Threading.Tasks;
using GARSALIA.Logging;
using UI.BusinessLogic.Facade;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Helpers
{
    public class OperationGrouper
    {
        private readonly string _cmdDescription;
        private readonly Action _refreshDialogAction;
        public IFacade Facade { get; }
        public QueuedCommandRunner DesiredRunner { get; }

        private IRunnerCleaner _runnerCleaner;

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("OperationGrouper");

        public OperationGrouper(IFacade facade, string cmdDescription, bool takeAllCommands = true, Action refreshDialogAction = null, QueuedCommandRunner targetRunner = null)
        {
            Facade = facade;
            _cmdDescription = cmdDescription;
            _refreshDialogAction = refreshDialogAction;

            DesiredRunner = new QueuedCommandRunner(true, null, facade, refreshDialogAction);

            if (takeAllCommands)
                _runnerCleaner = facade.AddRunner(DesiredRunner);
            else

                _runnerCleaner = new RunnerCleaner(() => { }, DesiredRunner, targetRunner ?? facade.CommandRunner, facade);
        }

        /// <summary>
        /// Runs the command on the grouping runner, then invokes the optional dialog refresh once
        /// the command completes.
        /// </summary>
        public async Task Do(ICommandBase cmd)
        {
            await DesiredRunner.Run(cmd);
            _refreshDialogAction?.Invoke();
        }


        public async Task Accept(bool wrapsCmds = true, bool undo = true) => await _runnerCleaner.Cleanup(wrapsCmds, () => _cmdDescription, undo);
        /// <summary>
        /// Passes the same arguments as Accept(false, true); both supply the stored description
        /// lazily through a lambda.
        /// </summary>
        public async Task CancelChanges() => await _runnerCleaner.Cleanup(false, () => _cmdDescription, true);
    }
}
