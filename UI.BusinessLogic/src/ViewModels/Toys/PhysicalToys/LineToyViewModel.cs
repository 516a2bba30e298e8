/*
 * Exposes a line toy to the property panel, with each entry built by a base helper or created
 * lazily and tagged with mapping attributes that set its group, priority and template. The
 * draw-direction flag is kept in this view model's own field and saved next to the base state. It
 * is shown through a BoolValue, and a user edit becomes a SetDrawDirectionCommand for this one
 * toy. The geometry entries and the callout info are read through base helpers or cached fields.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using GARSALIA.Geometry;
using GARSALIA.GraphicsPanes;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.BusinessLogic.Commands.Base;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    /// <summary>
    /// Serializable, so restoring needs the protected constructor below and GetObjectData to use
    /// the same keys.
    /// </summary>
    [Serializable]
    public class LineToyViewModel : PhysicalToyViewModel<LineToy>, IDirectionalToyViewModel
    {
        #region SERIALIZATION
        /// <summary>
        /// The formatter uses this constructor; the base restores the inherited state before the
        /// flag is read.
        /// </summary>
        protected LineToyViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // The return value is ignored, so a stream without this key leaves direction drawing
            // off.
            info.GetValue("_drawDirection", out _drawDirection);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base stores the inherited state, so this class adds only its own key.
            base.GetObjectData(info, context);
            // The key keeps the field's name; it has to match the read in the serialization
            // constructor.
            info.AddValue("_drawDirection", _drawDirection);
        }

        #endregion

        public LineToyViewModel(LineToy toy, IFacade facade) 
            : base(toy, facade) { }

        public override string IconResource => "LineIcon";

        private bool _drawDirection;
        /// <summary>
        /// The setter does not redraw; callers that change it must refresh graphics themselves.
        /// </summary>
        public bool DrawDirection { get => _drawDirection; set => _drawDirection = value; }

        #region Dimensions and Direction Display

        #region Show Dimensions
        /// <summary>
        /// Intersectable lets this entry appear when several lines are selected together; Order
        /// places it before draw direction (20 before 30).
        /// </summary>
        [Mapping.Property(Mapping.Group.None, true, Mapping.MappingConstants.DefaultPriority, null, Mapping.CompositeGroup.None, false, Intersectable = true, Order = 20, PreferedTemplate = Mapping.PropertyTemplate.BoolEntryLabelLeft)]
        public virtual BoolValue ShowDimensions => GetShowDimensionsDisplayProperty();
        #endregion

        #region DimensionLabel
        /// <summary>
        /// Both label-size entries share priority 21 and the DimensionLabelSize composite group, so
        /// they appear as one entry; the size entry depends on Toy.ShowDimensions, and it is
        /// virtual so a subclass can use another flag.
        /// </summary>
        [Mapping.Property(Mapping.Group.None, true, 21, null, Mapping.CompositeGroup.DimensionLabelSize, false)]
        public virtual LengthIterator DimensionLabelSizeValue => GetDimensionLabelSizeValue( () => Toy.ShowDimensions);

        [Mapping.Property(Mapping.Group.None, true, 21, null, Mapping.CompositeGroup.DimensionLabelSize, false)]
        public virtual BoolValue DimensionLabelSizeDefaultValue => GetDimensionLabelSizeDefaultValue();
        #endregion

        #region Draw Direction Display
        private BoolValue _drawDirectionDisplay;

        [Mapping.Property(Mapping.Group.None, true, Mapping.MappingConstants.DefaultPriority, null, Mapping.CompositeGroup.None, false, Intersectable = true, Order = 30, PreferedTemplate = Mapping.PropertyTemplate.BoolEntryLabelLeft)]
        public virtual BoolValue DrawDirectionDisplay
        {
            get
            {
                // The panel binds to a single instance, so it is created on first read and reused
                // after that.
                if (_drawDirectionDisplay == null)
                {
                    // DataSource reads the field on every refresh. The command lambda refers to
                    // _drawDirectionDisplay, which works because the lambda runs only on a user
                    // change, after the field has been assigned.
                    _drawDirectionDisplay = new BoolValue(() => UI.Localization.Strings.DrawDirection, DisplayPropertyTooltip.None)
                    {
                        DataSource = () => _drawDirection,
                        OnUserChanged = () => new SetDrawDirectionCommand(Facade, Toy.YieldList<LineToy>(), _drawDirectionDisplay.BuildingValue)
                    };
                }
                return _drawDirectionDisplay;
            }
        }
        #endregion

        #endregion
        #region Geometry
        /// <summary>
        /// Priority 5 puts the transform first in the Geometry group, ahead of the direction
        /// composite at 7.
        /// </summary>
        [Mapping.Property(Mapping.Group.Geometry, true, 5, Mapping.PropertyTemplate.ToyTransformTemplate, Mapping.CompositeGroup.None, false)]
        public TransformValue Transform => GetTransformDisplayProperty(true);

        /// <summary>
        /// It is created on first read; the panel view model is passed as a function, so it is
        /// looked up when it is needed and not at construction.
        /// </summary>
        private DirectionBindable _directionBindable;
        [Mapping.Drillable(Mapping.Group.Geometry)]
        [Mapping.Composite(Mapping.CompositeGroup.Direction, null, 7, true)]
        public DirectionBindable DirectionBindable => _directionBindable ?? (_directionBindable = new DirectionBindable(Facade, this, () => Facade.PropertyPanelViewModel));

        /// <summary>
        /// Priorities 20, 30 and 40 order length, begin and end within Geometry.
        /// </summary>
        [Mapping.Property(Mapping.Group.Geometry, true, 20, Mapping.PropertyTemplate.TextEntryLabelLeft, Mapping.CompositeGroup.None, false)]
        public LengthValue Length => GetLengthDisplayProperty();

        [Mapping.Property(Mapping.Group.Geometry, true, 30, Mapping.PropertyTemplate.ToyCoordinateTemplate, Mapping.CompositeGroup.None, false)]
        public CoordinateValue BeginCoordinate => GetBeginCoordinateDisplayProperty();

        [Mapping.Property(Mapping.Group.Geometry, true, 40, Mapping.PropertyTemplate.ToyCoordinateTemplate, Mapping.CompositeGroup.None, false)]
        public CoordinateValue EndCoordinate => GetEndCoordinateDisplayProperty();

        [Mapping.Property(Mapping.Group.Geometry_ProjectedAngles, true, 10, Mapping.PropertyTemplate.ToyProjectedAnglesTemplate, Mapping.CompositeGroup.None, false)]
        public ProjectedAnglesValue ProjectedAngles => GetProjectedAnglesDisplayProperty();

        /// <summary>
        /// The inherited _calloutInfo is created once with the "CalloutLine" template and reused.
        /// </summary>
        public override ICalloutInformation CalloutInfo => _calloutInfo ?? (_calloutInfo = new PhysicalToyCalloutInformation(Toy, "CalloutLine"));
        #endregion

    }
}
