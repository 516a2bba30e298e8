using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Telerik.Windows.Controls;

namespace UI.WpfCore.Behaviors
{
	/// <summary>
	/// Base class for the Comparable Sorter
	/// </summary>
	public abstract class CustomerSorterBase : ICustomSorter, IComparer
	{
		/// <summary>
		/// Comparison method for objects
		/// </summary>
		/// <param name="x">Object 1</param>
		/// <param name="y">Object 2</param>
		/// <returns>Comparison of the two objects</returns>
		public abstract int Compare(object x, object y);

		/// <summary>
		/// Gets or sets sort direction for the comparer
		/// </summary>
		public ListSortDirection SortDirection { get; set; }

		/// <summary>
		/// Gets or sets sort state for the comparer
		/// </summary>
		public SortingState? SortState { get; set; }
		
		/// <summary>
		/// Gets or sets sort members path
		/// </summary>
		public string SortMemberPath { get; set; }

		/// <summary>
		/// Applies a sort based on the sortStates
		/// </summary>
		/// <param name="result">The default sorting result</param>
		/// <returns>A corrected sort</returns>
		protected int ApplySort(int result)
		{
			// When SortState is set, it overrides SortDirection. None makes every pair equal, and
			// Descending negates the result, so 1 becomes -1.
			if (this.SortState.HasValue)
			{
				if (this.SortState == SortingState.None)
				{
					return 0;
				}

				return this.SortState == SortingState.Ascending ? result : result * -1;
			}

			// SortDirection is used only while SortState has no value.
			return this.SortDirection == ListSortDirection.Ascending ? result : result * -1;
		}
	}
}
