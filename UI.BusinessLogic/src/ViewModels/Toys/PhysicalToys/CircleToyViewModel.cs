/*
 * Shows a circle toy in the property panel and keeps one flag of its own on the view model:
 * whether the drawing direction is displayed. That flag is saved and restored with the view model
 * and is read by a checkbox entry. A user change does not write the flag directly; instead it
 * issues a draw-direction command for this toy. The geometry entries come from two sources: base
 * helpers for transform, radius, diameter and projected angles, and a lazily built normal
 * bindable. The callout information is created once and then cached.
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
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using Point = GARSALIA.Geometry.Point;
using System.Security.Permissions;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    [Serializable]
    public class CircleToyViewModel : PhysicalToyViewModel<CircleToy>, IDirectionalToyViewModel
    {
        #region Constructors

        // ReSharper disable once UnusedParameter.Local
        protected CircleToyViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Restores the flag under the same key that GetObjectData writes; the two must stay in
            // step.
            info.GetValue("_drawDirection", out _drawDirection);
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The key uses the field's name; renaming the field without changing both keys would
            // drop the saved value.
            info.AddValue("_drawDirection", _drawDirection);
        }

        public CircleToyViewModel(CircleToy toy, IFacade facade)
            : base(toy, facade)
        {
        }

        #endregion Constructors

        public override string IconResource => "CircleIcon";

        private bool _drawDirection;

        /// <summary>
        /// Plain read-write access for the directional interface. The setter only assigns the
        /// field, so it triggers no command and no display refresh here.
        /// </summary>
        public bool DrawDirection { get { return _drawDirection; } set { _drawDirection = value; } }

        [Property(Intersectable = true, Order = 20, PreferedTemplate = "BoolEntryLabelLeft")]
        public BoolValue ShowDimensions => GetShowDimensionsDisplayProperty();

        [Property(order: 21, compositeGroup: CompositeGroup.DimensionLabelSize, intersectable: true)]
        public LengthIterator DimensionLabelSizeValue => GetDimensionLabelSizeValue(() => Toy.ShowDimensions);

        [Property(order: 21, compositeGroup: CompositeGroup.DimensionLabelSize)]
        public BoolValue DimensionLabelSizeDefaultValue => GetDimensionLabelSizeDefaultValue();

        private BoolValue _drawDirectionDisplay;

        [Property(Intersectable = true, Order = 30, PreferedTemplate = "BoolEntryLabelLeft")]
        public BoolValue DrawDirectionDisplay
        {
            get
            {
                if (_drawDirectionDisplay == null)
                {
                    // Built once. The change handler passes the display's BuildingValue rather
                    // than the stored field, and it wraps the single toy in a list because the
                    // command takes a collection of toys.
                    _drawDirectionDisplay = new BoolValue(() => Strings.DrawDirection)
                    {
                        DataSource = () => _drawDirection,
                        OnUserChanged = () => new SetDrawDirectionCommand(
                            Facade, Toy.YieldList(), _drawDirectionDisplay.BuildingValue)
                    };
                }
                return _drawDirectionDisplay;
            }
        }
        [Property(Group.Geometry, template: "ToyTransformTemplate", order: 5)]
        public TransformValue Transform => GetTransformDisplayProperty(true);

        private NormalBindable _normalBindable;

        [Drillable(Group.Geometry)]
        public NormalBindable NormalBindable
        {
            get
            {
                // ReSharper disable once ConvertIfStatementToNullCoalescingExpression
                if (_normalBindable == null)
                {
                    // Created on first read, with the panel supplied as a callback so that the
                    // current panel is used rather than one captured at construction.
                    _normalBindable = new NormalBindable(Facade, this,
                        () => Facade.PropertyPanelViewModel);
                }
                return _normalBindable;
            }
        }

        [Property(Group.Geometry, order: 10, template: "TextEntryLabelLeft")]
        public LengthValue Radius => GetRadiusDisplayProperty();

        [Property(Group.Geometry, order: 15, template: "TextEntryLabelLeft")]
        public LengthValue Diameter => GetDiameterDisplayProperty();

        [Property(Group.Geometry_ProjectedAngles, template: "ToyProjectedAnglesTemplate", order: 5)]
        public ProjectedAnglesValue ProjectedAngles => GetProjectedAnglesDisplayProperty();

        public override ICalloutInformation CalloutInfo
        {
            get
            {
                // Cached in the base field after the first read. The string names the callout
                // passed to the circle's callout information.
                return _calloutInfo ?? (_calloutInfo = new PhysicalToyCalloutInformation(Toy, "CalloutCircle"));
            }
        }
    }
}
