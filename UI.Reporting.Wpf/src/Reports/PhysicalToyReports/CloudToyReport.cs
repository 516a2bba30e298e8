/*
 * Declares a table report for cloud toys that adds no members, so all of its output comes from
 * TableReport.
 */
using GARSALIA.Data.Metrology;
using FtR = GARSALIA.Fitting.FitResults;
using GARSALIA.GDT;
using GARSALIA.Fitting;
using GARSALIA.Core;
using SLL = UI.Localization.Strings;
using UI.BusinessLogic.ViewModels.Toys;
using System.Windows;
using System.Windows.Controls;

namespace UI.Reporting.Wpf.Reports.PhysicalToyReports
{
   public class CloudToyReport: TableReport
    {
    }
}
