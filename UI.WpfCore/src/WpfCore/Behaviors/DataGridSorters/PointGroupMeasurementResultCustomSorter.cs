/*
 * Compares two PointGroupMeasurementResultItemWrapper rows for a data grid column, choosing the
 * comparison from the SortMemberPath string. The path "Item.Name" uses numbered-name ordering. The
 * delta paths "DeltaBindable.DeltaX.Delta", "DeltaBindable.DeltaY.Delta",
 * "DeltaBindable.DeltaZ.Delta" and "DeltaBindable.DeltaMag.Delta" compare the absolute values of
 * the matching DeltaDataSource. Whatever the branch produces, including 0 when no branch matches,
 * is passed to ApplySort from the base class.
 */
using System;
using GARSALIA.Core;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Bindables.Components;

namespace UI.WpfCore.Behaviors.DataGridSorters
{
    public class PointGroupMeasurementResultCustomSorter : CustomerSorterBase
    {
        public override int Compare(object x, object y)
        {
            // Stays 0 when either object is not a wrapper or when SortMemberPath matches none of
            // the known column paths.
            var result = 0;
            if (x is PointGroupMeasurementResultItemWrapper wrapperX && y is PointGroupMeasurementResultItemWrapper wrapperY)
            {
                // nameof gives only the last member name, so this builds the string "Item.Name".
                if (SortMemberPath == (nameof(PointGroupMeasurementResultItemWrapper.Item) + "." + nameof(PointGroupMeasurementResultItemWrapper.Item.Name)))
                {
                    result = StringHelper.NumberedNameCompare(wrapperX.Item.Name, wrapperY.Item.Name);
                }
                else if (SortMemberPath == (nameof(wrapperX.DeltaBindable) + "." + nameof(wrapperX.DeltaBindable.DeltaX) + "." + nameof(wrapperX.DeltaBindable.DeltaX.Delta)))
                {
                    // The bindables are read as DeltaBindable of NFreeVector. Each delta branch
                    // uses this cast.
                    var deltaX = wrapperX.DeltaBindable as DeltaBindable<NFreeVector>;
                    var deltaY = wrapperY.DeltaBindable as DeltaBindable<NFreeVector>;
                    // A null DeltaDataSource counts as 0, and only magnitude is compared. For
                    // example, -5 against 3 gives 5 > 3, so the result is 1. Equal magnitudes give
                    // -1, never 0.
                    result = (Math.Abs(deltaX.DeltaX.DeltaDataSource ?? 0) > Math.Abs(deltaY.DeltaX.DeltaDataSource ?? 0)) ? 1 : -1;
                }
                else if (SortMemberPath == (nameof(wrapperX.DeltaBindable) + "." + nameof(wrapperX.DeltaBindable.DeltaY) + "." + nameof(wrapperX.DeltaBindable.DeltaY.Delta)))
                {
                    var deltaX = wrapperX.DeltaBindable as DeltaBindable<NFreeVector>;
                    var deltaY = wrapperY.DeltaBindable as DeltaBindable<NFreeVector>;
                    result = Math.Abs(deltaX.DeltaY.DeltaDataSource ?? 0) > Math.Abs(deltaY.DeltaY.DeltaDataSource ?? 0) ? 1 : -1;
                }
                else if (SortMemberPath == (nameof(wrapperX.DeltaBindable) + "." + nameof(wrapperX.DeltaBindable.DeltaZ) + "." + nameof(wrapperX.DeltaBindable.DeltaZ.Delta)))
                {
                    var deltaX = wrapperX.DeltaBindable as DeltaBindable<NFreeVector>;
                    var deltaY = wrapperY.DeltaBindable as DeltaBindable<NFreeVector>;
                    result = Math.Abs(deltaX.DeltaZ.DeltaDataSource ?? 0) > Math.Abs(deltaY.DeltaZ.DeltaDataSource ?? 0) ? 1 : -1;
                }
                else if (SortMemberPath == (nameof(wrapperX.DeltaBindable) + "." + nameof(wrapperX.DeltaBindable.DeltaMag) + "." + nameof(wrapperX.DeltaBindable.DeltaMag.Delta)))
                {
                    var deltaX = wrapperX.DeltaBindable as DeltaBindable<NFreeVector>;
                    var deltaY = wrapperY.DeltaBindable as DeltaBindable<NFreeVector>;
                    result = Math.Abs(deltaX.DeltaMag.DeltaDataSource ?? 0) > Math.Abs(deltaY.DeltaMag.DeltaDataSource ?? 0) ? 1 : -1;
                }
            }

            return ApplySort(result);
        }
    }
}
