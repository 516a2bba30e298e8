using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Graphics;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.ViewModels.Base;
using UI.Data.Data;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.Graphics;
using UI.Interfaces.UI;
using Drawing = System.Drawing;

namespace UI.Graphics3D.ViewModels
{
    /// <summary>
    /// The main 3D pane of a facade: its graphics pane view model (the whole model, drawn with the
    /// facade's main graphic settings), the callouts over it and the toasts. The workspace makes it
    /// with the facade as the only argument and hands it to the facade.
    /// </summary>
    public class MainGraphicsViewModel : PaneViewModelBase, IMainGraphicsViewModel
    {
        public MainGraphicsViewModel(IFacade facade) : base(facade, false, false, false)
        {
            GraphicsPaneViewModel = new GraphicsPaneViewModel(facade, false, GraphicViewRole.MetrologyGraphicsView, facade.MainGraphicSettings);
            CalloutOverlayViewModel = new CalloutOverlayViewModel(facade, () => facade.AllCubbyViewModels.OfType<CalloutCubbyViewModel>(), GraphicsPaneViewModel);
            ToastOverlayViewModel = new ToastOverlayViewModel();
        }

        public GraphicsPaneViewModel GraphicsPaneViewModel { get; }

        IGraphicsPaneViewModel IMainGraphicsViewModel.GraphicsPaneViewModel => GraphicsPaneViewModel;

        public CalloutOverlayViewModel CalloutOverlayViewModel { get; }

        ICalloutOverlayViewModel IMainGraphicsViewModel.CalloutOverlayViewModel => CalloutOverlayViewModel;

        public IToastOverlayViewModel ToastOverlayViewModel { get; }

        /// <summary>The view that renders this pane; it sets itself here.</summary>
        public ICanTakeScreenshots ViewForScreenshots { get; set; }

        /// <summary>Null while no view shows the pane.</summary>
        public Task<Drawing.Image> TakeScreenshot()
        {
            return ViewForScreenshots?.TakeScreenshot() ?? Task.FromResult<Drawing.Image>(null);
        }

        protected override void OnDispose()
        {
            ToastOverlayViewModel.Dispose();
            CalloutOverlayViewModel.Dispose();
            GraphicsPaneViewModel.Dispose();
            base.OnDispose();
        }
    }
}
