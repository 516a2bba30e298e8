using System.Composition;
using System.Windows.Controls;
using UI.Licensing.ViewModels;

namespace UI.Licensing.Views
{
    /// <summary>
    /// The wizard's first page: the user's licence details, activation online or by hand. Its
    /// view-model is the one shared instance the licence manager writes failures into.
    /// </summary>
    [Export(typeof(IUserInfoView))]
    public partial class UserInfoView : UserControl, IUserInfoView
    {
        [ImportingConstructor]
        public UserInfoView(UserInfoViewModel viewModel)
        {
            InitializeComponent();
            ViewModel = viewModel;
            DataContext = viewModel;
        }

        public IViewModelWithTitle ViewModel { get; }
    }
}
