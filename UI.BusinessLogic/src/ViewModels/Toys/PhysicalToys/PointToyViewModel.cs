using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.BusinessLogic.Bindables;
using UI.Localization;

using System;
using System.Collections.Generic;

using GARSALIA.Logging;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    /// <summary>
    /// View model wrapping GARSALIA.Data.Metrology.PointToy.
    /// </summary>
    [Serializable]
    public class PointToyViewModel : PhysicalToyViewModel<PointToy>
    {
        /// <summary>
        /// No state beyond the base class is saved for points.
        /// </summary>
        protected PointToyViewModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Serialization function
        /// </summary>
        /// <param name="info">container to write state to</param>
        /// <param name="context">XML context to use in serialization</param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="toy">GARSALIA.Data.Metrology.PointToy to wrap</param>
        /// <param name="facade">View model services facade</param>
        public PointToyViewModel(PointToy toy, IFacade facade) 
            : base(toy, facade) { }

        /// <summary>
        /// Gets the resource name for the icon to use for the display of this toy in the metrology construction tree.
        /// </summary>
        public override string IconResource
        {
            get
            {
                return "PointIcon";
            }
        }

        /// <summary>
        /// Gets the menu items that a user can select to self manipulate for contextual operations
        /// </summary>
        /// <returns>List of user actionable objects</returns>
        public override List<IUserAction> GetMenuItems()
        {
            // Adds the points-to-point-features action after the inherited menu items.
            List<IUserAction> menus = base.GetMenuItems();

            menus.Add(new PointsToPointFeaturesUserAction { Facade = Facade });

            return menus;
        }

        /// <summary>
        /// There is no way to update there Points whether there are or not
        /// There for we have no state to update.
        /// It is a flag that a thing might have.
        /// Outside of the conditions of modified vs committed
        /// We do not have a way to compute anything.
        /// So computing for everything is false
        /// and this is a override to make it more clear.
        /// </summary>
        public override bool IsComputing
        {
            // Always false, and the setter drops assignments, so callers cannot mark a point as
            // computing.
            get
            {
                return false;
            }
            set
            {
                // Nothing to see here.
            }
        }

        private ColorBindable _colorBindable;
        /// <summary>
        /// Bindable representing the color to use with this toy in the graphics window.
        /// </summary>
        [Property(Group.None, Order = 10, Intersectable = true, PreferedTemplate = PropertyTemplate.ToyColorTemplate)]
        public override ColorBindable ColorBindable
        {
            get
            {
                if(_colorBindable == null)
                {
                    // The Use Default choice is offered only when the point has no point group.
                    _colorBindable = GetColorDisplayProperty(false, () => Toy.GetPointGroup() == null,
                        () => Strings.Use_Default, () => _usingSpecialColor);
                }
                return _colorBindable;
            }
        }
        /// <summary>
        /// Display property representing transformation information about the toy
        /// </summary>
        [Property(Group.Geometry, order: 5, template: PropertyTemplate.ToyTransformTemplate)]
        public TransformValue Transform
        {
            get
            {
                return GetTransformDisplayProperty(false);
            }
        }

        private NormalBindable _normalBindable;
        /// <summary>
        /// Gets a bindable representing the normal of the point.
        /// </summary>
        [Drillable(Group.Geometry)]
        public NormalBindable NormalBindable
        {
            get
            {
                return _normalBindable ?? (_normalBindable = new NormalBindable(Facade, this, () => Facade.PropertyPanelViewModel));
            }
        }

        private LengthValue _planarOffset;
        /// <summary>
        /// Display property representing the toy's offset in the (X, Y) plane.
        /// </summary>
        [Property(Group.Geometry, order: 10, template: PropertyTemplate.TextEntryLabelLeft)]
        public LengthValue PlanarOffset
        {
            get
            {
                if(_planarOffset == null)
                {
                    // Editable only when no construction produces this point, since a constructed
                    // point takes its geometry from that construction.
                    _planarOffset = new LengthValue(() => Facade, () => Strings.Planar_Offset)
                    {
                        DataSource = () => Toy.GetTargetOffset(),
                        OnUserChanged = () =>
                            new SetPlanarOffsetCommand(Facade, Toy, _planarOffset.BuildingValue),
                        EnabledCheck = () => Toy.GetConstructionWhoMakesMe() == null
                    };
                }

                return _planarOffset;
            }
        }

        private LengthValue _radialOffset;
        /// <summary>
        /// Display property representing the toy's offset in the Z direction.
        /// </summary>
        [Property(Group.Geometry, order: 20, template: PropertyTemplate.TextEntryLabelLeft)]
        public LengthValue RadialOffset
        {
            get
            {
                if(_radialOffset == null)
                {
                    _radialOffset = new LengthValue(() => Facade, () => Strings.Radial_Offset)
                    {
                        DataSource = () => (Toy.GetTargetOffsets() ?? new TargetOffsets()).OffsetRadial,
                        OnUserChanged = () =>
                            new SetRadialOffsetCommand(Facade, Toy, _radialOffset.BuildingValue),
                        EnabledCheck = () => Toy.GetConstructionWhoMakesMe() == null
                    };
                }

                return _radialOffset;
            }
        }

        public override ICalloutInformation CalloutInfo => _calloutInfo ?? (_calloutInfo = new PhysicalToyCalloutInformation(Toy, "CalloutPoint"));
    }
}
