using System;

namespace UI.Interfaces.Dialogs
{
    /// <summary>
    /// An event handler that indicates its object is slated to close
    /// </summary>
    public interface IDriveDialog
    {
        /// <summary>
        /// Signal the dialog to close.
        /// </summary>
        event EventHandler CloseDialog;

        /// <summary>
        /// This is a method for the dialog service to use to call the cleanup methods
        /// </summary>
        bool Closing();

        /// <summary>
        /// Called when the user cancels the dialog
        /// </summary>
        void OnUserCanceled();

        /// <summary>
        /// Gets the title of the Dialog
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Forces the dialog to close no matter what
        /// </summary>
        void ForceClose();

        /// <summary>
        /// True if the dialog can resize
        /// </summary>
        bool CanResize { get; }

        /// <summary>
        /// Should the UI size the dialog automatically?
        /// </summary>
        bool SizeToContentManual { get; }

        /// <summary>
        /// Override the default matching view for this view.
        ///
        /// NOTE: If <see langword="null"/>, the VM type name must match the view to locate.
        /// </summary>
        string MatchingViewOverride { get; }
    }
}
