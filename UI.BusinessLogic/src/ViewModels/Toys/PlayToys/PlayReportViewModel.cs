/*
 * Defines a playback step that shows a chosen report. Play hands back a delegate that reads the
 * report from the toy's data when it runs and passes it to ShowReportForToys. PickReport builds a
 * button whose workflow asks the user for a report and writes it into that same data, so a report
 * picked after Play was read is still shown. GetObjectData and the serialization constructor only
 * defer to the base class, so this type adds nothing of its own to the stream.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Interfaces.Commands.Base;
using GARSALIA.Core;
using UI.Interfaces.Prompting;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.PlayToys
{
    [Serializable]
    public class PlayReportViewModel : PlayToyWithDataViewModel<PlayReport>
    {
        /// <summary>
        /// No fields are read back here, so _pickReport starts as null after deserialization and is
        /// rebuilt on its first use.
        /// </summary>
        protected PlayReportViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public PlayReportViewModel(PlayReport toy, UI.Interfaces.Data.IFacade facade) : base(toy, facade)
        {
        }

        /// <summary>
        /// Showing a report happens directly in this call and creates no undoable command, so the
        /// play always returns null. A step with no report does nothing.
        /// </summary>
        protected override Func<ICommandBase> Play
        {
            get
            {
                return () =>
                {
                    // The report is read only when the delegate runs, not when Play is read, so
                    // the delegate always uses the toy's current data.
                    ReportToy report = Toy.GetData();
                    if (report != null)
                    {
                        ShowReportUserAction.ShowReportForToys(report.Yield());
                    }

                    return null;
                };
            }
        }

        /// <summary>
        /// Built on the first read of PickReport and reused after that; its delegates read Toy each
        /// time, so the cached instance never holds stale values.
        /// </summary>
        private PromptToggleButtonValue _pickReport;

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, PreferedTemplate = "CapsuleToggleLabelLeft", Order = 15)]
        public PromptToggleButtonValue PickReport
        {
            get
            {
                if (_pickReport == null)
                {
                    // The label delegate runs each time the button is drawn, so it shows the
                    // current report's name, or the Pick text while no report is chosen.
                    _pickReport = new UI.BusinessLogic.DisplayProperties.PromptToggleButtonValue(() => Facade?.PromptingManager,
                        () => Strings.Report,
                        () =>  Toy.GetData()?.Name ?? Strings.Pick,
                        DisplayPropertyTooltip.None,
                        DisplayProperties.HorizontalAlignment.Center)
                    {
                        Workflow = () =>
                        {
                            var stepList = new List<IPromptStep>();

                            // The select step fills this holder and the replace step consumes it,
                            // so the order of the two steps matters.
                            var tempHolder = new ToyHolder<ReportToy>();

                            stepList.Add(new SelectToyStep<ReportToy>(tempHolder, Strings.Select_Report));

                            stepList.Add(new ReplacePlayToyDataStep<PlayReport, ReportToy>(Toy, tempHolder, false));

                            return new UI.BusinessLogic.Prompting.PromptWorkflow(Facade, stepList, () => Strings.Set_Report_to_Show);
                        }
                    };
                }

                return _pickReport;
            }
        }
    }
}
