/*
 * Window placed under the mouse cursor when loaded, with a (0, 15) offset and centered, top
 * alignment. It closes on Escape or through the Cancel handler.
 */
using System.Composition;
using System.Windows;
using System.Windows.Input;
using UI.WpfCore.WindowSupport;
using Key = System.Windows.Input.Key;

namespace UI.WpfCore.Views
{
  [Export]
  public partial class ExtractMultipleFeaturesFromCadView : GarsaliaWindow
  {
    public ExtractMultipleFeaturesFromCadView() : base(null)
    {
      InitializeComponent();
      Loaded += (sender, args) => this.PositionWindowUnderCursor(new Point(0,15), HorizontalAlignment.Center, VerticalAlignment.Top);
      KeyDown += (sender, args) =>
                 {
                   if (args.Key == Key.Escape)
                     Close();
                 }; 
    }

    private void Cancel(object sender, RoutedEventArgs e)
    {
      Close();
    }
  }
}
