using UI.Interfaces.UI;

namespace UI.Interfaces.Dialogs.WarningViews
{
    /// <summary>
    /// Interface the <see cref="GarsaliaMessageBoxService"/> service uses to
    /// show the messagebox
    /// </summary>
    public interface IGarsaliaMessageBox
    {
        /// <summary>
        /// Shows the view modally with the given vm.
        /// </summary>
        /// <param name="vm"></param>
        /// <param name="parent"></param>
        void ShowModal(GarsaliaMessageBox vm, IGarsaliaWindow parent);

        /// <summary>
        /// shows the view non-modally with the given vm.
        /// </summary>
        /// <param name="vm"></param>
        /// <param name="parent"></param>
        void ShowNonModal(GarsaliaMessageBox vm, IGarsaliaWindow parent);
    }
}
