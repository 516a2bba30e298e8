/*
 * Compares two ResidualContributorSummaryBindable rows for a data grid column, choosing the
 * comparison from SortMemberPath. The contributor name path uses numbered-name ordering, and the
 * linear and angular maximum paths compare absolute BuildingValue. The result goes through
 * ApplySort. It stays 0 for other types or paths.
 */
using System;
using GARSALIA.Core;

namespace UI.WpfCore.Behaviors.DataGridSorters
{
    using UI.BusinessLogic.Bindables;

    public class ResidualContributorCustomSorter :CustomerSorterBase
    {
        

        public override int Compare(object x, object y)
        {
            var result = 0;
            if (x is ResidualContributorSummaryBindable bindableX && y is ResidualContributorSummaryBindable bindableY)
            {
                // Builds the string "ContributorVm.Name.BindableText".
                if (SortMemberPath == (nameof(ResidualContributorSummaryBindable.ContributorVm) + "." + nameof(ResidualContributorSummaryBindable.ContributorVm.Name) + "." + nameof(ResidualContributorSummaryBindable.ContributorVm.Name.BindableText)))
                {
                    result = StringHelper.NumberedNameCompare(bindableX.ContributorVm.Name.BindableText, bindableY.ContributorVm.Name.BindableText);
                }
                else if (SortMemberPath == (nameof(ResidualContributorSummaryBindable.LinearResults) + "." + nameof(ResidualContributorSummaryBindable.LinearResults.Max) + "." + nameof(ResidualContributorSummaryBindable.ContributorVm.Name.BindableText)))
                {
                    // Only magnitude is compared. For example, -4 against 2 gives 1, and equal
                    // magnitudes give -1.
                    result = Math.Abs(bindableX.LinearResults.Max.BuildingValue) > Math.Abs(bindableY.LinearResults.Max.BuildingValue) ? 1 : -1;
                }
                else if (SortMemberPath == (nameof(ResidualContributorSummaryBindable.AngleResults) + "." + nameof(ResidualContributorSummaryBindable.AngleResults.AngularMax) + "." + nameof(ResidualContributorSummaryBindable.AngleResults.AngularMax.BindableText)))
                {
                    result = Math.Abs(bindableX.AngleResults.AngularMax.BuildingValue) > Math.Abs(bindableY.AngleResults.AngularMax.BuildingValue) ? 1 : -1;
                }
            }

            return ApplySort(result);
        }
    }
}
