using System;
using System.Composition;
using UI.BusinessLogic.Commands;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// The mode of ExtractFeaturesFromCloudViewModel, open while geometry is picked from a cloud: what a pick extracts.
    /// </summary>
    [Export]
    public partial class ExtractFeaturesFromCloudView : GarsaliaWindow
    {
        public ExtractFeaturesFromCloudView() : base(null)
        {
            InitializeComponent();
            Modes.ItemsSource = Enum.GetValues(typeof(ExtractGeometryFromCloudCommand.ExtractionMode));
        }
    }
}
