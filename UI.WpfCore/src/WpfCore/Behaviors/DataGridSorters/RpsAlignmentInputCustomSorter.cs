/*
 * Compares two RpsAlignmentInput rows for a data grid column, choosing the comparison from
 * SortMemberPath. The path "WeightCubbyVm.Descriptor.Name.BindableText" uses numbered-name
 * ordering. The DeltaX, DeltaY, DeltaZ and DeltaMag paths compare the absolute value of the
 * matching DeltaDataSource, with null counted as 0. The result goes through ApplySort from the
 * base class.
 */
using System;
using GARSALIA.Core;

namespace UI.WpfCore.Behaviors.DataGridSorters
{
    using UI.BusinessLogic.Bindables;

    public class RpsAlignmentInputCustomSorter : CustomerSorterBase
    {
        public override int Compare(object x, object y)
        {
            // Stays 0 when either object is not an RpsAlignmentInput or when the path matches no
            // branch.
            int result = 0;
            if (x is RpsAlignmentInput bindableX && y is RpsAlignmentInput bindableY)
            {
                if (SortMemberPath == (nameof(RpsAlignmentInput.WeightCubbyVm) + "." + nameof(RpsAlignmentInput.WeightCubbyVm.Descriptor) + "." + nameof(RpsAlignmentInput.WeightCubbyVm.Descriptor.Name) + "." + nameof(RpsAlignmentInput.WeightCubbyVm.Descriptor.Name.BindableText)))
                {
                    result = StringHelper.NumberedNameCompare(bindableX.WeightCubbyVm.Descriptor.Name.BindableText, bindableY.WeightCubbyVm.Descriptor.Name.BindableText);
                }
                else if (SortMemberPath == (nameof(bindableX.DeltaBindable) + "." + nameof(bindableX.DeltaBindable.DeltaX) + "." + nameof(bindableX.DeltaBindable.DeltaX.Delta)))
                {
                    // Here the delta bindables are read as DeltaBindable of NVector, not
                    // NFreeVector as in the point group sorter.
                    var deltaX = bindableX.DeltaBindable as DeltaBindable<NVector>;
                    var deltaY = bindableY.DeltaBindable as DeltaBindable<NVector>;
                    // For example, null against -2 compares 0 with 2 and gives -1. Equal
                    // magnitudes also give -1.
                    result = Math.Abs(deltaX.DeltaX.DeltaDataSource ?? 0) > Math.Abs(deltaY.DeltaX.DeltaDataSource ?? 0) ? 1 : -1;
                }
                else if (SortMemberPath == (nameof(bindableX.DeltaBindable) + "." + nameof(bindableX.DeltaBindable.DeltaY) + "." + nameof(bindableX.DeltaBindable.DeltaY.Delta)))
                {
                    var deltaX = bindableX.DeltaBindable as DeltaBindable<NVector>;
                    var deltaY = bindableY.DeltaBindable as DeltaBindable<NVector>;
                    result = Math.Abs(deltaX.DeltaY.DeltaDataSource ?? 0) > Math.Abs(deltaY.DeltaY.DeltaDataSource ?? 0) ? 1 : -1;
                }
                else if (SortMemberPath == (nameof(bindableX.DeltaBindable) + "." + nameof(bindableX.DeltaBindable.DeltaZ) + "." + nameof(bindableX.DeltaBindable.DeltaZ.Delta)))
                {
                    var deltaX = bindableX.DeltaBindable as DeltaBindable<NVector>;
                    var deltaY = bindableY.DeltaBindable as DeltaBindable<NVector>;
                    result = Math.Abs(deltaX.DeltaZ.DeltaDataSource ?? 0) > Math.Abs(deltaY.DeltaZ.DeltaDataSource ?? 0) ? 1 : -1;
                }
                else if (SortMemberPath == (nameof(bindableX.DeltaBindable) + "." + nameof(bindableX.DeltaBindable.DeltaMag) + "." + nameof(bindableX.DeltaBindable.DeltaMag.Delta)))
                {
                    var deltaX = bindableX.DeltaBindable as DeltaBindable<NVector>;
                    var deltaY = bindableY.DeltaBindable as DeltaBindable<NVector>;
                    result = Math.Abs(deltaX.DeltaMag.DeltaDataSource ?? 0) > Math.Abs(deltaY.DeltaMag.DeltaDataSource ?? 0) ? 1 : -1;
                }
            }

            return ApplySort(result);
        }
    }
}
