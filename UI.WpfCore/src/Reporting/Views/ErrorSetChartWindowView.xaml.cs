using System.Composition;
using UI.WpfCore.WindowSupport;

namespace UI.Reporting.Views
{
    /// <summary>The error chart in a window of its own (ErrorSetChartWindowViewModel).</summary>
    [Export]
    public partial class ErrorSetChartWindowView : GarsaliaWindow
    {
        public ErrorSetChartWindowView()
            : base()
        {
            this.InitializeComponent();
            // Pan, zoom and the chart's shortcuts come once the chart is shown in its window.
            Loaded += (s, e) => ErrorSetChart.SetChartAndZoomBehavior();
        }
    }
}
