namespace UI.Interfaces.Dialogs
{
    /// <summary>
    /// Enmerates options for dialog windows
    /// </summary>
    public enum DialogButton
    {
        /// <summary>
        /// A Ok
        /// </summary>
        Ok,

        /// <summary>
        /// Yes
        /// </summary>
        Yes,

        /// <summary>
        /// No
        /// </summary>
        No,

        /// <summary>
        /// Save
        /// </summary>
        Save,

        /// <summary>
        /// Don't Save
        /// </summary>
        Discard,

        /// <summary>
        /// Cancel
        /// </summary>
        Cancel,

        /// <summary>
        /// Confirm
        /// </summary>
        Confirm,

        /// <summary>
        /// Exit
        /// </summary>
        Exit,

        /// <summary>
        /// Deactivate
        /// </summary>
        Deactivate,

        /// <summary>
        /// LeaveAsIs
        /// </summary>
        LeaveAsIs,

        /// <summary>
        /// ResetToOne
        /// </summary>
        ResetToOne,

        /// <summary>
        /// Delete
        /// </summary>
        Delete,

        /// <summary>
        /// Save As
        /// </summary>
        SaveAs,

        /// <summary>
        /// Retry
        /// </summary>
        Retry,

        /// <summary>
        /// Delete Settings
        /// </summary>
        DeleteSettings,

        /// <summary>
        /// Overwrite Newer Settings
        /// </summary>
        OverwriteNewerSettings,

        /// <summary>
        /// An option with nothing
        /// </summary>
        DoNothing
    }
}
