/*
 * Holds a PlaySetProbe toy's chosen target type and radius, and turns them into a probe-setting
 * command when the toy plays. Both choices are offered through lazily built selectable values. A
 * user change does not write the field directly; it returns a SetViewModelPropertyCommand that
 * names the private backing field. Only the two selected values go through the custom
 * serialization. The selectable wrappers are rebuilt on first access and read the restored fields
 * through their getter delegates.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using JetBrains.Annotations;
using GARSALIA.Data.Metrology.Play_Toys;
using GARSALIA.Instruments;
using UI.BusinessLogic.Bindables.Instruments;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;

namespace UI.BusinessLogic.ViewModels.Toys.PlayToys
{
    [Serializable]
    public class PlaySetProbeViewModel : PlayToyWithSingleInstrumentViewModelBase<PlaySetProbe>
    {
        #region Fields

        /// <summary>
        /// Starts at the default value of targetType and changes only through deserialization or
        /// the property command that TargetTypeSelectableValue raises for this field.
        /// </summary>
        private targetType _selectedTargetType;
        private SelectableValue<targetType> _targetTypeSelectableValue;
        private SelectableValue<RadiusWithUnits> _diameterOptions;
        /// <summary>
        /// Defaults to the first static radius option so a new view model has a radius to send; the
        /// deserialization constructor overwrites it with the stored value.
        /// </summary>
        private RadiusWithUnits _selectedRadius = RadiusWithUnits.StaticRadiusOptions.FirstOrDefault();

        public targetType SelectedTargetType => _selectedTargetType;

        public RadiusWithUnits SelectedRadius => _selectedRadius;

        #endregion

        #region Constructors

        protected PlaySetProbeViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The keys come from nameof and must match those in GetObjectData, so renaming either
            // property changes the key and no longer finds data stored under the old name.
            info.GetValue(nameof(SelectedTargetType), out _selectedTargetType);
            info.GetValue(nameof(SelectedRadius), out _selectedRadius);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(SelectedTargetType), _selectedTargetType);
            info.AddValue(nameof(SelectedRadius), _selectedRadius);
            base.GetObjectData(info, context);
        }

        [UsedImplicitly]
        public PlaySetProbeViewModel(PlaySetProbe toy, IFacade facade) : base(toy, facade)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// The lambda reads the fields each time it runs, so the command carries the selection made
        /// by play time, not at construction; only the numeric Radius is passed, without its units
        /// wrapper.
        /// </summary>
        protected override Func<ICommandBase> Play => () => new SetPlayProbeCommand(Facade, Toy.GetData(),
            _selectedTargetType, _selectedRadius.Radius);

        #endregion

        #region Props

        /// <summary>
        /// Built once on first read. The options delegate lists every targetType enum value via
        /// reflection, the selection delegate reads the backing field, and each option is labelled
        /// by translating its localization key. On a user change, it returns a property command
        /// with the toy, a cast back to this view model and the chosen value.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, PreferedTemplate = "SelectableValueLabelLeft", Order = 30)]
        public SelectableValue<targetType> TargetTypeSelectableValue => _targetTypeSelectableValue ??
                                                                      (_targetTypeSelectableValue =
                                                                          new SelectableValue<targetType>(false,
                                                                              () => typeof(targetType)
                                                                                  .GetEnumValues()
                                                                                  .OfType<targetType>()
                                                                                  .ToList(),
                                                                              () => _selectedTargetType,
                                                                              () => Strings.Probe_Reflector)
                                                                          {
                                                                              OnUserChanged = () =>
                                                                                  new SetViewModelPropertyCommand
                                                                                  (Facade,
                                                                                  this.GetPropOrField(nameof(
                                                                                  _selectedTargetType)), Toy,
                                                                                  toyVm =>
                                                                                      toyVm as
                                                                                          PlaySetProbeViewModel,
                                                                                  _targetTypeSelectableValue
                                                                                      .CurrentSelection),
                                                                              NamerFunc = type => type
                                                                                  .GetLocalizationKey().Translate()
                                                                          });

        [Property(Group.None, true, MappingConstants.DefaultPriority, PreferedTemplate = "SelectableValueLabelLeft", Order = 40)]
        public SelectableValue<RadiusWithUnits> DiameterOptions
        {
            get
            {
                if (_diameterOptions == null)
                {
                    // Built from a getter on the backing field, so the shown selection follows the
                    // current radius, including one restored by deserialization.
                    _diameterOptions = RadiusWithUnits.GetDiameterOptions(() => _selectedRadius);
                    // Assigned after creation because the handler refers to _diameterOptions
                    // itself; it reads CurrentSelection only when invoked, as the target-type
                    // selector does.
                    _diameterOptions.OnUserChanged = () => new SetViewModelPropertyCommand(
                        Facade,
                        this.GetPropOrField(
                            nameof(_selectedRadius)), Toy,
                        toyVm =>
                            toyVm as PlaySetProbeViewModel,
                        _diameterOptions.CurrentSelection);
                }

                return _diameterOptions;
            }
        }

        protected override string PickInstrumentStepLabel => Strings.Select_the_Target_Instrument;

        #endregion
    }
}
