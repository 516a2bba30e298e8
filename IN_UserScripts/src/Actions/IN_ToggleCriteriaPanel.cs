/*
 * Toggles the criteria panel from a script. It opens the panel through the workspace manager when
 * the facade has no criteria panel view model, closes it otherwise, and returns true.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Behaviors;
using UI.BusinessLogic.ViewModels.Behaviors.Settings;
using UI.Interfaces.Data;
using UI.Interfaces.Managers;
using UI.Interfaces.Settings;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(Description = "Open/close criteria panel.")]
    public class IN_ToggleCriteriaPanel : ScriptableCommand
    {
        public override bool Run()
        {            
            // The workspace manager is resolved from the injector on each run.
            var workspaceMan = GarsaliaLightVmBase.Injector.GetInstance<IWorkspaceManager>();

            if (Facade.CriteriaPanelViewModel == null)
            {
                workspaceMan.OpenPanel(PaneType.CriteriaPanel);
                
            }
            else
            {
                workspaceMan.ClosePanel(PaneType.CriteriaPanel);
            }

            return true;
        }
    }
}
