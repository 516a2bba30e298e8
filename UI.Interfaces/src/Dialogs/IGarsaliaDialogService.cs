using System.Threading.Tasks;

using UI.Interfaces.UI;

namespace UI.Interfaces.Dialogs
{
    /// <summary>
    /// A service which exposes methods for showing dialogs.
    /// </summary>
    public interface IGarsaliaDialogService
    {
        /// <summary>
        /// Show the dialog associated with the passed dialog
        /// asynchronously.
        /// </summary>
        /// <param name="viewModel"></param>
        /// <param name="owner"></param>
        /// <param name="useDefaultOwner">Try to use default window as owner if owner is null</param>
        Task ShowDialog(IDriveDialog viewModel, IGarsaliaWindow owner = null, bool useDefaultOwner = true);

        /// <summary>
        /// Shows new instance of ViewType as dialog. ViewType needs to have Show-method.
        /// </summary>
        /// <typeparam name="TViewType">Type which dialog to create</typeparam>
        /// <param name="owner"></param>
        /// <param name="useDefaultOwner">Try to use default window as owner if owner is null</param>
        /// <returns></returns>
        Task ShowDialog<TViewType>(IGarsaliaWindow owner = null, bool useDefaultOwner = true) where TViewType : class, IDriveDialog;

        /// <summary>
        /// Show the matching view for the given dialog, with onClose as the
        /// method to invoke when the view is closing.
        /// </summary>
        /// <param name="viewModel">The view model</param>
        /// <param name="onClose">Method to call when dialog is closing</param>
        /// <param name="owner"></param>
        /// <param name="useDefaultOwner">Try to use default window as owner if owner is null</param>
        void Show(IDriveDialog viewModel, System.Action onClose = null, IGarsaliaWindow owner = null, bool useDefaultOwner = true);

        /// <summary>
        /// Shows new instance of ViewType as dialog. ViewType needs to have Show-method.
        /// </summary>
        /// <typeparam name="TViewType">Type which dialog to create</typeparam>
        /// <param name="onClose">Method to call when dialog is closing</param>
        /// <param name="owner"></param>
        /// <param name="useDefaultOwner">Try to use default window as owner if owner is null</param>
        /// <returns></returns>
        void Show<TViewType>(System.Action onClose = null, IGarsaliaWindow owner = null, bool useDefaultOwner = true) where TViewType : class, IDriveDialog;
    }
}
