/*
 * User action that starts a new file. When asked to, it first shows the unsaved-changes prompt,
 * and declining that prompt cancels the new file.
 */
using System;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Helpers;
using UI.Injection.Services.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;
using GARSALIA.Logging;
using UI.BusinessLogic.ViewModels;
using UI.Interfaces.Dialogs;
using UI.Interfaces;
using CommonServiceLocator;

namespace UI.BusinessLogic.Commands {


    public class NewFileUserAction : UserAction {
        private readonly bool _promptForChanges;
        private readonly bool _justDisposeCurrent;

        #region Constructors

        public NewFileUserAction(IFacade facade, bool promptForChanges, bool justDisposeCurrent) : base(facade) {
            _promptForChanges = promptForChanges;
            _justDisposeCurrent = justDisposeCurrent;
        }

        #endregion Constructors

        #region Protected Methods

        protected override async System.Threading.Tasks.Task OnExecute() {
            // With promptForChanges false, the current work is replaced without asking.
            if (_promptForChanges) {
                var promptStatus = await UnsavedChangesHelper.ShowDialog(Facade);
                if (!promptStatus) {
                    return;
                }
            }
            // The new file is made through FacadelessRunner rather than through this action's own
            // facade.
            await FacadelessRunner.RunNewFile(justDisposeCurrent: _justDisposeCurrent);
        }

        #endregion Protected Methods

        public override string MenuTitle => Strings.New_File;

    }
}
