using System.Windows.Controls;

namespace UI.WpfCore.Controls
{
    /// <summary>
    /// Interaction logic for MeasurementSamplingUserControl.xaml
    /// </summary>
    public partial class MeasurementSamplingUserControl : UserControl
    {
        // Ctor
        public MeasurementSamplingUserControl()
        {
            // Only loads the XAML; this control has no logic of its own.
            InitializeComponent();
        }
    }
}
