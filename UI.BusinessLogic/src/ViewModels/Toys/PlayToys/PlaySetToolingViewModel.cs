/*
 * Keeps a single tooling definition for a PlaySetTooling toy and sends it in a tooling command
 * when the toy plays. The definition is created lazily with a pin-nest default and is the only
 * value this class adds to serialization. The bindable exposed to the UI and the command built in
 * Play both receive this same instance by reference.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using JetBrains.Annotations;
using GARSALIA.Data.Metrology.Play_Toys;
using GARSALIA.Graphics;
using GARSALIA.Instruments;
using GARSALIA.WorkSpace;
using UI.BusinessLogic.Bindables.Instruments;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings.SettingsModels;

namespace UI.BusinessLogic.ViewModels.Toys.PlayToys
{
    [Serializable]
    public class PlaySetToolingViewModel : PlayToyWithSingleInstrumentViewModelBase<PlaySetTooling>
    {
        #region Fields

        private ToolingDefinition _toolingDefinition;
        private ToolingDefinitionBindable _toolingDefinitionBindable;

        #endregion

        #region Constructors

        protected PlaySetToolingViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Reads the value written under the same nameof key in GetObjectData; if it comes back
            // null, the ToolingDefinition getter creates the default again.
            info.GetValue(nameof(ToolingDefinition), out _toolingDefinition);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(ToolingDefinition), _toolingDefinition);
            base.GetObjectData(info, context);
        }

        #endregion

        #region Methods

        /// <summary>
        /// Goes through the ToolingDefinition property rather than the field, so a default
        /// definition is created if none exists yet.
        /// </summary>
        protected override Func<ICommandBase> Play => () =>
            new SetPlayToolingCommand(Facade, Toy.GetData(), ToolingDefinition);

        #endregion

        #region Props

        [UsedImplicitly]
        public PlaySetToolingViewModel(PlaySetTooling toy, IFacade facade) : base(toy, facade)
        {
        }

        /// <summary>
        /// Created once on first read; its probe radius comes from the first static radius option,
        /// the same list PlaySetProbeViewModel takes its default radius from.
        /// </summary>
        public ToolingDefinition ToolingDefinition => _toolingDefinition ??
                                                    (_toolingDefinition = new ToolingDefinition()
                                                        {
                                                            ToolingDefinitionType = new PinNestToolingType(0.125, 1),
                                                            ForProbeRadius = RadiusWithUnits.StaticRadiusOptions
                                                                .First()
                                                                .Radius
                                                        });

        /// <summary>
        /// Built from the ToolingDefinition property, so it wraps the instance Play sends;
        /// GetObjectData does not write it, so after deserialization it is built again on first
        /// access.
        /// </summary>
        [Property(Group.None, false, MappingConstants.DefaultPriority, PreferedTemplate = "PlaySetToolingTemplate")]
        public ToolingDefinitionBindable ToolingDefinitionBindable => _toolingDefinitionBindable ??
                                                                    (_toolingDefinitionBindable =
                                                                        new ToolingDefinitionBindable(Facade,
                                                                            ToolingDefinition, Toy.GetData()));

        protected override string PickInstrumentStepLabel => Strings.Select_the_Target_Instrument;

        #endregion
    }
}
