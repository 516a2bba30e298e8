using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.Navigation.Wpf.Views.Dialog
{
    /// <summary>The developer's UX showroom window (UxDeveloperViewModel), opened from the developer menu.</summary>
    [Export]
    public partial class UxDeveloperView : GarsaliaWindow
    {
        public UxDeveloperView()
            : base()
        {
            this.InitializeComponent();
        }
    }
}
