/*
 * View whose button makes its data context run FindFiles; that data context must be a
 * ManageResourcesFileViewModel, or the cast throws.
 */
using System.Windows;
using System.Windows.Controls;
using GARSALIA.Core;
using UI.Interfaces.Data;
using UI.WpfCore.ViewModels;

namespace UI.WpfCore.Views
{
  public partial class OrphanedResourceStrings : UserControl
  {
    public OrphanedResourceStrings() => InitializeComponent();
    private void ButtonBase_OnClick(object sender, RoutedEventArgs e) => ((ManageResourcesFileViewModel)DataContext).FindFiles();
  }
}
