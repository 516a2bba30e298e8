/*
 * Code-behind for the running-script view. It focuses the cancel control when constructed and
 * keeps the text box scrolled to its latest output as text arrives.
 */
using System.Composition;
using System.Linq;
using System.Windows.Controls;
using UI.Interfaces.UI;
using UI.WpfCore.Services;

namespace UI.Scripting.Wpf.Views
{
    /// <summary>
    /// Interaction logic for ScriptRunningView.xaml
    /// </summary>
    [Export]
    public partial class ScriptRunningView :
        IView
    {
        public ScriptRunningView()
        {
            InitializeComponent();
            CancelScript.Focus();
        }

        private void TextBox_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            ScrollToBottom(sender);
        }

        private void ScrollToBottom(object sender)
        {
            // Does nothing unless the sender is a TextBox with a visible ScrollViewer in its
            // visual tree.
            var tb = sender as TextBox;
            var scroll = tb?.FindVisualChildren<ScrollViewer>().FirstOrDefault();
            if (scroll != null && scroll.IsVisible)
            {
                tb.CaretIndex = Output.Text.Length;
                tb.ScrollToEnd();
            }
        }
    }
}
