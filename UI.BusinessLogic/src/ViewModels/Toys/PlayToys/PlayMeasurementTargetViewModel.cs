/*
 * Configures a play step that makes a chosen measurement target active on the instrument of the
 * primary HUD model. The target is chosen through PickTarget's two-step workflow. Play turns it
 * into a SetMeasurementTargetCommand against whichever instrument is primary when the step runs.
 * Skip combines the stored flag with the write-only AlwaysSkip, and while AlwaysSkip is on the
 * skip checkbox is disabled. ProcessorRefresh also runs after Restore, and it asks a
 * construction-type target's view model to update its always-skip state.
 */
using System;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Mapping;
using UI.Localization;
using System.Collections.Generic;
using UI.Interfaces.Prompting;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.PlayToys
{
    [Serializable]
    public class PlayMeasurementTargetViewModel : PlayToyWithDataViewModel<PlayMeasurementTarget>
    {
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected PlayMeasurementTargetViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public override void Restore()
        {
            base.Restore();

            // Runs the refresh after restoring, so the target's view model and the
            // MeasurementTargetVm binding are brought up to date.
            ProcessorRefresh();
        }

        public PlayMeasurementTargetViewModel(PlayMeasurementTarget toy, UI.Interfaces.Data.IFacade facade) : base(toy, facade)
        {          
        }

        public IMeasurementTarget MeasurementTarget => Toy?.GetMeasurementTarget();

        /// <summary>
        /// Null if MeasurementTarget is null or not a Toy.
        /// </summary>
        public IToyViewModel MeasurementTargetVm => (MeasurementTarget as Toy)?.GetViewModel(Facade);

        protected override Func<ICommandBase> Play
        {
            get
            {
                return () =>
                {
                    // The instrument is looked up when the step plays. With no primary HUD model
                    // or toy, null is returned and no command is produced.
                    var inst = Facade.InstManager.PrimaryHudModel?.Toy;

                    if (inst == null)
                    {
                        return null;
                    }

                    return new SetMeasurementTargetCommand(Facade, inst, Toy.GetMeasurementTarget(), false, false);
                };
            }
        }

        private bool _alwaysSkip = false;

        public bool AlwaysSkip
        {
            set
            {
                // Setting the same value again returns early, so no change notification and no
                // refresh are raised.
                if (_alwaysSkip == value)
                {
                    return;
                }

                _alwaysSkip = value;

                // raise skip value change so we refresh stuff elsewhere
                RaisePropertyChanged(nameof(Skip));

                // The skip checkbox is refreshed too, because its enabled state depends on this
                // flag.
                Facade.RequestRefresh(SkipDisplay);
            }
        }

        public override bool Skip
        {
            // The getter reads _skip directly instead of base.Skip, so only the stored flag and
            // AlwaysSkip decide the result. The setter still goes through the base.
            get => _skip || _alwaysSkip;
            set
            {
                base.Skip = value;
            }
        }

        protected override BoolValue GetSkipDisplayProperty()
        {
            var skipDisplay = base.GetSkipDisplayProperty();
            // Toggling skip is blocked while AlwaysSkip is on, because the getter would report
            // true regardless.
            skipDisplay.EnabledCheck = () => !_alwaysSkip;

            return skipDisplay;
        }

        protected override BoolValue GetAutomaticallyAdvanceDisplayProperty()
        {
            var boolVal = base.GetAutomaticallyAdvanceDisplayProperty();

            // The automatic-advance option is always hidden for this step.
            boolVal.VisibilityCheck = () => false;

            return boolVal;
        }

        private PromptToggleButtonValue _pickTarget;

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, PreferedTemplate = "CapsuleToggleLabelLeft", Order = 15)]
        public PromptToggleButtonValue PickTarget
        {
            get
            {
                if (_pickTarget == null)
                {
                    _pickTarget = new UI.BusinessLogic.DisplayProperties.PromptToggleButtonValue(() => Facade?.PromptingManager,
                        () => Strings.Target,
                        () =>  Toy.GetData()?.Name ?? Strings.Pick,
                        DisplayPropertyTooltip.None,
                        DisplayProperties.HorizontalAlignment.Center)
                    {
                        Workflow = () =>
                        {
                            var stepList = new List<IPromptStep>();

                            // The same holder is passed to both steps, which links the selected
                            // target to the step that replaces the toy's data.
                            var tempHolder = new ToyHolder<MetrologyBuildingToy>();

                            stepList.Add(new SelectMeasurementTargetForPlayToyStep(tempHolder));

                            stepList.Add(new ReplacePlayToyDataStep<PlayMeasurementTarget, MetrologyBuildingToy>(Toy, tempHolder, true));

                            return new UI.BusinessLogic.Prompting.PromptWorkflow(Facade, stepList, () => Strings.SelectMeasurementTargetForActionUndoDescription);
                        }
                    };
                }

                return _pickTarget;
            }
        }

        public override void ProcessorRefresh()
        {
            base.ProcessorRefresh();

            // Only targets whose view model implements IConstructionToyVmBase are updated. Other
            // targets and a null view model are passed over.
            if (MeasurementTargetVm is IConstructionToyVmBase constructionVm)
            {
                constructionVm.UpdateShouldAlwaysSkipInActionsPanel();
            }

            // Raised on every refresh, so bindings re-read the target's view model.
            RaisePropertyChanged(nameof(MeasurementTargetVm));
        }
    }
}
