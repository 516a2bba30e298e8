/*
 * Code-behind for the script recorder view: whenever its text box changes, the caret moves to the
 * end and the box scrolls to the bottom.
 */
using System.Composition;
using System.Linq;
using System.Windows.Controls;
using UI.WpfCore.Services;
using UI.WpfCore.WindowSupport;

namespace UI.Scripting.Wpf.Views
{
    /// <summary>
    /// Interaction logic for ScriptRecorderView.xaml
    /// </summary>
    [Export]
    public partial class ScriptRecorderView
    {
        public ScriptRecorderView() : base(null)
        {
            InitializeComponent();
        }
        private void TextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            var tb = sender as TextBox;
            var scroll = tb?.FindVisualChildren<ScrollViewer>().FirstOrDefault();
            // Skips the scroll when the text box has no visible ScrollViewer in its visual tree,
            // such as while the view is hidden.
            if (scroll == null || !scroll.IsVisible)
                return;
            tb.CaretIndex = tb.Text.Length;
            tb.ScrollToEnd();
        }

    }
}
