namespace UI.Interfaces.Dialogs
{
    /// <summary>
    /// An abstract interface definition for any type of message.
    /// </summary>
    public interface IStatusMessage
    {
        /// <summary>
        /// Gets the header at the top of the progress indicator.
        /// </summary>
        string ProgressHeader { get; }

        /// <summary>
        /// Gets the message displayed in the Progress indicator.
        /// </summary>
        string ProgressMessage { get; }

        /// <summary>
        /// Gets the delay before the progress indicator is shown.
        /// </summary>
        int? ProgressIndicatorDelay { get; }

        /// <summary>
        /// Gets an indicator to block any UI to execute other tasks.
        /// </summary>
        bool BlockDuringExecution { get; }

        /// <summary>
        /// Gets an indicator indicating if the process of getting the message
        /// can be cancelled.
        /// </summary>
        bool IsCancelable { get; }
    }
}
