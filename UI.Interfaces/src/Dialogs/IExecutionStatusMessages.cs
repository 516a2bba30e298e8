namespace UI.Interfaces.Dialogs
{
    /// <summary>
    /// An interface describing a status message that changes contents from
    /// the point of exeuction.  View appearance is dependant on updates.
    /// </summary>
    /// <remarks>
    /// View should subscribe to the Notifier for changes to view.
    /// </remarks>
    public interface IExecutionStatusMessages : IStatusMessage
    {
        /// <summary>
        /// Update the contents of the message header and message content,
        /// from the execution opint.
        /// </summary>
        /// <param name="header">The content to be placed in ProgressHeader.</param>
        /// <param name="message">The content to be placed in ProgressMessage.</param>
        void Update(string header, string message);

        /// <summary>
        /// Update the contents of the message content from the execution point.
        /// </summary>
        /// <param name="message">The content to be placed in ProgressMessage.</param>
        void Update(string message);
    }
}
