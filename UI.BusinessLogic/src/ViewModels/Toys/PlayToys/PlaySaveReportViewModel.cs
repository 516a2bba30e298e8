/*
 * Configures a play step that saves a chosen report. Three options are kept in fields and
 * serialized with the step: whether to ask for a filename at play time, a fixed filename, and
 * whether to overwrite an existing file. Play passes the report and these options to
 * ShowReportUserAction.SaveReportForToys, and it includes the fixed name only when prompting is
 * off. The filename button and the overwrite checkbox are enabled only while prompting is off.
 * Changing the prompt option or generating a name calls ProcessorRefresh. PickReport's workflow
 * selects a report into a temporary holder and then writes it into the toy.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using GARSALIA.Data.Metrology.Play_Toys;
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
    public class PlaySaveReportViewModel : PlayToyWithDataViewModel<PlaySaveReport>
    {
        /// <summary>
        /// When true, Play sends string.Empty in place of the stored name, and the filename and
        /// overwrite controls are disabled.
        /// </summary>
        private bool _promptForFilename = true;

        protected PlaySaveReportViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Older saved steps may not carry these values; the field defaults are kept for them.
            if (info.GetValue("PromptForFilename", out bool promptForFilename))
                _promptForFilename = promptForFilename;
            // A stored null becomes an empty string, so _reportFileName is never null after
            // loading.
            if (info.GetValue("ReportFileName", out string reportFileName))
                _reportFileName = reportFileName ?? string.Empty;
            if (info.GetValue("OverwriteExisting", out bool overwriteExisting))
                _overwriteExisting = overwriteExisting;
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // These key names must match the ones read in the deserialization constructor, or the
            // values are not restored on reload.
            info.AddValue("PromptForFilename", _promptForFilename);
            info.AddValue("ReportFileName", _reportFileName);
            info.AddValue("OverwriteExisting", _overwriteExisting);
        }

        public PlaySaveReportViewModel(PlaySaveReport toy, UI.Interfaces.Data.IFacade facade) : base(toy, facade)
        {
        }

        protected override Func<ICommandBase> Play
        {
            get
            {
                return () =>
                {
                    ReportToy report = Toy.GetData();
                    // Saving goes ahead only when the report resolves to a ReportToyViewModel.
                    // Otherwise null is returned and no command runs.
                    ReportToyViewModel reportVm = Facade.ViewModelForToy(report) as ReportToyViewModel;
                    if (reportVm != null)
                    {
                        // Example: with prompting off and a generated name stored, that name is
                        // passed. With prompting on, string.Empty is passed whatever name is
                        // stored. _overwriteExisting is passed in both cases.
                        return ShowReportUserAction.SaveReportForToys(report,
                            _overwriteExisting,
                            !_promptForFilename ? _reportFileName : string.Empty);
                    }
                    return null;
                };
            }
        }

        private PromptToggleButtonValue _pickReport;

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, PreferedTemplate = "CapsuleToggleLabelLeft", Order = 15)]
        public PromptToggleButtonValue PickReport
        {
            get
            {
                if (_pickReport == null)
                {
                    _pickReport = new UI.BusinessLogic.DisplayProperties.PromptToggleButtonValue(() => Facade?.PromptingManager,
                        () => Strings.Report,
                        () =>  Toy.GetData()?.Name ?? Strings.Pick,
                        DisplayPropertyTooltip.None,
                        DisplayProperties.HorizontalAlignment.Center)
                    {
                        Workflow = () =>
                        {
                            var stepList = new List<IPromptStep>();

                            // The same holder is passed to both steps, which links the selected
                            // report to the step that replaces the toy's data.
                            var tempHolder = new ToyHolder<ReportToy>();

                            stepList.Add(new SelectToyStep<ReportToy>(tempHolder, Strings.Select_Report));

                            stepList.Add(new ReplacePlayToyDataStep<PlaySaveReport, ReportToy>(Toy, tempHolder, false));

                            return new UI.BusinessLogic.Prompting.PromptWorkflow(Facade, stepList, () => Strings.Set_Report_to_Save);
                        }
                    };
                }

                return _pickReport;
            }
        }

        private BoolValue _promptForFilenameDisplay;

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, PreferedTemplate = "BoolEntryLabelLeft", Order = 30)]
        public BoolValue PromptForFilename
        {
            get
            {
                if (_promptForFilenameDisplay == null)
                {
                    _promptForFilenameDisplay = new BoolValue(() => Strings.Prompt_for_FileName, DisplayPropertyTooltip.None);
                    // DataSource reads the field, so the checkbox shows values loaded by
                    // deserialization as well as the user's edits.
                    _promptForFilenameDisplay.DataSource = () => _promptForFilename;
                    _promptForFilenameDisplay.OnUserChanged = () =>
                    {
                        _promptForFilename = _promptForFilenameDisplay.BuildingValue;
                        // The filename and overwrite controls depend on this flag through their
                        // EnabledCheck, so a refresh follows the change.
                        ProcessorRefresh();
                        return null;
                    };
                }

                return _promptForFilenameDisplay;
            }
        }

        private ToggleButtonValue _reportFileNameDisplay;
        private string _reportFileName = string.Empty;

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, PreferedTemplate = "CapsuleToggleLabelLeft", Intersectable = false, Order = 40)]
        public ToggleButtonValue ReportFilenameDisplay
        {
            get
            {
                if (_reportFileNameDisplay == null)
                {
                    // The label comes from GetReportFilename, which shows Pick until a name is
                    // stored.
                    _reportFileNameDisplay = new ToggleButtonValue(() => Strings.FileName, GetReportFilename,
                        DisplayPropertyTooltip.None,
                        DisplayProperties.HorizontalAlignment.Center)
                    {
                        OnUserClicked = () =>
                        {
                            // A click that turns the button on generates a filename and stores it.
                            // The button is then switched back off, so each click acts once and no
                            // toggled state remains.
                            if (_reportFileNameDisplay.State)
                            {
                                string val = Commands.ShowReportUserAction.GenerateReportFileName(string.Empty, false);

                                _reportFileName = val;

                                ProcessorRefresh();
                            }

                            if (_reportFileNameDisplay.State)
                            {
                                _reportFileNameDisplay.State = false;
                            }

                            return null;
                        }
                    };
                    // Disabled while prompting is on, because Play ignores the stored name then.
                    _reportFileNameDisplay.EnabledCheck = () => !_promptForFilename;
                }
                return _reportFileNameDisplay;
            }
        }

        private BoolValue _overwritePromptDisplay;
        private bool _overwriteExisting = true;
        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, PreferedTemplate = "BoolEntryLabelLeft", Order = 50)]
        public BoolValue OverwritePromptDisplay
        {
            get
            {
                if (_overwritePromptDisplay == null)
                {
                    _overwritePromptDisplay = new BoolValue(() => Strings.Overwrite_Existing, DisplayPropertyTooltip.None);
                    _overwritePromptDisplay.DataSource = () => _overwriteExisting;
                    _overwritePromptDisplay.OnUserChanged = () =>
                    {
                        // Only the field is updated and no refresh is requested, because no
                        // enabled or visibility check reads this flag.
                        _overwriteExisting = _overwritePromptDisplay.BuildingValue;
                        return null;
                    };
                    // Disabled while prompting is on, yet Play still passes the stored value to
                    // the save call in that case.
                    _overwritePromptDisplay.EnabledCheck = () => !_promptForFilename;
                }

                return _overwritePromptDisplay;
            }
        }

        /// <summary>
        /// Returns the stored name, or the Pick placeholder when the name is null or empty.
        /// </summary>
        private string GetReportFilename()
        {
            if (string.IsNullOrEmpty(_reportFileName))
            {
                return Strings.Pick;
            }
            else
            {
                return _reportFileName;
            }
        }
    }
}
