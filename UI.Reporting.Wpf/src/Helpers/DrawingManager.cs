using System.Collections.Generic;
using System.Composition;
using System.Linq;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces.Data;
using UI.Interfaces.Reports;
using UI.Reporting.Wpf.ViewModels;

namespace UI.Reporting.Wpf.Helpers
{
    /// <summary>
    /// Opens the one drawing editor window, loads drawings into it, closes it, and keeps the copy
    /// buffer the editor's copy/cut/paste share.
    /// </summary>
    [Export]
    [Export(typeof(IDrawingManager))]
    [Shared]
    public class DrawingManager : IDrawingManager
    {
        private DrawingWindowViewModel _editor;

        public List<DrawingItemCopyContainer> DrawingItemCopyBuffer { get; set; } = new List<DrawingItemCopyContainer>();

        public void ShowEditor() => ShowEditor(null);

        public void ShowEditor(DrawingToy drawing)
        {
            var facadeManager = GarsaliaLightVmBase.Injector.GetInstance<IFacadeManager>();
            var building = drawing?.GetBuilding();
            var facade = building != null ? facadeManager.FacadeForBuilding(building) : facadeManager.AllFacades.FirstOrDefault();
            if (facade == null)
                return;

            // The editor shows one project at a time, so a drawing of another project reopens it.
            if (_editor != null && _editor.Facade != facade)
                CloseEditor();
            if (_editor == null)
            {
                _editor = new DrawingWindowViewModel(facade);
                _editor.ShowAndForget();
            }

            if (drawing != null)
                _editor.LoadDrawing(drawing);
        }

        public void CloseEditor()
        {
            var editor = _editor;
            _editor = null;
            editor?.ForceClose();
        }

        public bool IsDrawingEditorOpen() => _editor != null;

        /// <summary>The editor closes when the drawing it shows is about to be deleted.</summary>
        public void CubbiesWillBeDeleted(List<Cubby> cubbies)
        {
            var shown = _editor?.DrawingViewModel?.Toy;
            if (shown != null && cubbies.Any(c => c.GetToy() == shown))
                CloseEditor();
        }
    }
}
