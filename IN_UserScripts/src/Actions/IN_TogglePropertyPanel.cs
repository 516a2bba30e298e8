/*
 * Opens, closes or refreshes the property panel from a script, treating a non-null property panel
 * view model on the facade as meaning the panel is open. Run returns true in every branch.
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
    [ExposeToScripting(Description = "Opens property panel to the currently selected items.")]
    public class IN_TogglePropertyPanel : ScriptableCommand
    {
        /// <summary>
        /// When true, an open panel is closed; when false, an open panel is reloaded with the
        /// current selection.
        /// </summary>
        [Input("Toggle Property Panel (Hide/Show)")]
        public bool ToggleSelected { get; set; } = true;
        public override bool Run()
        {
            var workspaceMan = GarsaliaLightVmBase.Injector.GetInstance<IWorkspaceManager>();

            if (Facade.PropertyPanelViewModel != null)
            {
                if (ToggleSelected)
                {
                    workspaceMan.ClosePanel(PaneType.PropertyMap);
                }
                else
                {
                    ((IPropertyMap)Facade.PropertyPanelViewModel).LoadItems(Facade.SelectionManager.SelectedToyViewModels);
                }
            }
            else
            {
                // After opening, the view model is read again and null-checked, so loading is
                // skipped if it is still null.
                workspaceMan.OpenPanel(PaneType.PropertyMap);
                ((IPropertyMap)Facade.PropertyPanelViewModel)?.LoadItems(Facade.SelectionManager.SelectedToyViewModels);
            }

            return true;
        }
    }
}
