/*
 * A WPF control that FakeInstrumentAddIn.GetAddInUI creates with the add-in itself. Its four probe
 * buttons forward clicks to SimulateButtonPress with ids 1 to 4 and an empty name. Only the
 * constructor that takes the add-in sets _instrument.
 */
using System.Windows;
using System.Windows.Controls;


namespace GARSALIA.Instruments.FakeInstrumentAddIn
{
    /// <summary>
    /// Interaction logic for FakeInstrumentControl.xaml
    /// </summary>
    public partial class FakeInstrumentControl : UserControl
    {
        private FakeInstrumentAddIn _instrument;
        public FakeInstrumentControl()
        {
            InitializeComponent();
        }
        public FakeInstrumentControl(FakeInstrumentAddIn inst)
        {
            InitializeComponent();
            _instrument = inst;

        }
        /// <summary>
        /// The id is passed on unchanged; which function it triggers depends on the probing view's
        /// button mapping.
        /// </summary>
        private void probeBtn1_Click(object sender, RoutedEventArgs e)
        {
            _instrument.SimulateButtonPress(1, "");
         }

        private void probeBtn2_Click(object sender, RoutedEventArgs e)
        {
            _instrument.SimulateButtonPress(2, "");
           }

        private void probeBtn3_Click(object sender, RoutedEventArgs e)
        {
            _instrument.SimulateButtonPress(3, "");
         }

        private void probeBtn4_Click(object sender, RoutedEventArgs e)
        {
            _instrument.SimulateButtonPress(4, "");
        }


    }
}
