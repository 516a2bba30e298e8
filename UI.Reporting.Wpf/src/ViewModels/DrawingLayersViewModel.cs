/*
 * Holds the layers pane's title and its links to the drawing selection manager and the drawing
 * window view model; only the window view model raises a change when it is replaced, so bindings
 * to it refresh.
 */
using System.Windows;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Reporting.Wpf.Helpers;

namespace UI.Reporting.Wpf.ViewModels
{
    public class DrawingLayersViewModel : ViewModelBase
    {
        private DrawingWindowViewModel _drawingWindowViewModel;

        public string PaneTitle => Strings.Layers;

        public DrawingSelectionManager SelectionManager { get; set; }
        public DrawingWindowViewModel DrawingWindowViewModel
        {
            get => _drawingWindowViewModel;
            set
            {
                _drawingWindowViewModel = value;
                RaisePropertyChanged(nameof(DrawingWindowViewModel));
            }
        }

        public DrawingLayersViewModel() : base(true, true, true, true)
        { }
    }
}
