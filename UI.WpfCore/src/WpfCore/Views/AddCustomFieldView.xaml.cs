using System.Composition;
using System.Windows;
using UI.WpfCore.WindowSupport;

namespace UI.WpfCore.Views
{
    /// <summary>
    /// The dialog of AddCustomFieldViewModel: a new report text field, its description (its key)
    /// and value. Closed without adding, nothing is added.
    /// </summary>
    [Export]
    public partial class AddCustomFieldView : GarsaliaWindow
    {
        public AddCustomFieldView() : base(null)
        {
            InitializeComponent();
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
