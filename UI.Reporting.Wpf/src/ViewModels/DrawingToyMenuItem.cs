/*
 * Menu entry whose command loads its drawing toy into the window view model.
 */
using Prism.Commands;
using System.Windows.Input;
using UI.BusinessLogic.ViewModels.Toys.Drawings;

namespace UI.Reporting.Wpf.ViewModels
{
    public class DrawingToyMenuItem
    {
        public DrawingWindowViewModel WindowVm { get; set; }
        public DrawingToyViewModel DrawingToyViewModel { get; set; }
        /// <summary>
        /// A new command is built on each read, and WindowVm and the toy are read only when it
        /// executes.
        /// </summary>
        public ICommand Command => new DelegateCommand(() => { WindowVm.LoadDrawing(DrawingToyViewModel.Toy); });
    }
}
