using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;

namespace UI.WpfCore.Behaviors
{
	/// <summary>
	/// Class is a behavior that allows for customized column sorting that is similiar to telerik grid configured for sorting.
	/// </summary>
	public class CustomRadGridColumnSorting
	{
		/// <summary>
		/// Identifier for the CustomSorter dependency property.
		/// </summary>
		public static readonly DependencyProperty CustomSorterProperty =
			DependencyProperty.RegisterAttached(
				"CustomSorter",
				typeof(ICustomSorter),
				typeof(CustomRadGridColumnSorting));

		/// <summary>
		/// Identifier for the AllowCustomSort attached property.
		/// </summary>
		public static readonly DependencyProperty AllowCustomSortProperty =
			DependencyProperty.RegisterAttached(
				"AllowCustomSort",
				typeof(bool),
				typeof(CustomRadGridColumnSorting),
				new UIPropertyMetadata(false, OnAllowCustomSortChanged));

		/// <summary>
		/// Used to get the CustomSorter value from a RadGridView.
		/// </summary>
		/// <param name="grid">RadGridView.</param>
		/// <returns>CustomSorter for the grid.</returns>
		public static ICustomSorter GetCustomSorter(RadGridView grid)
		{
			return (ICustomSorter)grid.GetValue(CustomSorterProperty);
		}

		/// <summary>
		/// Used to get the AllowCustomSort value.
		/// </summary>
		/// <param name="grid">RadGridView.</param>
		/// <returns>AllowCustomSort.</returns>
		public static bool GetAllowCustomSort(RadGridView grid)
		{
			return (bool)grid.GetValue(AllowCustomSortProperty);
		}

		/// <summary>
		/// Used to set the AllowCustomSort value.
		/// </summary>
		/// <param name="grid">RadGridView.</param>
		/// <param name="value">Value to be set.</param>
		public static void SetAllowCustomSort(RadGridView grid, bool value)
		{
			grid.SetValue(AllowCustomSortProperty, value);
		}

		/// <summary>
		/// Used to set the CustomSorter value on a RadGridView.
		/// </summary>
		/// <param name="grid">RadGridView.</param>
		/// <param name="value">Value to be set.</param>
		public static void SetCustomSorter(RadGridView grid, ICustomSorter value)
		{
			grid.SetValue(CustomSorterProperty, value);
		}

		/// <summary>
		/// Wired to the grid's Sorting event only while AllowCustomSort is true, and it rechecks
		/// that flag on each call.
		/// </summary>
		private static void HandleCustomSorting(object sender, GridViewSortingEventArgs e)
		{
			var grid = sender as RadGridView;
			if (grid == null || !GetAllowCustomSort(grid))
			{
				return;
			}

			// CustomSort exists only on ListCollectionView, so any other ItemsSource throws
			// instead of sorting.
			ListCollectionView collectionView = grid.ItemsSource as ListCollectionView;
			if (collectionView == null)
			{
				throw new Exception("The DataGrid's ItemsSource property must be of type, ListCollectionView");
			}

			ICustomSorter customSorter = GetCustomSorter(grid);

			if (customSorter == null)
			{
				return;
			}

			// Cancelling the event stops the grid's own sort, so only the custom comparer
			// orders the rows.
			e.Cancel = true;

			// Cycles through the three states in enum order. One past the last state wraps back to
			// 0, so a third click clears the sort.
			int newSortIndex = (int)e.Column.SortingState + 1;

			// go back to 0 if we reached the end
			if (newSortIndex > 2)
			{
				newSortIndex = 0;
			}

			SortingState newSortingState = (SortingState)newSortIndex;
			e.Column.SortingState = (SortingState)newSortIndex;
			customSorter.SortState = newSortingState;

			// after checking the grid for SortingState, we can assign a custom
			// sort to the ListCollectionView
			customSorter.SortMemberPath = e.Column.SortMemberPath;
			collectionView.CustomSort = customSorter;
		}

		private static void OnAllowCustomSortChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var grid = d as RadGridView;
			if (grid == null)
			{
				return;
			}

			bool oldValue = (bool)e.OldValue;
			bool newValue = (bool)e.NewValue;

			// Subscribes only on a false-to-true change. Any other change unsubscribes, so setting
			// true twice never adds the handler twice.
			if (!oldValue && newValue)
			{
				// A RadGridView can handle any number of columns, therefore, provide a centralized
				// place to handle the sorting
				((GridViewDataControl)grid).Sorting += HandleCustomSorting;
			}
			else
			{
				((GridViewDataControl)grid).Sorting -= HandleCustomSorting;
			}
		}
	}
}
