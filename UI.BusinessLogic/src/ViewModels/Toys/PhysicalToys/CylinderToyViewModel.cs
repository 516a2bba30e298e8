/*
 * Builds the view model for a cylinder, exposing its geometry, dimension labels, direction and
 * draw-direction flag as property-panel entries, most of them produced by base-class helpers. The
 * draw-direction flag is the only state it serializes itself, stored under the field's own name,
 * and it is changed through a command rather than set directly by the panel.
 */
using System;
using System.Runtime.Serialization;
using GARSALIA.Core;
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
using DisplayPropertyTooltip = UI.BusinessLogic.DisplayProperties.DisplayPropertyTooltip;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    [Serializable]
    public class CylinderToyViewModel : PhysicalToyViewModel<CylinderToy>, IDirectionalToyViewModel
    {
        /// <summary>
        /// Persisted flag read by the panel entry below and written by the public property or by
        /// the command.
        /// </summary>
        bool _drawDirection;

        BoolValue _drawDirectionDisplay;
        DirectionBindable _directionBindable;

        /// <summary>
        /// The bool result of the read is not checked here, unlike the cloud view model which falls
        /// back to a default.
        /// </summary>
        protected CylinderToyViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The key is the field name via nameof, so renaming the field changes the key and
            // older saved data would no longer match it.
            info.GetValue(nameof(_drawDirection), out _drawDirection);
        }

         public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(_drawDirection), _drawDirection);
        }

        public CylinderToyViewModel(CylinderToy toy, IFacade facade) : base(toy, facade)
        {
        }

        public override string IconResource => "CylinderIcon";

        /// <summary>
        /// Plain accessor with no change notification; panel updates rely on the BoolValue's data
        /// source.
        /// </summary>
        public bool DrawDirection
        {
            get { return _drawDirection; }
            set
            {
                _drawDirection = value;
            }
        }

        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, Intersectable = true, Order = 20,
            PreferedTemplate = "BoolEntryLabelLeft")]
        public BoolValue ShowDimensions => GetShowDimensionsDisplayProperty();

        /// <summary>
        /// Label size is passed a delegate reading the toy's ShowDimensions, so it tracks that flag
        /// each time it is evaluated.
        /// </summary>
        [Property(Group.None, true, 21, null, CompositeGroup.DimensionLabelSize, false)]
        public LengthIterator DimensionLabelSizeValue =>
            GetDimensionLabelSizeValue(() => Toy.ShowDimensions);

        [Property(Group.None, true, 21, null, CompositeGroup.DimensionLabelSize, false)]
        public BoolValue DimensionLabelSizeDefaultValue => GetDimensionLabelSizeDefaultValue();

        /// <summary>
        /// Created once; the displayed value reads the field, and a user change produces a
        /// SetDrawDirectionCommand for a one-item list holding this toy, carrying the value being
        /// built.
        /// </summary>
        [Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, Intersectable = true, Order = 30,
            PreferedTemplate = "BoolEntryLabelLeft")]
        public BoolValue DrawDirectionDisplay
        {
            get
            {
                if (_drawDirectionDisplay == null)
                {
                    _drawDirectionDisplay = new BoolValue(() => Strings.DrawDirection, DisplayPropertyTooltip.None)
                    {
                        DataSource = () => _drawDirection,
                        OnUserChanged = () => new SetDrawDirectionCommand(Facade, IEnumerableExtensions.YieldList(Toy), _drawDirectionDisplay.BuildingValue)
                    };
                }
                return _drawDirectionDisplay;
            }
        }


        [Property(Group.Geometry, true, 5, "ToyTransformTemplate", CompositeGroup.None, false)]
        public TransformValue Transform => GetTransformDisplayProperty();

        /// <summary>
        /// Created once and handed a delegate for the property panel, so the panel is looked up
        /// each time the delegate is called.
        /// </summary>
        [Composite(CompositeGroup.Direction, null, 7, true)]
        [Drillable(Group.Geometry)]
        public DirectionBindable DirectionBindable =>
            _directionBindable ?? (_directionBindable = new DirectionBindable(Facade, this, () => Facade.PropertyPanelViewModel));
        
        /// <summary>
        /// Radius and Diameter share one composite group, so they are shown together as a pair.
        /// </summary>
        [Property(Group.Geometry, true, 15, null, CompositeGroup.None, false,
            Composite = CompositeGroup.ToyRadiusDiameter)]
        public LengthValue Radius => GetRadiusDisplayProperty();

        [Property(Group.Geometry, true, 20, null, CompositeGroup.None, false,
            Composite = CompositeGroup.ToyRadiusDiameter)]
        public LengthValue Diameter => GetDiameterDisplayProperty();

        [Property(Group.Geometry, true, 25, "TextEntryLabelLeft", CompositeGroup.None, false)]
        public LengthValue Length => GetLengthDisplayProperty();

        [Property(Group.Geometry, true, 30, "ToyCoordinateTemplate", CompositeGroup.None, false)]
        public CoordinateValue BeginCoordinate => GetBeginCoordinateDisplayProperty();

        [Property(Group.Geometry, true, 35, "ToyCoordinateTemplate", CompositeGroup.None, false)]
        public CoordinateValue EndCoordinate => GetEndCoordinateDisplayProperty();

        [Property(Group.Geometry_ProjectedAngles, true, 5, "ToyProjectedAnglesTemplate", CompositeGroup.None,
            false)]
        public ProjectedAnglesValue ProjectedAngles => GetProjectedAnglesDisplayProperty();

        /// <summary>
        /// Cached on first access with a fixed cylinder template.
        /// </summary>
        public override ICalloutInformation CalloutInfo => _calloutInfo ?? (_calloutInfo = new PhysicalToyCalloutInformation(Toy, "CalloutCylinder"));
    }
}
