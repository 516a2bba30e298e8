namespace UI.Interfaces.Commands.Base
{
    /// <summary>
    /// A command that has been run, with the ability to get serialized.
    /// </summary>
    public class LoggableCommand : ILoggableCommand
    {
        /// <summary>
        /// Gets the execution type.
        /// </summary>
        public ExecutionType ExecutionType { get; private set; }

        /// <summary>
        /// Gets the command.
        /// </summary>
        public ICommandBase Command { get; private set; }

        /// <summary>
        /// Records a command together with how it ran: execute, undo or redo.
        /// </summary>
        public LoggableCommand(ExecutionType type, ICommandBase cmd)
        {
            Command = cmd;
            ExecutionType = type;
        }

    }
}
