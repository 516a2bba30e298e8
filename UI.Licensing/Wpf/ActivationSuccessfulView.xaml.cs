using System.Composition;
using System.Windows.Controls;
using UI.Licensing.ViewModels;

namespace UI.Licensing.Views
{
    /// <summary>The wizard's last page: the licence is active; OK ends the wizard.</summary>
    [Export(typeof(IActivationSuccessfulView))]
    public partial class ActivationSuccessfulView : UserControl, IActivationSuccessfulView
    {
        [ImportingConstructor]
        public ActivationSuccessfulView(ActivationSuccessfulViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
            DataContext = viewModel;
        }

        public IViewModelWithTitle ViewModel { get; }
    }
}
