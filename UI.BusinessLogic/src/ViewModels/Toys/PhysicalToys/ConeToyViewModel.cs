/*
 * Presents a measured cone to the property panel through attributed properties whose group,
 * priority and template decide where each appears. Most properties delegate to shared base-class
 * helpers. The direction bindable and the apex angle are built on first access and then cached in
 * fields. An apex angle edit becomes a command that sets IncludedAngle on the cone geometry, and
 * reading the angle yields null while the toy is invalid.
 */
using System;
using System.Runtime.Serialization;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Interfaces;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    /// <summary>
    /// View model for a measured cone: dimension display, transform, direction, length, apex angle
    /// and projected angles.
    /// </summary>
    [Serializable]
    public class ConeToyViewModel : PhysicalToyViewModel<ConeToy>
    {
        /// <summary>
        /// Built on first access by DirectionBindable and reused afterwards.
        /// </summary>
        private DirectionBindable _directionBindable;
        /// <summary>
        /// Built on first access by ApexAngle; its OnUserChanged lambda reads this field's
        /// BuildingValue when an edit is made, after the field has been assigned.
        /// </summary>
        private AngleValue _apexAngle;

        /// <summary>
        /// The cone keeps no state of its own to serialize; the base class handles everything.
        /// </summary>
        protected ConeToyViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

         /// <summary>
         /// Adds nothing beyond the base, matching the serialization constructor, which reads
         /// nothing extra.
         /// </summary>
         public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public ConeToyViewModel(ConeToy toy, IFacade facade)
            : base(toy, facade)
        {
        }

        public override string IconResource => "ConeIcon";

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, Intersectable = true, Order = 20,
            PreferedTemplate = "BoolEntryLabelLeft")]
        public BoolValue ShowDimensions => GetShowDimensionsDisplayProperty();

        /// <summary>
        /// ShowDimensions is passed as a delegate, so the current flag is read on each evaluation
        /// rather than once at creation.
        /// </summary>
        [Property(Group.None, true, 21, null, CompositeGroup.DimensionLabelSize, false)]
        public LengthIterator DimensionLabelSizeValue =>
            GetDimensionLabelSizeValue(() => Toy.ShowDimensions);

        [Property(Group.None, true, 21, null, CompositeGroup.DimensionLabelSize, false)]
        public BoolValue DimensionLabelSizeDefaultValue => GetDimensionLabelSizeDefaultValue();

        [Property(Group.Geometry, true, 5, "ToyTransformTemplate", CompositeGroup.None, false)]
        public TransformValue Transform => GetTransformDisplayProperty();

        /// <summary>
        /// The panel view model is passed as a delegate, so it is looked up when the bindable needs
        /// it, not when it is built.
        /// </summary>
        [Composite(CompositeGroup.Direction, null, 7, true)]
        [Drillable(Group.Geometry)]
        public DirectionBindable DirectionBindable =>
            _directionBindable ?? (_directionBindable = new DirectionBindable(Facade, this, () => Facade.PropertyPanelViewModel));
        
        [Property(Group.Geometry, true, 10, "TextEntryLabelLeft", CompositeGroup.None, false)]
        public LengthValue Length => GetLengthDisplayProperty();

        [Property(Group.Geometry, true, 20, "TextEntryLabelLeft", CompositeGroup.None, false)]
        public AngleValue ApexAngle
        {
            get
            {
                // DataSource checks Toy.Valid before reading ConeGeom, so an invalid cone shows no
                // value. An edit builds a command that sets IncludedAngle on the cone geometry to
                // the value being entered, passing Toy as well.
                if (_apexAngle == null)
                {
                    // Editable only when the cone is not computed, which is the last constructor
                    // argument passed as Toy.IsComputed. That value is read once, when the
                    // property is first created.
                    _apexAngle = new AngleValue(() => Facade, () => Strings.Apex_Angle, DisplayPropertyTooltip.None, Toy.IsComputed)
                    {
                        OnUserChanged =
                            () => new SetPropertyOrFieldCommand(Facade, Toy.ConeGeom, nameof(GARSALIA.Geometry.Cone.IncludedAngle),
                                _apexAngle.BuildingValue, Toy),
                        DataSource =
                            () => Toy.Valid ? Toy.ConeGeom.IncludedAngle : (double?)null
                    };
                }
                return _apexAngle;
            }
        }

        [Property(Group.Geometry_ProjectedAngles, true, 5, "ToyProjectedAnglesTemplate", CompositeGroup.None,
            false)]
        public ProjectedAnglesValue ProjectedAngles => GetProjectedAnglesDisplayProperty();

        /// <summary>
        /// Built on first access with the cone callout template and reused for later calls.
        /// </summary>
        public override ICalloutInformation CalloutInfo => _calloutInfo ?? (_calloutInfo = new PhysicalToyCalloutInformation(Toy, "CalloutCone"));

    }
}
