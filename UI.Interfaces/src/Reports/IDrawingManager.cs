using System.Collections.Generic;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;

namespace UI.Interfaces.Reports
{
    /// <summary>Opens and closes the drawing editor window and keeps its copy buffer.</summary>
    public interface IDrawingManager
    {
        void ShowEditor();
        void ShowEditor(DrawingToy drawing);
        void CloseEditor();
        bool IsDrawingEditorOpen();
        /// <summary>Told before cubbies are deleted, so drawings showing them can let go.</summary>
        void CubbiesWillBeDeleted(List<Cubby> cubbies);
    }

    /// <summary>The drawing editor window (UI.Reporting.Wpf DrawingWindowView).</summary>
    public interface IDrawingWindow : UI.IGarsaliaWindow
    {
        DrawingToy DrawingToy { get; }
    }

    /// <summary>The new-drawing / document settings dialog (UI.Reporting.Wpf DocumentSettingsViewModel).</summary>
    public interface IDocumentSettingsViewModel : UI.IViewBoss
    {
        void InitializeForNewDrawingSettings(NewDrawingSettings settings);
    }
}
