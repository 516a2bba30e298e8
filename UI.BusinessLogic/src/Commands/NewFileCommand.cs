/*
 * Replaces the current facade with a new, empty one while a please-wait status dialog is shown. Do
 * asks the facade manager for a new facade and starts the instrument. It then requests a dirt
 * sweep on the facade from the injector and waits for its graphics queue to catch up before the
 * dialog closes.
 */
using System;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.Commands {

    public  class NewFileCommand : CommandBase {
        private readonly bool _justDisposeCurrent;

        public override string Description { get; set; } = Strings.New_File;

        /// <summary>
        /// No facade is given to the base, and Facade always returns null. The work is done on the
        /// facade that Do creates through the facade manager.
        /// </summary>
        public NewFileCommand(bool justDisposeCurrent = false) : base(facade: null) {
            _justDisposeCurrent = justDisposeCurrent;
        }

        public override IFacade Facade { get => null; set { } }
        public override int? ProgressIndicatorDelay { get; } = null;
        public override bool BlockDuringExecution => false;

        protected override bool Undoable => false;

        public sealed override async Task Do() {
            using (new StatusDialogViewModel(
                isVisible: true,
                statusUpdate: new StatusUpdater(Strings.Please_Wait___, string.Format(Strings._0__in_progress___, Description)))) {
                var facadeManager = Injection.IoC.Current.Container.GetInstance<IFacadeManager>();
                // justDisposeCurrent is passed straight through to the facade manager.
                await facadeManager.NewFacade(justDisposeCurrent: _justDisposeCurrent);
                var startupResult = new StartupFacadeStatus(false);
                await facadeManager.StartupInstrument(startupResult);
                var facade = GarsaliaLightVmBase.Injector.GetInstance<IFacade>();
                facade.RequestDirtSweep();
                facade.GraphicsPaneMgr.WaitForQueueToCatchUp();
            }
        }
    }
}
