using System;
using System.Composition;
using UI.Interfaces.Graphics;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// The mode of ExtractFeaturesFromCadViewModel, open while features are picked from the CAD: what a pick extracts.
    /// </summary>
    [Export]
    public partial class ExtractFeaturesFromCadView : GarsaliaWindow
    {
        public ExtractFeaturesFromCadView() : base(null)
        {
            InitializeComponent();
            Modes.ItemsSource = Enum.GetValues(typeof(CadExtractionMode));
        }
    }
}
