using System;
using System.Collections.Generic;
using System.Linq;

using GARSALIA.Core;

using GARSALIA.Data.Metrology;
using static GARSALIA.Geometry.Plane;
using static GARSALIA.Geometry.Slot;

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
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
    /// <summary>
    /// View model wrapping GARSALIA.Data.Metrology.SlotToy.
    /// </summary>
    [Serializable]
    public class SlotToyViewModel : PhysicalToyViewModel<SlotToy>, IDirectionalToyViewModel
    {
        /// <summary>
        /// Built once for all instances from every TypeOfSlot value, so a new enum member appears
        /// in the selector with no change here.
        /// </summary>
        private static readonly List<TypeOfSlot> availableSlotTypes
            = new List<TypeOfSlot>(Enum.GetValues(typeof(TypeOfSlot)).Cast<TypeOfSlot>().Distinct());
        protected SlotToyViewModel(System.Runtime.Serialization.SerializationInfo info, 
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
            // The result is ignored, so a slot saved without this key loads with the arrow off.
            info.GetValue("_drawDirection", out _drawDirection);
        }

        /// <summary>
        /// Serialization function
        /// </summary>
        /// <param name="info">container to write state to</param>
        /// <param name="context">XML context to use in serialization</param>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, 
            System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The key must match the one read in the serialization constructor.
            info.AddValue("_drawDirection", _drawDirection);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="toy">GARSALIA.Data.Metrology.SlotToy to wrap</param>
        /// <param name="facade">View model services facade</param>
        public SlotToyViewModel(SlotToy toy, IFacade facade) 
            : base(toy, facade) { }

        /// <summary>
        /// Gets the resource name for the icon to use for the display of this toy in the metrology construction tree.
        /// </summary>
        public override string IconResource
        {
            get
            {
                // Cylindrical slots get the round icon; every other type gets the square one.
                return Toy.SlotGeom.SlotType == TypeOfSlot.Round ? "RoundSlotIcon" : "SquareSlotIcon";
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
        /// Won't notice the change in slot type w/o this.
        /// </summary>
        public override void OnComputed()
        {
            // The icon depends on the slot type, which can change on compute, so the bound icon is
            // told to refresh before the base handling runs.
            RaisePropertyChanged(nameof(IconResource));
            base.OnComputed();
        }

        /// <summary>
        /// Display property representing whether to show dimension labels in the graphics window for this toy.
        /// </summary>
        [Property(Group.None, Intersectable = true, Order = 20, 
            PreferedTemplate = PropertyTemplate.BoolEntryLabelLeft)]
        public BoolValue ShowDimensions
        {
            get
            {
                return GetShowDimensionsDisplayProperty();
            }
        }

        /// <summary>
        /// Display property representing the font size for dimension labels in the graphics window for this toy.
        /// </summary>
        [Property(Group.None, order: 21, compositeGroup: CompositeGroup.DimensionLabelSize)]
        public LengthIterator DimensionLabelSizeValue
        {
            get
            {
                return GetDimensionLabelSizeValue(() => Toy.ShowDimensions);
            }
        }

        /// <summary>
        /// Display property representing whether to use the default font size for dimension labels in the graphics window for this toy.
        /// </summary>
        [Property(Group.None, order: 21, compositeGroup: CompositeGroup.DimensionLabelSize)]
        public BoolValue DimensionLabelSizeDefaultValue
        {
            get
            {
                return GetDimensionLabelSizeDefaultValue();
            }
        }

        private BoolValue _drawDirectionDisplay;
        /// <summary>
        /// Display property representing whether to draw an arrow on this toy in the graphics window.
        /// </summary>
        [Property(Group.None, Intersectable = true, Order = 30, 
            PreferedTemplate = PropertyTemplate.BoolEntryLabelLeft)]
        public BoolValue DrawDirectionDisplay
        {
            get
            {
                if (_drawDirectionDisplay == null)
                {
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
        /// Gets a bindable representing the normal of the slot.
        /// </summary>
        [Drillable(Group.Geometry)]
        public NormalBindable NormalBindable
        {
            get
            {
                return _normalBindable ?? (_normalBindable = new NormalBindable(Facade, this, () => Facade.PropertyPanelViewModel));
            }
        }

        private SelectableValue<TypeOfSlot> _slotType;
        /// <summary>
        /// Selectable display property representing the slot type.
        /// </summary>
        [Property(Group.Geometry, order: 0, template: PropertyTemplate.SelectableValueLabelLeft)]
        public SelectableValue<TypeOfSlot> SlotType
        {
            get
            {
                if(_slotType == null)
                {
                    // The type can be chosen only while the slot is not computed; a computed slot
                    // keeps its type read-only.
                    _slotType = new SelectableValue<TypeOfSlot>(false, () => availableSlotTypes,
                        () => Toy.SlotGeom.SlotType, () => Strings.Slot_Type, DisplayPropertyTooltip.None, () => !Toy.IsComputed);
                    // The command sets SlotType by name on the geometry object and is tied to the
                    // toy, so renaming the member breaks it.
                    _slotType.OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy.SlotGeom, "SlotType",
                            _slotType.CurrentSelection, Toy);
                    // Shows each enum value by its localized name, not its raw identifier.
                    _slotType.NamerFunc = type => EnumHelper.GetLocalizationKey(type).Translate();
                }

                return _slotType;
            }
        }

        /// <summary>
        /// Display property representing the length of the slot.
        /// </summary>
        [Property(Group.Geometry, order: 10, template: PropertyTemplate.TextEntryLabelLeft)]
        public LengthValue Length
        {
            get
            {
                return GetLengthDisplayProperty();
            }
        }

        private LengthValue _width;
        /// <summary>
        /// Display property representing the slot width.
        /// </summary>
        [Property(Group.Geometry, order: 20, template: PropertyTemplate.TextEntryLabelLeft)]
        public LengthValue Width
        {
            get
            {
                // The Toy.IsComputed flag is taken once, when the value is first built, and is not
                // re-read later.
                return _width ?? (_width = new LengthValue(() => Facade, () => Strings.Width, DisplayPropertyTooltip.None, Toy.IsComputed)
                    {
                        DataSource = () => !Toy.Valid ? (double?)default : Toy.SlotGeom.Width,
                        OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy.SlotGeom, "Width", _width.BuildingValue, Toy)
                    });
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

        public override ICalloutInformation CalloutInfo => _calloutInfo ?? (_calloutInfo = new PhysicalToyCalloutInformation(Toy, "CalloutSlot"));
    }
}
