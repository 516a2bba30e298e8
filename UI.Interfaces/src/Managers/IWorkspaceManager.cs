/*
 * Declares the contract for the main window's docking workspace. The facade and docking controls
 * are handed in through SetFacade and OnDockingLoaded. Layouts are loaded from and saved to files,
 * panes are opened, closed and queried by PaneType, and the script editor is shown or hidden.
 * Docking controls arrive as object, so the interface names no UI toolkit type.
 */
using UI.Interfaces.Data;
using UI.Interfaces.UI;

namespace UI.Interfaces.Managers
{
    /// <summary>
    /// The main window's docking workspace (UI.WpfCore.WindowSupport.WorkspaceManager): panes, layouts
    /// and the script editor.
    /// </summary>
    public interface IWorkspaceManager
    {
        string WorkspacesDirectory { get; }
        IViewWithGraphics GetActiveViewWithGraphics();
        void SetFacade(IFacade facade);
        /// <summary>
        /// primaryDockingControl defaults to true, so a call that leaves it out is treated as the
        /// primary control.
        /// </summary>
        void OnDockingLoaded(object dockingControl, bool primaryDockingControl = true);
        void LoadDefaultLayout();
        void LoadLayout(string fileName, bool firstTimeStartup = false);
        void SaveCurrentLayout();
        void SaveLayout(string path);
        bool AddPane(PaneType paneType, IGarsaliaViewModel vm, object uniqueIdentifier = null);
        void CloseTransientPane(IGarsaliaViewModel vm);
        IView ActivePaneView { get; }
        void OpenPanel(PaneType paneType);
        void ClosePanel(PaneType paneType);
        bool IsPaneVisible(PaneType paneType);
        bool ScriptEditorShowing { get; }
        void ShowScriptEditor();
        void HideScriptEditor();
        IGarsaliaViewModel GetScriptRunningViewModel();
    }
}
