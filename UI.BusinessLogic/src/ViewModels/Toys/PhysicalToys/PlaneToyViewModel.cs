using System;
using System.Collections.Generic;

using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using static GARSALIA.Geometry.Plane;
using GARSALIA.Logging;

using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Interfaces.Attributes;
using UI.Localization;

using UI.Settings;
using UI.Settings.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    /// <summary>
    /// View model wrapping GARSALIA.Data.Metrology.PlaneToy.
    /// </summary>
    [Serializable, Template(null, Key = "PlaneTemplate")]
    public class PlaneToyViewModel : PhysicalToyViewModel<PlaneToy>, IDirectionalToyViewModel
    {
        /// <summary>
        /// Keys under which the view-only settings are stored in the saved project; renaming one
        /// leaves older projects without the value, so the constructor falls back to its default.
        /// </summary>
        private const string DrawDirectionKey = "_drawDirection";
        private const string DisplayScaleKey = "DisplayScale";
        private const string UseDefaultDisplayScaleKey = "UseDefaultDisplayScale";
        protected PlaneToyViewModel(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            // The result is ignored here, so a project saved without this key loads with the arrow
            // off.
            info.GetValue(DrawDirectionKey, out _drawDirection);
            // A project saved without a scale gets 1.0, the same default as the field initializer,
            // because a deserialized object does not run field initializers.
            if(!info.GetValue(DisplayScaleKey, out _displayScale))
            {
                _displayScale = 1.0;
            }
            // A missing key means the shared options size is used, matching the field initializer
            // of true.
            if(!info.GetValue(UseDefaultDisplayScaleKey, out _useDefaultDisplayScale))
            {
                _useDefaultDisplayScale = true;
            }
        }

        /// <summary>
        /// Serialization function
        /// </summary>
        /// <param name="info">container to write state to</param>
        /// <param name="context">XML context to use in serialization</param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // The base state is written first; the three keys below must match those read in the
            // serialization constructor.
            base.GetObjectData(info, context);
            info.AddValue(DrawDirectionKey, _drawDirection);
            info.AddValue(DisplayScaleKey, _displayScale);
            info.AddValue(UseDefaultDisplayScaleKey, _useDefaultDisplayScale);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="toy">GARSALIA.Data.Metrology.PlaneToy to wrap</param>
        /// <param name="facade">View model services facade</param>
        public PlaneToyViewModel(PlaneToy toy, IFacade facade) 
            : base(toy, facade) { }

        /// <summary>
        /// Gets the resource name for the icon to use for the display of this toy in the metrology construction tree.
        /// </summary>
        public override string IconResource
        {
            get
            {
                return "PlaneIcon";
            }
        }

        private bool _drawDirection;
        /// <summary>
        /// Indicates whether to draw an arrow on this toy in the graphics window.
        /// </summary>
        public bool DrawDirection
        {
            get
            {
                return _drawDirection;
            }

            set
            {
                _drawDirection = value;
            }
        }

        /// <summary>
        /// The stored scale is kept even while the default is in use, so turning the default off
        /// restores the last custom value.
        /// </summary>
        private double _displayScale = 1.0;
        /// <summary>
        /// Indicates the scale size to draw the plane.
        /// </summary>
        public double DisplayScale
        {
            get
            {
                // While the default is on, the size comes from the application settings and the
                // stored scale is ignored, so reading and writing this property need not
                // round-trip.
                if(_useDefaultDisplayScale)
                {
                    return OverwriteSettingsProfile<ApplicationSettings>.Instance.PlaneDisplaySize;
                }
                return _displayScale;
            }

            set
            {
                // Assigning here does not turn off the default; the value only shows once
                // UseDefaultDisplayScale is false.
                _displayScale = value;
            }
        }

        private bool _useDefaultDisplayScale = true;
        /// <summary>
        /// Use the default plane size from the options based on hardware scale.
        /// </summary>
        public bool UseDefaultDisplayScale
        {
            get
            {
                return _useDefaultDisplayScale;
            }

            set
            {
                _useDefaultDisplayScale = value;
            }
        }

        private BoolValue _drawDirectionDisplay;
        /// <summary>
        /// Display property representing whether to draw an arrow on this toy in the graphics window.
        /// </summary>
        [Property(Group.None, Intersectable = true, Order = 30, PreferedTemplate = PropertyTemplate.BoolEntryLabelLeft)]
        public BoolValue DrawDirectionDisplay
        {
            get
            {
                if(_drawDirectionDisplay == null)
                {
                    // Built once and cached; the closure reads the field so the display follows
                    // undo and redo of the command.
                    _drawDirectionDisplay = new BoolValue(() => Strings.DrawDirection)
                    {
                        DataSource = () => _drawDirection,
                        OnUserChanged = () =>
                            new SetDrawDirectionCommand(Facade, Toy.YieldList(), _drawDirectionDisplay.BuildingValue)
                    };
                }
                return _drawDirectionDisplay;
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
                return GetTransformDisplayProperty(true);
            }
        }

        private NormalBindable _normalBindable;
        /// <summary>
        /// Gets a bindable representing the normal of the plane.
        /// </summary>
        [Drillable(Group.Geometry)]
        public NormalBindable NormalBindable
        {
            get
            {
                return _normalBindable ?? (_normalBindable = new NormalBindable(Facade, this, () => Facade.PropertyPanelViewModel));
            }
        }

        /// <summary>
        /// Display property representing projected angles of the toy in a graphics pane.
        /// </summary>
        [Property(Group.Geometry_ProjectedAngles, order: 5, template: PropertyTemplate.ToyProjectedAnglesTemplate)]
        public ProjectedAnglesValue ProjectedAngles
        {
            get
            {
                return GetProjectedAnglesDisplayProperty();
            }
        }

        private ScaleIterator _displaySizeValue;
        /// <summary>
        /// Display property representing the draw scale of the toy in the graphics window.
        /// </summary>
        [Property(Group.None, order: 50, compositeGroup: CompositeGroup.GraphicSizeDisplay)]
        public ScaleIterator DisplaySizeValue
        {
            get
            {
                if(_displaySizeValue == null)
                {
                    // The box is read-only while the default is on and accepts 0.01 to 100; edits
                    // go through an undoable command that sets the private field by name, so
                    // renaming _displayScale breaks it.
                    var scaleValue = new ScaleValue(() => Facade, () => Strings.Scale)
                    {
                        DataSource = () => DisplayScale,
                        EnabledCheck = () => !UseDefaultDisplayScale,
                        MinValue = 0.010,
                        MaxValue = 100.0,
                        CommandWhenChanged = val => new SetViewModelPropertyCommand(Facade, 
                            this.GetPropOrField("_displayScale"), new List<Toy> { Toy }, toyVm => toyVm, val, () => Strings.SetPlaneScale)
                    };
                    // The iterator steps by a fixed 0.1 whatever the current value, for example
                    // 0.5 becomes 0.6 or 0.4, and runs the command at once.
                    _displaySizeValue = new ScaleIterator(Facade, scaleValue, value => new SetViewModelPropertyCommand(Facade, 
                        this.GetPropOrField("_displayScale"), new List<Toy> { Toy }, toyVm => toyVm, value, () => Strings.SetPlaneScale).Do())
                    {
                        StepSizeFunction = x => 0.1
                    };
                }

                return _displaySizeValue;
            }
        }

        private BoolValue _useDefaultDisplaySizeValue;
        /// <summary>
        /// Display property representing whether to use the default plane size from options based on hardware scale. Drawing purposes only.
        /// </summary>
        [Property(Group.None, order: 50, compositeGroup: CompositeGroup.GraphicSizeDisplay)]
        public BoolValue UseDefaultDisplaySizeValue
        {
            get
            {
                if(_useDefaultDisplaySizeValue == null)
                {
                    // Toggling writes _useDefaultDisplayScale through an undoable command by field
                    // name, not through the property setter.
                    _useDefaultDisplaySizeValue = new BoolValue(() => Strings.Use_Default)
                    {
                        DataSource = () => UseDefaultDisplayScale,
                        CommandWhenChanged = value => new SetViewModelPropertyCommand(Facade, this.GetPropOrField("_useDefaultDisplayScale"), 
                            new List<Toy> { Toy }, toyVm => toyVm, value, () => Strings.ToggleDefaultPlaneScale)
                    };
                }

                return _useDefaultDisplaySizeValue;
            }
        }

        public override ICalloutInformation CalloutInfo => _calloutInfo ?? (_calloutInfo = new PhysicalToyCalloutInformation(Toy, "CalloutPlane"));
    }
}
