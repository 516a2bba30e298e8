using System;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Model;
using UI.BusinessLogic.Processes;
using UI.BusinessLogic.Processes.NodeProcesses;
using UI.BusinessLogic.ViewModels.ActionInfo;
using UI.BusinessLogic.ViewModels.LightVms.Node;
using UI.BusinessLogic.ViewModels.Panes;
using UI.BusinessLogic.ViewModels.RxEvents;
using UI.BusinessLogic.ViewModels.Setup;
using UI.BusinessLogic.ViewModels.Settings;
using UI.Interfaces.Data.Nodes;
using UI.Interfaces.Data.TreeQueries.PathQueries;
using UI.Interfaces.Data.TreeQueries.PredicateQueries;
using UI.Interfaces.Data.TreeQueries.TreeConstraints;
using UI.Interfaces.Data.ViewModels;
using UI.Injection.Services.Interfaces;
using UI.Interfaces.Search;
using UI.Interfaces.Data;
using UI.Interfaces.ToyWrappers;
using UI.Localization;
using GARSALIA.Logging;
using UI.BusinessLogic.ViewModels;
using UI.Interfaces.Dialogs;
using UI.Interfaces;
using CommonServiceLocator;

namespace UI.BusinessLogic.Commands {


    /// <summary>
    /// Menu action that replaces the current project with a new one, optionally asking about
    /// unsaved changes first.
    /// </summary>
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

        /// <summary>
        /// When the user declines or cancels the unsaved-changes prompt, no new file is created.
        /// </summary>
        protected override async System.Threading.Tasks.Task OnExecute() {
            if (_promptForChanges) {
                var promptStatus = await UnsavedChangesHelper.ShowDialog(Facade);
                if (!promptStatus) {
                    return;
                }
            }
            // justDisposeCurrent is passed through to the facade manager's NewFacade call.
            await FacadelessRunner.RunNewFile(justDisposeCurrentFacade: _justDisposeCurrent);
        }

        #endregion Protected Methods

        public override string MenuTitle => Strings.New_File;

    }
}
