/*
 * A play step that, when played, builds a command setting the picked item's ActivelyComputed flag
 * according to the chosen freeze or thaw option. The picked item is stored as the toy's data
 * through a two-step prompt workflow that selects an item and then replaces the data. The option
 * lives in a private field that the dropdown reads directly and changes only through a command.
 * The field is serialized under its own key next to the base data.
 */
namespace UI.BusinessLogic.ViewModels.Toys.PlayToys
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    using GARSALIA.Data.Framework;
    using GARSALIA.Data.Metrology;
    using GARSALIA.Data.Metrology.Play_Toys;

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

    /// <summary>
    /// Scripted step that freezes or thaws a computable item by setting its ActivelyComputed flag.
    /// </summary>
    [Serializable]
    public class PlayFrozenStateViewModel : PlayToyWithDataViewModel<PlayFrozenState>
    {
        private PromptToggleButtonValue _pickComputable;

        /// <summary>
        /// Only the Thaw value makes Play set ActivelyComputed to true; any other value sets it to
        /// false.
        /// </summary>
        private FreezeOrThawOption _freezeOrThaw;

        protected PlayFrozenStateViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The serialization key "FreezeOrThaw" differs from the field name; it must stay
            // identical in both places.
            info.GetValue("FreezeOrThaw", out _freezeOrThaw);
        }

        [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // SerializationInfo entries are looked up by key, so writing this before the base data
            // does not affect how the constructor reads it back.
            info.AddValue("FreezeOrThaw", _freezeOrThaw);
            base.GetObjectData(info, context);
        }


        /// <summary>
        /// A new step keeps the enum's default value in _freezeOrThaw until the user picks an
        /// option.
        /// </summary>
        public PlayFrozenStateViewModel(PlayFrozenState target, IFacade facade) : base(target, facade)
        {
        }

        protected override Func<ICommandBase> Play => () =>
        {
            // Items not implementing IFreezable, and an empty pick, make the step a no-op.
            var target = Toy.GetData() as IFreezable;
            // Example: with Thaw chosen, the command sets ActivelyComputed to true, so the item is
            // computed again. The last argument is null when the freezable item is not a Toy.
            return target == null ? null : 
                new SetPropertyOrFieldCommand(Facade,
                target, 
                nameof(IFreezable.ActivelyComputed), 
                _freezeOrThaw == FreezeOrThawOption.Thaw, // thaw = activelyComputed
                target as Toy);
        };

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, PreferedTemplate = "CapsuleToggleLabelLeft", Order = 15)]
        public PromptToggleButtonValue PickComputable
        {
            get
            {
                // The button is built once and cached, so later reads return the same instance.
                if(_pickComputable == null)
                {
                    // The caption lambdas run each time they are read, so the label shows the new
                    // name once the replace step has changed the toy's data.
                    _pickComputable = new PromptToggleButtonValue(
                        () => Facade?.PromptingManager,
                        () => Strings.Target,
                        () => Toy.GetData()?.Name ?? Strings.Pick,
                        DisplayPropertyTooltip.None,
                        HorizontalAlignment.Center)
                    {
                        Workflow = () =>
                        {
                            var steps = new List<IPromptStep>();
                            // The holder is typed to MetrologyBuildingToy, but the selection step
                            // limits the choice to freezable items.
                            var pickHolder = new ToyHolder<MetrologyBuildingToy>();
                            // This selection step must come first, because it fills pickHolder,
                            // which the next step reads.
                            steps.Add(new SelectIFreezableStep(pickHolder, Strings.Select_the_item_to_freeze_or_thaw));
                            // This step copies the held item into the play toy's data, which Play
                            // and the caption then read.
                            steps.Add(new ReplacePlayToyDataStep<PlayFrozenState, MetrologyBuildingToy>(Toy, pickHolder));
                            return new PromptWorkflow(Facade, steps, () => Strings.Set_Computable_for_Action);
                        }
                    };
                }

                return _pickComputable;
            }
        }

        private static IEnumerable<FreezeOrThawOption> FreezeOrThawOptions
        {
            get
            {
                // Every enum member becomes a dropdown entry.
                return System.Enum.GetValues(typeof(FreezeOrThawOption)).Cast<FreezeOrThawOption>();
            }
        }

        private SelectableValue<FreezeOrThawOption> _freezeOrThawDisplay;

        [Property(Group.None, true, 30, "SelectableValueLabelLeft", CompositeGroup.None)]
        public SelectableValue<FreezeOrThawOption> FreezeOrThawDisplay
        {
            get
            {
                if(_freezeOrThawDisplay == null)
                {
                    // The current-value lambda reads the field itself, so the dropdown shows
                    // whatever value the command has written.
                    _freezeOrThawDisplay = new SelectableValue<FreezeOrThawOption>(false,
                        () => FreezeOrThawOptions,
                        () => _freezeOrThaw,
                        () => Strings.Action);
                    // The command targets the private field by its name string, so renaming
                    // _freezeOrThaw breaks this silently.
                    _freezeOrThawDisplay.OnUserChanged = () => new SetViewModelPropertyCommand(
                        Facade,
                        this.GetPropOrField("_freezeOrThaw"),
                        Toy,
                        (toyVm) => toyVm,
                        _freezeOrThawDisplay.CurrentSelection);
                    // Each option's label is the translated localization key of its enum value.
                    _freezeOrThawDisplay.NamerFunc = enumOption => EnumHelper.GetLocalizationKey(enumOption).Translate();
                }

                return _freezeOrThawDisplay;
            }
        }

    }
}
