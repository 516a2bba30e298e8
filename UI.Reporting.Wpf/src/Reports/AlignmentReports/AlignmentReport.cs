/*
 * Base for alignment reports: gives the reported toy as an Alignment, or null for other toys, and
 * its behavior's settings.
 */
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;

namespace UI.Reporting.Wpf.Reports.AlignmentReports
{
    public class AlignmentReport : TableReport
    {
        protected AlignmentSettingsBase Settings => Alignment.Behavior.Settings;
        protected Alignment Alignment => ToyVmToReport.GetToy() as Alignment;
    }
}
