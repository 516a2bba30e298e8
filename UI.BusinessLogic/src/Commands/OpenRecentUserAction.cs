/*
 * Menu action for opening a recent job file. It is enabled only while the recent-job list has
 * entries, and executing it does no work of its own.
 */
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Helpers;
using UI.Injection;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings.Base;

namespace UI.BusinessLogic.Commands {
    public class OpenRecentUserAction : UserAction, UI.Interfaces.Commands.Base.IMenuUserAction {

        #region Protected Methods

        /// <summary>
        /// Returns null, not a Task.
        /// </summary>
        protected override System.Threading.Tasks.Task OnExecute() {
            // irrelevant until we open the list of recent to choose from
            return null;
        }

        protected override bool OnCanExecute() {
            return OverwriteSettingsProfile<Settings.RecentFilesSettings>.Instance.RecentJobFiles.Count > 0;
        }

        #endregion Protected Methods

        public override string MenuTitle => Strings.Open_Recent;
    }
}
