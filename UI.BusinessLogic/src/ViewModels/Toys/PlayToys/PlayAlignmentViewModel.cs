/*
 * Builds the view model for a play step that activates or deactivates an alignment. The user picks
 * the alignment through a prompt workflow that stores the choice as the toy's data. The user picks
 * the action through a selectable value, and each change goes through a
 * SetViewModelPropertyCommand that writes the private option field looked up by name. Play turns
 * the current data and option into a SetAlignmentActiveCommand, or yields no command while no
 * alignment has been picked. Only the option is added to serialization here; both display objects
 * stay null after deserializing and are rebuilt on first access.
 */
namespace UI.BusinessLogic.ViewModels.Toys.PlayToys
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    using GARSALIA.Data.Metrology;

    using UI.BusinessLogic.Commands;
    using UI.BusinessLogic.DisplayProperties;
    using UI.BusinessLogic.Helpers;
    using UI.BusinessLogic.Mapping;
    using UI.BusinessLogic.Prompting;
    using UI.Interfaces.Commands.Base;
    using UI.Interfaces.Data;
    using UI.Interfaces.Prompting;
    using UI.Localization;
    using Strings = UI.Localization.Strings;

    [Serializable]
    public class PlayAlignmentViewModel : PlayToyWithDataViewModel<PlayAlignment>
    {
        private PromptToggleButtonValue _pickAlignment;

        /// <summary>
        /// Chosen action, read by Play and by the display getter. Its name is also passed as a
        /// string to GetPropOrField, so a rename must be matched there.
        /// </summary>
        private ActivateOrDeactivateAlignmentOption _activateOrDeactivate;

        protected PlayAlignmentViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Restores the option under the same key that GetObjectData writes, so the two strings
            // must stay identical.
            info.GetValue("_activateOrDeactivate", out _activateOrDeactivate);
        }

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("_activateOrDeactivate", _activateOrDeactivate);
            base.GetObjectData(info, context);
        }

        public PlayAlignmentViewModel(PlayAlignment alignment, IFacade facade) : base(alignment, facade)
        {
        }

        protected override Func<ICommandBase> Play => () =>
        {
            // No command can be built until the pick workflow has stored an alignment as the toy's
            // data.
            if(Toy.GetData() == null)
            {
                return null;
            }

            // The enum is reduced to a bool: true only for Activate, so every other member means
            // deactivate.
            return new SetAlignmentActiveCommand(Facade, Toy.GetData(), _activateOrDeactivate == ActivateOrDeactivateAlignmentOption.Activate);
        };

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, PreferedTemplate = "CapsuleToggleLabelLeft", Order = 15)]
        public PromptToggleButtonValue PickAlignment
        {
            get
            {
                // Created once and cached. Its label lambdas are re-run on each read, so the
                // button shows the picked alignment's name, or Strings.Pick while none is set.
                if(_pickAlignment == null)
                {
                    _pickAlignment = new PromptToggleButtonValue(
                        () => Facade?.PromptingManager,
                        () => Strings.Alignment,
                        () => Toy.GetData()?.Name ?? Strings.Pick,
                        DisplayPropertyTooltip.None,
                        HorizontalAlignment.Center)
                                     {
                                         Workflow = () =>
                                         {
                                             var steps = new List<IPromptStep>();
                                             // The holder is shared by both steps: the select step
                                             // fills it, then the replace step reads it and writes
                                             // the alignment into Toy's data, so the step order
                                             // matters.
                                             var alignmentHolder = new ToyHolder<Alignment>();
                                             steps.Add(new SelectToyStep<Alignment>(alignmentHolder, Strings.SelectTheAlignmentToActivateOrDeactivate));
                                             steps.Add(new ReplacePlayToyDataStep<PlayAlignment, Alignment>(Toy, alignmentHolder));
                                             return new PromptWorkflow(Facade, steps, () => Strings.SetAlignmentForAction);
                                         }
                                     };
                }

                return _pickAlignment;
            }
        }

        private static IEnumerable<ActivateOrDeactivateAlignmentOption> ActivateOrDeactivateOptions
        {
            get
            {
                // Lists every declared member of the enum, ordered by underlying value, as the
                // choices offered in the display.
                return System.Enum.GetValues(typeof(ActivateOrDeactivateAlignmentOption)).Cast<ActivateOrDeactivateAlignmentOption>();
            }
        }

        private SelectableValue<ActivateOrDeactivateAlignmentOption> _activateOrDeactivateDisplay;

        [Property(Group.None, true, 30, "SelectableValueLabelLeft", CompositeGroup.None)]
        public SelectableValue<ActivateOrDeactivateAlignmentOption> ActivateOrDeactivateDisplay
        {
            get
            {
                if(_activateOrDeactivateDisplay == null)
                {
                    _activateOrDeactivateDisplay = new SelectableValue<ActivateOrDeactivateAlignmentOption>(false,
                        () => ActivateOrDeactivateOptions,
                        () => _activateOrDeactivate,
                        () => Strings.Action);
                    // A user change is not written directly. It becomes a command that sets the
                    // field named "_activateOrDeactivate", and the getter lambda above then reads
                    // the new value back for display.
                    _activateOrDeactivateDisplay.OnUserChanged = () => new SetViewModelPropertyCommand(
                        Facade,
                        this.GetPropOrField("_activateOrDeactivate"),
                        Toy,
                        (toyVm) => toyVm,
                        _activateOrDeactivateDisplay.CurrentSelection
                        );
                    // Shows each option by the translation of its localization key rather than its
                    // raw enum name.
                    _activateOrDeactivateDisplay.NamerFunc = type => EnumHelper.GetLocalizationKey(type).Translate();
                }

                return _activateOrDeactivateDisplay;
            }
        }
    }
}
