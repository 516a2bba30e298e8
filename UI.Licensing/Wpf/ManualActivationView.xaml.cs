using System.Composition;
using System.Windows.Controls;
using UI.Licensing.ViewModels;

namespace UI.Licensing.Views
{
    /// <summary>
    /// The wizard's offline page: the activation portal, the request code to give it and the
    /// response it gives back, which the view-model activates with.
    /// </summary>
    [Export(typeof(IManualActivationView))]
    public partial class ManualActivationView : UserControl, IManualActivationView
    {
        [ImportingConstructor]
        public ManualActivationView(ManualActivationViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
            DataContext = viewModel;
        }

        public IViewModelWithTitle ViewModel { get; }
    }
}
