using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Interactivity;
using Telerik.Windows.Controls;
using UI.BusinessLogic;

namespace UI.Reporting.Wpf.Helpers
{
   /// <summary>
   /// One-way sync: whenever the tree's selection changes, the bound collection is updated to match
   /// it. Changes made to the collection are never pushed back to the tree.
   /// </summary>
   public class RadTreeListViewOneWaySelectionBehavior : Behavior<RadTreeListView>
   {
      /// <summary>
      /// Identifies the SelectedItems dependency property.
      /// </summary>
      public static readonly DependencyProperty SelectedItemsProperty =
         DependencyProperty.RegisterAttached( "SelectedItems",
            typeof(ObservableCollection<object>), typeof(RadTreeListViewOneWaySelectionBehavior), new PropertyMetadata( SelectedItemsChanged ) );

      /// <summary>
      /// Called after the behavior is attached to an AssociatedObject.
      /// </summary>
      /// <remarks>Override this to hook up functionality to the AssociatedObject.</remarks>
      protected override void OnAttached()
      {
         base.OnAttached();
         // Unsubscribed in OnDetaching, so the tree does not keep calling a detached behavior.
         AssociatedObject.SelectionChanged += OnTreeChanging;
      }

      /// <summary>
      /// Called when the behavior is being detached from its AssociatedObject, but before it has actually occurred.
      /// </summary>
      /// <remarks>Override this to unhook functionality from the AssociatedObject.</remarks>
      protected override void OnDetaching()
      {
         AssociatedObject.SelectionChanged -= OnTreeChanging;
         base.OnDetaching();
      }

      /// <summary>
      /// Only ObservableCollection&lt;object&gt; values are re-set. Any other value, including
      /// null, is left as it is.
      /// </summary>
      private static void SelectedItemsChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
      {
         var newItems = e.NewValue as ObservableCollection<object>;
         if ( newItems != null )
         {
            SetSelectedItems( d, newItems );
         }
      }

      /// <summary>
      /// Sets the selected items value.
      /// </summary>
      public static void SetSelectedItems( DependencyObject element, object value )
      {
         element.SetValue( SelectedItemsProperty, value );
      }

      /// <summary>
      /// Gets the selected items.
      /// </summary>
      public static ObservableCollection<object> GetSelectedItems( DependencyObject element )
      {
         return (ObservableCollection<object>) element.GetValue( SelectedItemsProperty );
      }

      private void OnTreeChanging( object sender, SelectionChangeEventArgs e )
      {
         // Reads the collection attached to the behavior itself and not to the tree. This throws
         // if no collection has been bound when the selection changes.
         var newItems = GetSelectedItems( this );
         var senderList = (RadTreeListView) sender;

         newItems.Synchronize( senderList.SelectedItems );
      }
   }
}
