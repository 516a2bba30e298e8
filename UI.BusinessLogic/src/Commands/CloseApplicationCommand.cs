/*
 * Shuts the application down once, on a background task: it saves the current workspace layout,
 * then, while a status dialog is shown, disposes the runner and shuts down the workspace
 * connection, facade manager, graphics panes, licensing and analytics in that order, and finally
 * kills the application. A static flag makes any later call return at once, and under unit tests
 * nothing runs.
 */
using System;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.GraphicsPanes;
using GARSALIA.Licensing;
using GARSALIA.WorkSpace;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class CloseApplicationCommand : GarsaliaLightVmBase
    {
        /// <summary>
        /// Static, so it is shared by every instance: once it is set, no instance runs the shutdown
        /// again.
        /// </summary>
        private static bool _executed;

        public void CloseTheApp()
        {
            var task = Task.Run(async () =>
            {
                if (_executed || Globals.InUnitTest)
                {
                    return;
                }
                _executed = true;
                var workspaceManager = Injector.GetInstance<IWorkspaceManager>();
                workspaceManager.SaveCurrentLayout();


                // The dialog is disposed when this using block ends, before the application is
                // killed.
                using (new StatusDialogViewModel(true, new StatusUpdater(Strings.Inspire_Exiting, Strings.Inspire_is_shutting_down___)))
                {
                    FacadelessRunner.Runner.Dispose();
                    Injector.GetInstance<IWorkSpaceConnect>()?.Shutdown();
                    await Injector.GetInstance<IFacadeManager>().Shutdown();
                    Injector.GetInstance<IGraphicsPaneMgrController>().OnAppShutdown();
                    Injector.GetInstance<IGarsaliaLicensing>().GarsaliaLicenseShutdown();
                    Injector.GetInstance<ILicenseAndAnalyticsWrapper>()?.SignalFeatureEnd("App/Run");
                }


                await Injection.IoC.GetInstance<IApplicationHelper>().KillApplication();
            });
        }
    }
}
