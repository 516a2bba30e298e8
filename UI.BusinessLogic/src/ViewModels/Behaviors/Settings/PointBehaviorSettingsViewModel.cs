/*
 * Holds a measured point's guidance settings as four plain properties, carries them through
 * serialization by name, and shows them as four lazily built display values. Each display value
 * reads its property through DataSource and answers an edit with a command rather than setting the
 * property itself. Guidance on/off and the envelope radius go through their own commands for the
 * toy. The auto-trigger and restrict flags go through a generic property command, and those two
 * plus the radius are visible only while guidance is enabled.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using UI.BusinessLogic.Helpers;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Behaviors.Settings
{
    /// <summary>
    /// Settings of a measured point: guidance toward the nominal (on/off and the envelope radius
    /// inside which a measurement is accepted) and whether a measurement is taken by itself once
    /// the probe is inside the envelope, and whether measurements outside it are rejected.
    /// </summary>
    [Serializable]
    public class PointBehaviorSettingsViewModel : GeometryBehaviorSettingsViewModel<PointBehavior>
    {
        /// <summary>
        /// Display values are built on first read and cached. They are not serialized, so a
        /// deserialized instance builds new ones on first read.
        /// </summary>
        private BoolValue _guidanceEnabledDisplay;
        private LengthValue _guidanceValueDisplay;
        private BoolValue _autoTriggerDisplay;
        private BoolValue _restrictToGuideDisplay;

        protected PointBehaviorSettingsViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // The keys are the property names, the same ones GetObjectData writes, so renaming a
            // property changes the key that is looked up.
            info.GetValue(nameof(GuidanceEnabled), out bool enabled);
            info.GetValue(nameof(GuidanceValue), out double value);
            info.GetValue(nameof(AutoTriggerMeasurementEnabled), out bool autoTrigger);
            info.GetValue(nameof(RestrictToGuideEnabled), out bool restrict);
            RestrictToGuideEnabled = restrict;
            GuidanceEnabled = enabled;
            GuidanceValue = value;
            AutoTriggerMeasurementEnabled = autoTrigger;
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base writes its values first, so the stream holds both the base data and these
            // four entries.
            base.GetObjectData(info, context);
            info.AddValue(nameof(GuidanceEnabled), GuidanceEnabled);
            info.AddValue(nameof(GuidanceValue), GuidanceValue);
            info.AddValue(nameof(AutoTriggerMeasurementEnabled), AutoTriggerMeasurementEnabled);
            info.AddValue(nameof(RestrictToGuideEnabled), RestrictToGuideEnabled);
        }

        /// <summary>
        /// A new instance starts with guidance off, a radius of 0 and both flags false.
        /// </summary>
        public PointBehaviorSettingsViewModel(IFacade facade, Construction toy, PointBehavior beh) : base(facade, toy, beh)
        {
        }

        public bool GuidanceEnabled { get; set; }

        /// <summary>Radius of the guidance envelope, in building units.</summary>
        public double GuidanceValue { get; set; }

        public bool AutoTriggerMeasurementEnabled { get; set; }

        /// <summary>Measurements taken outside the envelope are rejected.</summary>
        public bool RestrictToGuideEnabled { get; set; }

        /// <summary>
        /// Toggling builds a SetGuidanceEnabledCommand for this toy; GuidanceEnabled changes only
        /// through that command.
        /// </summary>
        [Property(Group.Inputs, true, 40, "BoolEntryLabelLeft")]
        public BoolValue GuidanceEnabledDisplay => _guidanceEnabledDisplay ?? (_guidanceEnabledDisplay =
            new BoolValue(() => Strings.ToggleGuidance)
            {
                DataSource = () => GuidanceEnabled,
                CommandWhenChanged = value => new SetGuidanceEnabledCommand(_facade, Toy.Yield(), value)
            });

        /// <summary>
        /// MinValue 0 keeps the entered radius non-negative. The field is hidden while guidance is
        /// off, but the stored radius is kept.
        /// </summary>
        [Property(Group.Inputs, true, 41, "TextEntryLabelLeft")]
        public LengthValue GuidanceValueDisplay => _guidanceValueDisplay ?? (_guidanceValueDisplay =
            new LengthValue(() => _facade, () => Strings.SetGuidanceEnvelope, DisplayPropertyTooltip.None)
            {
                MinValue = 0,
                VisibilityCheck = () => GuidanceEnabled,
                DataSource = () => GuidanceValue,
                CommandWhenChanged = value => new SetGuidanceEnvelopeCommand(_facade, Toy.Yield(), value)
            });

        /// <summary>
        /// The command gets the property found by name on this object and a function that reaches a
        /// toy view model's construction behaviour settings. For a toy view model that is not a
        /// GeometryConstructionToyViewModel, that function yields null.
        /// </summary>
        [Property(Group.Inputs, true, 42, "BoolEntryLabelLeft")]
        public BoolValue AutoTriggerMeasurementDisplay => _autoTriggerDisplay ?? (_autoTriggerDisplay =
            new BoolValue(() => Strings.Auto_Trigger_Measurement)
            {
                DataSource = () => AutoTriggerMeasurementEnabled,
                VisibilityCheck = () => GuidanceEnabled,
                CommandWhenChanged = value => new SetViewModelPropertyCommand(_facade, this.GetPropOrField(nameof(AutoTriggerMeasurementEnabled)), Toy, tvm => (tvm as GeometryConstructionToyViewModel)?.ConstructionBehaviorViewModel?.Settings, value)
            });

        /// <summary>
        /// Same path as the auto-trigger flag. Turning guidance off hides this flag without
        /// clearing it.
        /// </summary>
        [Property(Group.Inputs, true, 43, "BoolEntryLabelLeft")]
        public BoolValue RestrictToGuideDisplay => _restrictToGuideDisplay ?? (_restrictToGuideDisplay =
            new BoolValue(() => Strings.Restrict_measurements_to_guidance_envelope)
            {
                DataSource = () => RestrictToGuideEnabled,
                VisibilityCheck = () => GuidanceEnabled,
                CommandWhenChanged = value => new SetViewModelPropertyCommand(_facade, this.GetPropOrField(nameof(RestrictToGuideEnabled)), Toy, tvm => (tvm as GeometryConstructionToyViewModel)?.ConstructionBehaviorViewModel?.Settings, value)
            });
    }
}
