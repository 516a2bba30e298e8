/*
 * Configures a play step that jumps from a source instrument to a destination instrument. Play
 * builds a JumpInstrumentCommand from the toy's data, which is the source, and its destination
 * each time the step runs. Skip forces skipping while no source is set. Two lazily created prompt
 * buttons pick the source and the destination. Each opens a one-step workflow whose
 * SetPlayJumpInstrumentCommand writes the chosen instrument into the toy and keeps the other end
 * unchanged. PromptSelectable filters the picker so the two ends stay distinct and, when both have
 * view models, share one add-in model.
 */
using System;
using System.Runtime.Serialization;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Prompting;
using UI.Interfaces.Commands.Base;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.PlayToys
{
    [Serializable]
    public class PlayJumpInstrumentViewModel : PlayToyWithDataViewModel<PlayJumpInstrument>
    {
        public PlayJumpInstrumentViewModel(PlayJumpInstrument toy, UI.Interfaces.Data.IFacade facade)
            : base(toy, facade)
        {
        }

        protected PlayJumpInstrumentViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected override Func<ICommandBase> Play
        {
            get
            {
                // The lambda reads the source and destination only when it is invoked, not when
                // Play is read, so changes made later in the pickers are picked up.
                return () => new JumpInstrumentCommand(Facade,
                    new JumpInstrumentInstruction(Toy.GetData(), Toy.GetDestinationInstrument()));
            }
        }

        public override bool Skip
        {
            // A missing source forces skipping whatever the stored flag says. The setter writes
            // only the base flag, so once a source is set again the user's own choice applies.
            get => base.Skip || Toy.GetData() == null;
            set
            {
                base.Skip = value;
            }
        }

        private PromptToggleButtonValue _selectFromInstrument;

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, PreferedTemplate = "CapsuleToggleLabelLeft", Order = 15)]
        public PromptToggleButtonValue SelectFromInstrument
        {
            get
            {
                // Created once and cached. The lambdas inside read the toy on every call, so the
                // label and filter follow later changes.
                if (_selectFromInstrument == null)
                {
                    _selectFromInstrument = new PromptToggleButtonValue(() => Facade.PromptingManager,
                        () => Strings.From_Instrument,
                        () => Toy.GetData()?.Name ?? Strings.Pick,
                        DisplayPropertyTooltip.None,
                        DisplayProperties.HorizontalAlignment.Left)
                    {
                        Workflow = () =>
                        {
                            // The filter pairs candidates against the destination and excludes the
                            // current source, so re-picking the same source is not offered.
                            var setInstrument = new SelectInstrumentCustomCommandStep((instrument) =>
                            {
                                // The picked instrument becomes the new source, and the current
                                // destination is passed through unchanged.
                                return new SetPlayJumpInstrumentCommand(Facade, instrument, Toy.GetDestinationInstrument(), Toy);
                            }, toy => PromptSelectable(toy, Toy.GetDestinationInstrument(), Toy.GetData()), true);

                            return new UI.BusinessLogic.Prompting.PromptWorkflow(Facade, setInstrument.YieldList(), () => Strings.Set_Instrument_Jump_Target);
                        }
                    };
                }

                return _selectFromInstrument;
            }
        }

        private PromptToggleButtonValue _selectToInstrument;

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, PreferedTemplate = "CapsuleToggleLabelLeft", Order = 20)]
        public PromptToggleButtonValue SelectToInstrument
        {
            get
            {
                if (_selectToInstrument == null)
                {
                    // EnabledCheck keeps this button disabled until a source is set. From then on
                    // the filter only accepts destinations whose add-in model matches the source.
                    _selectToInstrument = new PromptToggleButtonValue(() => Facade.PromptingManager,
                        () => Strings.To_Instrument,
                        () => Toy.GetDestinationInstrument()?.Name ?? Strings.New_Instrument,
                        DisplayPropertyTooltip.None,
                        DisplayProperties.HorizontalAlignment.Left)
                    {
                        EnabledCheck = () => Toy.GetData() != null,
                        Workflow = () =>
                        {
                            var setInstrument = new SelectInstrumentCustomCommandStep((instrument) =>
                            {
                                // The source is kept, and the picked instrument becomes the
                                // destination.
                                return new SetPlayJumpInstrumentCommand(Facade, Toy.GetData(), instrument, Toy);
                            }, toy => PromptSelectable(toy, Toy.GetData(), Toy.GetDestinationInstrument()), false);

                            return new UI.BusinessLogic.Prompting.PromptWorkflow(Facade, setInstrument.YieldList(), () => Strings.Set_Instrument_Jump_Target);
                        }
                    };
                }

                return _selectToInstrument;
            }
        }

        /// <summary>
        /// Returns true only for an Instrument that is neither the other end nor the end being
        /// replaced. When both instruments resolve to InstrumentToyViewModels, their
        /// AddInHelper.ModelId values must also match. Example: with no source set,
        /// otherInputInstrument is null, so its view model is null, the model check is skipped, and
        /// any instrument other than the current destination is accepted.
        /// </summary>
        private bool PromptSelectable(Toy newToyToCheck, Instrument otherInputInstrument, Instrument currentInputInstrument)
        {
            if (newToyToCheck is Instrument inst)
            {
                //make sure the new passed in instrument is not the same as the other passed in instrument
                if (inst != otherInputInstrument && inst != currentInputInstrument)
                {
                    var otherInputInstrumentVm = otherInputInstrument?.GetViewModel<InstrumentToyViewModel>();
                    var passedInInstrumentVm = inst.GetViewModel<InstrumentToyViewModel>();

                    // If either view model is missing, the add-in match is not enforced and the
                    // instrument is accepted.
                    if (otherInputInstrumentVm != null && passedInInstrumentVm != null)
                    {
                        //out instruments should be the same add-in
                        if (otherInputInstrumentVm.AddInHelper.ModelId != passedInInstrumentVm.AddInHelper.ModelId)
                        {
                            return false;
                        }
                    }

                    return true;
                } 
            }

            return false;
        }
    }
}
