/*
 * Extends IComparer with the sort direction, an optional Telerik sorting state and the member path
 * that selects which comparison a sorter applies.
 */
using System.Collections;
using System.ComponentModel;
using Telerik.Windows.Controls;

namespace UI.WpfCore.Behaviors
{
    public interface ICustomSorter : IComparer
    {
        ListSortDirection SortDirection { get; set; }
        SortingState ? SortState { get; set; }
        string SortMemberPath { get; set; }
    }
}
