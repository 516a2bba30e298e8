/*
 * Generates a file for each report in Reports and, unless SaveOnly is set, opens each file with
 * the shell. Pending data work is flushed first: a dirt sweep is demanded, then the building
 * change queue and view refreshes are awaited, so the reports are built from current state. The
 * command is not undoable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Injection;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// This command invokes a Report Generator to generate reports and opens each generated file unless only saving.
    /// </summary>
    public class ShowReportCommand : CommandBase
    {
        public IEnumerable<ReportToy> Reports { get; set; }
        /// <summary>
        /// A zero delay shows the progress indicator at once.
        /// </summary>
        public override int? ProgressIndicatorDelay { get; } = 0;
        public bool SaveOnly { get; set; }
        public string ReportFileName { get; set; }

        public ShowReportCommand(IFacade facade, IEnumerable<ReportToy> reports) : base(facade)
        {
            Reports = reports;
        }

        public override string ProgressHeader => Strings.Generating_Report;

        /// <summary>
        /// Names only the first report, so a batch of three shows the first report's name; with no
        /// reports, the generic report text is used.
        /// </summary>
        public override string ProgressMessage => string.Format(Strings.Generating__0____, Reports?.FirstOrDefault()?.Name ?? Strings.Report);

        public override async Task Do()
        {
            await Facade.DemandDirtSweep();

            await Facade.WaitForBuildingChangeQueueToCatchUp();
            await Facade.WaitForRefreshesToComplete();

            foreach (var report in Reports)
            {
                var reportVm = (ReportToyViewModel)Facade.WaitForToyToBeWrapped(report);
                
                // Waits on the shared UI dispatcher before the generator reads the view model.
                GarsaliaLightVmBase.Dispatcher.Wait();

                // The generator is resolved from the IoC container for each report, and every
                // report is given the same ReportFileName.
                var file = IoC.Current.Container.GetInstance<IReportGenerator>().GenerateReport(reportVm, ReportFileName);
                if(!SaveOnly)
                    System.Diagnostics.Process.Start(file);
            }
        }

        protected override bool Undoable => false;

        public override string Description
        {
            get { return Strings.Show_Report; }
            set { }
        }
    }
}
