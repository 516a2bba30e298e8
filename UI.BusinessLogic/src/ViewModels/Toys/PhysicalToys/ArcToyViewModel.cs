/*
 * Exposes an arc toy's geometry and dimension settings to the property panel through attributed
 * properties, each of which yields a display value that reads live from the toy. Transform,
 * radius, diameter and projected angles come from shared base-class helpers. The direction
 * bindable and the span value are built here on first access and cached for the life of the view
 * model. Serialization adds no state of its own. Dimension visibility and label size are virtual,
 * so a derived dimension view model can hide them or redirect them to its own flag.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.Interfaces;
using UI.Interfaces.Commands;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using Point = GARSALIA.Geometry.Point;
using System.Security.Permissions;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    [Serializable]
    public class ArcToyViewModel : PhysicalToyViewModel<ArcToy>
    {
        #region Constructors

        // ReSharper disable once UnusedParameter.Local
        protected ArcToyViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public ArcToyViewModel(ArcToy toy, IFacade facade)
            : base(toy, facade)
        {
        }

        #endregion Constructors

        public override string IconResource => "ArcIcon";

        [Property(Group.Geometry, order: 0, template: "ToyTransformTemplate")]
        public TransformValue Transform => GetTransformDisplayProperty(true);

        private DirectionBindable _directionBindable;

        [Drillable(Group.Geometry)]
        [Composite(CompositeGroup.Direction, order: 70)]
        public DirectionBindable DirectionBindable
        {
            get
            {
                // ReSharper disable once ConvertIfStatementToNullCoalescingExpression
                if (_directionBindable == null)
                {
                    // The panel is passed as a callback rather than a value, so the bindable looks
                    // it up when needed instead of capturing whichever panel existed at
                    // construction.
                    _directionBindable = new DirectionBindable(Facade, this,
                        () => Facade.PropertyPanelViewModel);
                }
                return _directionBindable;
            }
        }

        [Property(Group.Geometry, order: 5, template: "TextEntryLabelLeft")]
        public LengthValue Radius => GetRadiusDisplayProperty();

        [Property(Group.Geometry, order: 10, template: "TextEntryLabelLeft")]
        public LengthValue Diameter => GetDiameterDisplayProperty();

        private AngleValue _span;

        [Property(Group.Geometry, order: 20, template: "TextEntryLabelLeft")]
        public AngleValue Span
        {
            get
            {
                if (_span == null)
                {
                    // Created on first access and reused afterwards. The label is a callback, so
                    // it follows the current localization.
                    _span = new AngleValue(() => Facade, () => Strings.Span);
                    // Yields null while the toy is invalid, so ArcGeom is only read from a valid
                    // toy. SpanDeg gives the angle in degrees.
                    _span.DataSource = () =>
                        Toy.Valid ? Toy.ArcGeom.SpanDeg : (double?)null;
                }
                return _span;
            }
        }

        [Property(Group.Geometry_ProjectedAngles, order: 5, template: "ToyProjectedAnglesTemplate")]
        public ProjectedAnglesValue ProjectedAngles => GetProjectedAnglesDisplayProperty();

        /// <summary>
        /// Virtual so that derived view models can replace it. The angular dimension returns null
        /// here to drop the entry.
        /// </summary>
        [Property(Intersectable = true, Order = 20, PreferedTemplate = "BoolEntryLabelLeft")]
        public virtual BoolValue ShowDimensions => GetShowDimensionsDisplayProperty();

        /// <summary>
        /// The label-size entry is tied to the toy's show-dimensions flag, which is read fresh
        /// through the callback each time.
        /// </summary>
        [Property(order: 21, compositeGroup: CompositeGroup.DimensionLabelSize)]
        public virtual LengthIterator DimensionLabelSizeValue => GetDimensionLabelSizeValue(() => Toy.ShowDimensions);

        [Property(order: 21, compositeGroup: CompositeGroup.DimensionLabelSize)]
        public virtual BoolValue DimensionLabelSizeDefaultValue => GetDimensionLabelSizeDefaultValue();

        public override ICalloutInformation CalloutInfo
        {
            get
            {
                // Created on the first read and cached in the base field. The string names the
                // callout passed to the arc's callout information.
                return _calloutInfo ?? (_calloutInfo = new PhysicalToyCalloutInformation(Toy, "CalloutArc"));
            }
        }
    }
}
