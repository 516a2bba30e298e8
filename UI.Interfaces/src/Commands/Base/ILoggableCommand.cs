namespace UI.Interfaces.Commands.Base {
    /// <summary>
    /// Pairs an ExecutionType with the command it describes, so a logger can record both from one
    /// object.
    /// </summary>
    public interface ILoggableCommand {
        ExecutionType ExecutionType { get; }
        /// <summary>
        /// This is an interface on these expanded commands to resolve their reporting purposes, effectively denesting them.
        /// </summary>
        ICommandBase Command { get; }
    }
}
