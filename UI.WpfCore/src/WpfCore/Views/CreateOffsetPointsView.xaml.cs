using System;
using System.Composition;
using UI.BusinessLogic.ViewModels;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// The settings of CreateOffsetPointsViewModel, open while the offset points are picked: what
    /// is made, along which direction, how far.
    /// </summary>
    [Export]
    public partial class CreateOffsetPointsView : GarsaliaWindow
    {
        public CreateOffsetPointsView() : base(null)
        {
            InitializeComponent();
            PointModes.ItemsSource = Enum.GetValues(typeof(CreateOffsetPointsViewModel.OffsetPointModes));
            DirectionModes.ItemsSource = Enum.GetValues(typeof(CreateOffsetPointsViewModel.OffsetDirectionModes));
        }
    }
}
