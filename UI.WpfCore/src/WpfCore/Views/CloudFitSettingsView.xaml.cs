using System.Composition;
using System.Windows;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// The outlier rejection tolerance of CloudFitSettingsViewModel; closed without OK, its result
    /// stays Cancel.
    /// </summary>
    [Export]
    public partial class CloudFitSettingsView : GarsaliaWindow
    {
        public CloudFitSettingsView() : base(null)
        {
            InitializeComponent();
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
