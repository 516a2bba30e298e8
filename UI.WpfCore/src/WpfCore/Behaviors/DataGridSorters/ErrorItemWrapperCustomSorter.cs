/*
 * Orders ErrorItemWrapper rows for the grid's custom sort. The column path that the sorting
 * behavior stores in SortMemberPath picks the key: item names use numbered-name comparison, while
 * delta columns of vector best-fit wrappers and the building value of other wrappers compare by
 * absolute magnitude. The raw result then goes through ApplySort, so the current sorting state
 * keeps, flips or cancels it.
 */
using System;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using GARSALIA.Core;
using UI.BusinessLogic.Bindables.Components;
using UI.BusinessLogic.DisplayProperties;

namespace UI.WpfCore.Behaviors.DataGridSorters
{
	/// <summary>
	/// ICustomSorter Implementation for ErrorItemWrapper Values
	/// </summary>
	public class ErrorItemWrapperCustomSorter : CustomerSorterBase
	{
		/// <summary>
		/// Comparison method for ErrorItemWrapper
		/// </summary>
		/// <param name="x">Object 1</param>
		/// <param name="y">Object 2</param>
		/// <returns>Comparison of the two objects</returns>
		public override int Compare(object x, object y)
		{
			// Stays 0 when either item is not an ErrorItemWrapper, or when vector wrappers meet an
			// unmatched path.
			int result = 0;
			if (x is ErrorItemWrapper && y is ErrorItemWrapper)
			{
				var errorItemWrapperOne = x as ErrorItemWrapper;
				var errorItemWrapperTwo = y as ErrorItemWrapper;

				// The name path is checked first, so vector wrappers sorted by name also use the
				// name comparison.
				if(this.SortMemberPath == "ItemName.BindableText")
				{
					// Handle string comparison with numbers case.
					result = GARSALIA.Core.StringHelper.NumberedNameCompare(errorItemWrapperOne.ItemName.BindableText, errorItemWrapperTwo.ItemName.BindableText);
				}
				else if(x is ErrorItemVecBestFitWrapper && y is ErrorItemVecBestFitWrapper)
				{
					var errorVecOne = x as ErrorItemVecBestFitWrapper;
					var errorVecTwo = y as ErrorItemVecBestFitWrapper;

					if (this.SortMemberPath == "DeltaBindable.DeltaX.Delta")
					{
						// Only magnitudes count, so a delta of -5 ranks above 3; a missing delta
						// counts as 0.
						result = Math.Abs(errorVecOne.DeltaBindable.DeltaX.DeltaDataSource.GetValueOrDefault()) > 
							Math.Abs(errorVecTwo.DeltaBindable.DeltaX.DeltaDataSource.GetValueOrDefault()) ? 1 : -1;
					}
					else if (this.SortMemberPath == "DeltaBindable.DeltaY.Delta")
					{
						result = Math.Abs(errorVecOne.DeltaBindable.DeltaY.DeltaDataSource.GetValueOrDefault()) >
							Math.Abs(errorVecTwo.DeltaBindable.DeltaY.DeltaDataSource.GetValueOrDefault()) ? 1 : -1;
					}
					else if (this.SortMemberPath == "DeltaBindable.DeltaZ.Delta")
					{
						result = Math.Abs(errorVecOne.DeltaBindable.DeltaZ.DeltaDataSource.GetValueOrDefault()) >
							Math.Abs(errorVecTwo.DeltaBindable.DeltaZ.DeltaDataSource.GetValueOrDefault()) ? 1 : -1;
					}
					else if (this.SortMemberPath == "DeltaBindable.DeltaMag.Delta")
					{
						result = Math.Abs(errorVecOne.DeltaBindable.DeltaMag.DeltaDataSource.GetValueOrDefault()) >
							Math.Abs(errorVecTwo.DeltaBindable.DeltaMag.DeltaDataSource.GetValueOrDefault()) ? 1 : -1;
					}
				}
				else
				{
					result = Math.Abs(errorItemWrapperOne.Value.BuildingValue) > Math.Abs(errorItemWrapperTwo.Value.BuildingValue) ? 1 : -1;
				}
			}

			// Ascending keeps the result, Descending negates it, and None returns 0 for every
			// pair.
			return ApplySort(result);
		}
	}
}
