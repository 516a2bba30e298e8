/*
 * Exported both as ITreeView and as its own type. The view wraps a Telerik tree list view: callers
 * can expand an item into view and get the inner control as a plain object, and the cursor shows
 * the add arrow while only Alt is held.
 */
using System;
using System.Composition;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GARSALIA.Data.Framework;
using Telerik.Windows.Controls;
using UI.Interfaces.Managers;
using UI.Interfaces.UI;
using ModifierKeys = System.Windows.Input.ModifierKeys;
using UI.WpfCore.Views;

namespace UI.Navigation.Wpf.Views.Tree
{
    /// <summary>
    /// Interaction logic for TreeView.xaml
    /// </summary>
    [Export(typeof(ITreeView))]
    [Export]
    public partial class TreeView : DockableViewBase, ITreeView
    {
        public TreeView()
        {
            InitializeComponent();
        }

        public async Task ExpandItemIntoView(object item)
        {
            // Completes when the inner control's expansion task completes.
            await TreeListView.ExpandItemIntoView(item);
        }

        public object ListView
        {
            // Returned as object, so callers cast it to the control type they need.
            get { return TreeListView; }
        }

        public override void UpdateCursor()
        {
            // BeginInvoke queues the change on the view's dispatcher, so the method can be called
            // from any thread and returns before the cursor changes.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // Equality means Alt alone: Alt with Ctrl held gives the plain arrow.
                if (Keyboard.Modifiers == ModifierKeys.Alt)
                {
                    Cursor = (Cursor)CursorManager.GetCursor(SaCursors.ArrowAdd);
                }
                else
                {
                    Cursor = (Cursor)CursorManager.GetCursor(SaCursors.Arrow);
                }
                
            }));
        }

        object IView.DataContext
        {
            get { return DataContext; }
            set { DataContext = value; }
        }
    }
}
