/*
 * Reports a view model that implements ICriteria as one table whose rows are filled by
 * AddCriteriaToTable; any other view model adds nothing.
 */
using System.Windows.Controls;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.UI;
using UI.Reporting.Wpf.ViewModels;
using UI.Reporting.Wpf.Views;

namespace UI.Reporting.Wpf.Reports
{
    public class CriteriaReport : TableReport
    {
        public override void GenerateReportItems()
        {
            if (ToyVmToReport is UI.Interfaces.ICriteria criteriaVm)
            {
                Grid gridTable = SetupNewTable(TableTitle(), ColumnFormats.EmptyNomActDeltaTolAmtOut, ToyVmToReport.IconResource);
                AddCriteriaToTable(ref gridTable, criteriaVm);
                FinalizeAndAddTable(gridTable);
            }
        }
    }
}
