/*
 * Lets scripts show a single report. The wrapped item is unwrapped to a ReportToy and passed to
 * ShowReportCommand, and reading a command back keeps only its first report.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using System.Linq;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(Description = "Show Report.")]
    public class IN_ShowReport : ScriptingCommandWithFacade<ShowReportCommand>
    {
        /// <summary>
        /// Report to show
        /// </summary>
        [Input("The report to show.")]
        public IN_Data DataItem { get; set; }

        protected override void OnSetThisFromCommand(ShowReportCommand cmd)
        {
            if (cmd == null)
                return;

            // A null or empty Reports list leaves DataItem null.
            this.DataItem = cmd.Reports?.FirstOrDefault()?.GetViewModel().Wrap();
        }

        protected override ShowReportCommand OnGetCommandFromThis()
        {
            var report = DataItem?.Object;
            // Returns null when there is no item or no wrapped object.
            if (report == null)
                return null;

            // The toy must be a ReportToy or the cast throws.
            return new ShowReportCommand(Facade, ((ReportToy)((IExposeToy)report).GetToy()).Yield());
        }
    }
}
