/*
 * Presents a torus toy's geometry in the property panel through display values that are created on
 * first access and cached in backing fields. The radius and diameter entries for each circle read
 * and write the same radius field of the torus geometry: diameters show twice the stored radius,
 * and user input in a diameter entry is halved before a SetPropertyOrFieldCommand is built. When
 * the toy is not valid, every size entry reads as null. Transform, projected angles, dimension
 * display and label size come from base helpers, and callout information is cached once.
 */
using System;
using System.Runtime.Serialization;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using UI.Localization;
using Strings = UI.Localization.Strings;
using static UI.BusinessLogic.DisplayProperties.DisplayPropertyTooltip;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    /// <summary>
    /// Base for ViewModel that represents a <see cref="TorusToy"/>
    /// </summary>
    [Serializable]
    public class TorusToyViewModel : PhysicalToyViewModel<TorusToy>
    {
        #region Backing Fields
        /// <summary>
        /// Built on the first read of DirectionBindable and reused afterwards.
        /// </summary>
        private DirectionBindable _directionBindable;
        /// <summary>
        /// These size values stay null until their property is first read. GetObjectData writes
        /// none of them, so after deserialization they start null again and are rebuilt on the next
        /// read.
        /// </summary>
        private LengthValue          _minorRadius;
        private LengthValue          _minorDiameter;
        private LengthValue          _majorRadius;
        private LengthValue          _majorDiameter;
        #endregion

        #region Constructors

        /// <summary>
        /// Adds no state of its own; everything is restored by the base.
        /// </summary>
        protected TorusToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public TorusToyViewModel(TorusToy toy, IFacade facade) : base(toy, facade)
        {
        }

        #endregion

        #region Properties

        #region ToyPanelXaml

        public override string IconResource => "TorusIcon";

        /// <summary>
        /// Supplied by a base helper on every read; no field caches it here.
        /// </summary>
        [Property(Group.Geometry, true, 5, "ToyTransformTemplate")]
        public TransformValue Transform => GetTransformDisplayProperty();
        /// <summary>
        /// Bindable property to edit Direction property of the Torus.
        /// </summary>
        /// <value>
        /// Returns the DirectionBindable property, creating a new instance if the property is null.
        /// </value>
        /// <seealso cref="DisplayModel"/>
        [Composite(CompositeGroup.Direction)]
        [Drillable(Group.Geometry)]
        public DirectionBindable DirectionBindable => _directionBindable ?? (_directionBindable = new DirectionBindable(Facade, this, () => Facade.PropertyPanelViewModel));

        /// <summary>
        /// Editing builds a command that sets Torus.MinorRadius on TorusGeom to the entered
        /// BuildingValue, with Toy passed along. Display reads the geometry directly, or null while
        /// Toy.Valid is false.
        /// </summary>
        [Property(Group.Geometry, true, 10, Composite = CompositeGroup.ToyMajorMinorRadiusDiameter)]
        public LengthValue MinorRadius =>
            _minorRadius ?? (_minorRadius = new LengthValue(() => Facade, () => Strings.Minor_Radius, None, Toy.IsComputed)
            {
                OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy.TorusGeom, nameof(GARSALIA.Geometry.Torus.MinorRadius), _minorRadius.BuildingValue, Toy),
                DataSource = () => !Toy.Valid ? (double?)null : Toy.TorusGeom.MinorRadius
            });

        /// <summary>
        /// Example: a stored minor radius of 3 shows as 6; entering 10 builds a command that sets
        /// MinorRadius to 5. Because both minor entries target one field, editing either changes
        /// what the other shows.
        /// </summary>
        [Property(Group.Geometry, true, 10, Composite = CompositeGroup.ToyMajorMinorRadiusDiameter)]
        public LengthValue MinorDiameter =>
            _minorDiameter ?? (_minorDiameter = new LengthValue(() => Facade, () => Strings.Minor_Diameter, None, Toy.IsComputed)
            {
                DataSource = () => !Toy.Valid ? (double?)null : Toy.TorusGeom.MinorRadius * 2,
                OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy.TorusGeom, nameof(GARSALIA.Geometry.Torus.MinorRadius), _minorDiameter.BuildingValue / 2, Toy)
            });

        /// <summary>
        /// Same pattern as the minor radius, at priority 20 and targeting MajorRadius.
        /// </summary>
        [Property(Group.Geometry, true, 20, Composite = CompositeGroup.ToyMajorMinorRadiusDiameter)]
        public LengthValue MajorRadius =>
            _majorRadius ?? (_majorRadius = new LengthValue(() => Facade, () => Strings.Major_Radius, None, Toy.IsComputed)
            {
                OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy.TorusGeom, nameof(GARSALIA.Geometry.Torus.MajorRadius), _majorRadius.BuildingValue, Toy),
                DataSource = () => !Toy.Valid ? (double?)null : Toy.TorusGeom.MajorRadius
            });

        /// <summary>
        /// Example: a stored major radius of 12 shows as 24; entering 30 writes 15 to MajorRadius.
        /// </summary>
        [Property(Group.Geometry, true, 20, Composite = CompositeGroup.ToyMajorMinorRadiusDiameter)]
        public LengthValue MajorDiameter =>
            _majorDiameter ?? (_majorDiameter = new LengthValue(() => Facade, () => Strings.Major_Diameter, None, Toy.IsComputed)
            {
                DataSource = () => !Toy.Valid ? (double?)null : Toy.TorusGeom.MajorRadius * 2,
                OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy.TorusGeom, nameof(GARSALIA.Geometry.Torus.MajorRadius), _majorDiameter.BuildingValue / 2, Toy)
            });

        /// <summary>
        /// Supplied by a base helper, in the projected-angles group rather than geometry.
        /// </summary>
        [Property(Group.Geometry_ProjectedAngles, true, 5, "ToyProjectedAnglesTemplate")]
        public ProjectedAnglesValue ProjectedAngles => GetProjectedAnglesDisplayProperty();

        [Property(Group.None, true, MappingConstants.DefaultPriority, Intersectable = true, Order = 20, PreferedTemplate = "BoolEntryLabelLeft")]
        public BoolValue ShowDimensions => GetShowDimensionsDisplayProperty();

        /// <summary>
        /// The delegate reads Toy.ShowDimensions each time it is called, so the iterator follows
        /// the current toggle rather than a value captured at creation.
        /// </summary>
        [Property(Group.None, true, 21, null, CompositeGroup.DimensionLabelSize)]
        public LengthIterator DimensionLabelSizeValue => GetDimensionLabelSizeValue(() => Toy.ShowDimensions);

        [Property(Group.None, true, 21, null, CompositeGroup.DimensionLabelSize)]
        public BoolValue DimensionLabelSizeDefaultValue => GetDimensionLabelSizeDefaultValue();

        #endregion

        /// <summary>
        /// Created once with the "CalloutTorus" key and kept in the inherited _calloutInfo field.
        /// </summary>
        public override ICalloutInformation CalloutInfo => _calloutInfo ?? (_calloutInfo = new PhysicalToyCalloutInformation(Toy, "CalloutTorus"));

        #endregion
    }
}
