using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.Navigation.Wpf.Views.Dialog
{
    /// <summary>
    /// The first-start wizard (GettingStartedViewModel): welcome, default instrument, units and
    /// GD&amp;T pages, stepped by Back, Next and Skip.
    /// </summary>
    [Export]
    public partial class GettingStartedView : GarsaliaWindow
    {
        public GettingStartedView()
            : base()
        {
            this.InitializeComponent();
        }
    }
}
