/*
 * View exported as a shared part whose button asks its data context to find duplicate resource
 * values.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UI.WpfCore.ViewModels;
using Key = System.Windows.Input.Key;

namespace UI.WpfCore.Views
{
  [System.Composition.Export]
  [System.Composition.Shared]
  public partial class DuplicateResourceValuesView : UserControl
  {
    public DuplicateResourceValuesView() => InitializeComponent();

    /// <summary>
    /// DataContext must be a DuplicateResourceValuesViewModel, or the cast throws.
    /// </summary>
    private void ButtonBase_OnClick(object sender, RoutedEventArgs e) => ((DuplicateResourceValuesViewModel)DataContext).FindDuplicateValues();
  }
}
