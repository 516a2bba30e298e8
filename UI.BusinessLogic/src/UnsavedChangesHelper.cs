using System.Threading.Tasks;
using UI.BusinessLogic.Commands;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Dialogs;
using UI.Localization;

namespace UI.BusinessLogic
{
    /// <summary>
    /// Helper class that simplifies the logic used to determine when to prompt the user about leaving with unsaved changes.
    /// </summary>
    public static class UnsavedChangesHelper
    {
        /// <summary>
        /// Checks when navigating away from if the facade contains unsaved changes. If so, prompts the user to
        /// either stay, save, or discard.
        /// </summary>
        /// <param name="facade"></param>
        public static async Task<bool> ShowDialog(IFacade facade)
        {
            // A null facade counts as clean, so navigation goes ahead without a prompt.
            if (facade?.DocumentIsDirty ?? false)
            {
                var result = IoC.Current.Container.GetInstance<IGarsaliaMessageBoxService>()
                    .ShowCustom(new GarsaliaMessageBox()
                    {
                        Title = Strings.Unsaved_Changes,
                        Header = Strings.You_have_unsaved_changes_,
                        Message = Strings.Would_you_like_to_save_this_file_before_closing_,
                        IconResource = "ExclamationIconForDialog",
                        LeftButton = DialogButton.Save,
                        LeftButtonShortcut = 'S',
                        MiddleButton = DialogButton.No,
                        MiddleButtonShortcut = 'D',
                        RightButton = DialogButton.Cancel,
                        RightButtonShortcut = 'C',
                        CancelButton = DialogButton.Cancel,
                        DefaultButton = DialogButton.Save,
                    });

                // After Save, leaving depends on whether the save completed; a save that was
                // cancelled or failed keeps the user here.
                if (result == DialogButton.Save)
                {
                    var saveCommand = new SaveProjectFileUserAction(facade, false);
                    await saveCommand.ExecuteAsync();
                    // Only navigate back if the command was completed.
                      return saveCommand.SaveCompleted;
                }

                // Discard returns true; Cancel, or any other result, returns false and keeps the
                // user on the page.
                return result == DialogButton.No;

            }
            return true;
        }
    }
}
