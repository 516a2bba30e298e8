/*
 * Gives a tree list the drag-drop behavior that fits its DataContext and swaps it each time the
 * DataContext changes. A ReportSectionsBindable gets ReportSectionsControlDragDropBehavior and a
 * SectionInputsBindable gets ReportInputsControlDragDropBehavior. The old behavior is detached
 * before the new one is attached. A null DataContext leaves the current behavior attached.
 */
using System.Windows;
using Telerik.Windows.Controls;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Facade;
using System.Windows.Controls;

namespace UI.WpfCore.Behaviors
{
    public class ReportInputsDragDropBehaviorSelector : System.Windows.Interactivity.Behavior<RadTreeListView>
    {
        private RadTreeListViewDragDropBehaviorBase _desiredDragDropBehavior;

        protected override void OnAttached()
        {
            this.AssociatedObject.DataContextChanged += this.AssociatedObject_DataContextChanged;
            base.OnAttached();
        }

        private void AssociatedObject_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (AssociatedObject.DataContext == null)
            {
                return;
            }

            // The behavior of the previous DataContext comes off before its replacement goes on.
            _desiredDragDropBehavior?.Detach();
            if (AssociatedObject.DataContext is ReportSectionsBindable)
            {
                _desiredDragDropBehavior = new ReportSectionsControlDragDropBehavior();
            }
            else if (AssociatedObject.DataContext is SectionInputsBindable)
            {
                _desiredDragDropBehavior = new ReportInputsControlDragDropBehavior();
            }

            // If the DataContext is neither type, the field still holds the previous behavior, so
            // it is attached again right after being detached.
            _desiredDragDropBehavior.Attach(AssociatedObject);
        }
    }
}
