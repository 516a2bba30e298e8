namespace UI.Interfaces.Dialogs
{
    /// <summary>
    /// An interface that expects the ability to create a driver
    /// </summary>
    public interface ISupportDialog
    {
        /// <summary>
        /// Gets the driver to manage the model as a dialog.
        /// </summary>
        IDriveDialog Driver { get; }
    }
}
