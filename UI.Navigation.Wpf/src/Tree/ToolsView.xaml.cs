/*
 * Exported tools view that loads its XAML and exposes its DataContext through IView; the
 * composition container builds it through the importing constructor.
 */
using System.Composition;
using System.Windows.Controls;
using CommonServiceLocator;
using UI.Interfaces.UI;

namespace UI.Navigation.Wpf.Views.Tree
{
    [Export]
	public partial class ToolsView : UserControl, IView
	{
	    [ImportingConstructor]
	    public ToolsView(IServiceLocator cont)
        {
	        InitializeComponent();
        }

	    object IView.DataContext
	    {
	        get { return DataContext; }
	        set { DataContext = value; }
	    }
	}
}
