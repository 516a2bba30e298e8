/*
 * Window shell loaded from XAML; without [Shared], each import from the container gets a new
 * instance.
 */
using System.Composition;

using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    [Export]
    public partial class SaveErrorChartAsImageView : GarsaliaWindow
    {
        public SaveErrorChartAsImageView()
            : base()
        {
            this.InitializeComponent();
        }
    }
}
