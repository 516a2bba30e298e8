using System;
using System.Composition;
using UI.BusinessLogic.ViewModels;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// The dialog of MakeNewOffsetPlanesViewModel (section cuts): the seed plane (from the working
    /// frame's axes or extracted from CAD), its offset, and the offset copies.
    /// </summary>
    [Export]
    public partial class MakeNewOffsetPlanesView : GarsaliaWindow
    {
        public MakeNewOffsetPlanesView() : base(null)
        {
            InitializeComponent();
            SeedOptions.ItemsSource = Enum.GetValues(typeof(MakeNewOffsetPlanesSeedOptions));
            Directions.ItemsSource = Enum.GetValues(typeof(MakeNewOffsetPlanesViewModel.PlaneDirection));
        }
    }
}
