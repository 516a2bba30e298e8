
/*
 * Provides the shared base view model for physical features. It exposes geometry, color, callout
 * and dimension-label settings as display values for a property panel. Each display value is built
 * on first request and cached in a private field. It reads from Toy through a DataSource delegate
 * that yields null while the feature is invalid, and turns user edits into commands that set the
 * named member on the feature. View-model-only settings go through the serialization pair, and
 * after deserialization RestoreContext must run to bind the label manager to the facade and
 * feature.
 */
using GARSALIA.Backplane;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.WorkSpace;

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;

using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using Strings = UI.Localization.Strings;

using N = GARSALIA.Core;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
	public partial interface IPhysicalToyViewModel : IToyViewModel
	{
		/// <summary>
		/// Members the panel can read from any physical feature view model, whatever its feature
		/// type.
		/// </summary>
		bool IsValid { get; }
		bool UsingSpecialColor { get; }
		ColorBindable ColorBindable { get; }
		double DimensionLabelSize { get; set; }
	}

	/// <summary>
	/// T fixes the feature type held in Toy; the members here need only PhysicalToy, and subclasses
	/// publish the display values they want by calling the protected getters.
	/// </summary>
	[Serializable]
	public abstract class PhysicalToyViewModel<T> : ToyViewModel<T>, IPhysicalToyViewModel, ICalloutProvider, IAppearInGraphics
		where T : PhysicalToy
	{
		/// <summary>
		/// Filled on the first read of CalloutInfo and reused afterwards; protected so an override
		/// can fill it with its own callout name.
		/// </summary>
		protected PhysicalToyCalloutInformation _calloutInfo;

		#region Serialization

		/// <summary>
		/// Group.Geometry is the expanded top group, and Group.Geometry_ProjectedAngles nests under
		/// it collapsed, placed later by its higher Order.
		/// </summary>
		[Container(Group.Geometry, Order = 50)]
		public ContainerDetail GeometryGroup { get; } = new ContainerDetail { IsExpanded = true };

		[Container(Group.Geometry_ProjectedAngles, Group.Geometry, Order = 100)]
		public ContainerDetail GeometrySettings { get; } = new ContainerDetail { IsExpanded = false };

		/// <summary>
		/// Shares Group.Geometry and Order 50 with GeometryGroup, as its own parent.
		/// </summary>
		[Container(Group.Geometry, Group.Geometry, Order = 50)]
		public ContainerDetail GeometryDetails { get; } = new ContainerDetail { IsExpanded = true };


		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Base state goes first, then the view model's own settings; the cached display values
			// are not written here and are rebuilt on demand.
			base.GetObjectData(info, context);
			// These keys must match the names read in the deserialization constructor.
			info.AddValue("UsingSpecialColor", _usingSpecialColor);
			info.AddValue("LabelManager", _labelManager);
			info.AddValue("DimensionLabelSize", _dimensionLabelSize);
			info.AddValue("UseDefaultLabelSize", _useDefaultLabelSize);
		}

		protected PhysicalToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			// If this read leaves _labelManager null, the LabelManager property creates a new one
			// on first use.
			ClrExtensions.GetValue(info, "UsingSpecialColor", out _usingSpecialColor);
			ClrExtensions.GetValue(info, "LabelManager", out _labelManager);
			// When a key is absent from the saved data, the defaults below apply, which match the
			// field initializers.
			if (!ClrExtensions.GetValue(info, "DimensionLabelSize", out _dimensionLabelSize))
            {
				_dimensionLabelSize = 0.15;
			}
			if (!ClrExtensions.GetValue(info, "UseDefaultLabelSize", out _useDefaultLabelSize))
			{
				_useDefaultLabelSize = true;
			}
		}

		public override void RestoreContext(Toy toy, IFacade facade)
		{
			base.RestoreContext(toy, facade);
			// Runs after the base restore, so Facade and Toy are set before the label manager is
			// bound to them.
			LabelManager.Restore(Facade, Toy);
		}

		#endregion
		
		#region Initialization

		/// <summary>
		/// Regular construction keeps every field initializer: label size 0.15, the default-size
		/// flag set and the special color flag on.
		/// </summary>
		protected PhysicalToyViewModel(T toy, IFacade facade) : base(toy, facade)
		{
		}

		#endregion

		#region Interface IPhysicalToyViewModel

		public bool UsingSpecialColor => _usingSpecialColor;
		/// <summary>
		/// Starts true; it is saved with the view model and passed to the color bindable as a
		/// delegate, not as a copied value.
		/// </summary>
		protected bool _usingSpecialColor = true;

		private bool _useDefaultLabelSize = true;
		/// <summary>
		/// The panel checkbox does not use this setter; it sets the backing field by name through a
		/// command.
		/// </summary>
		public bool UseDefaultLabelSize
        {
			get => _useDefaultLabelSize;
			set => _useDefaultLabelSize = value;
		}

		private double _dimensionLabelSize = 0.15;
		public double DimensionLabelSize
        {
			// While the default flag is set, the application-wide text size is returned and the
			// stored value is ignored, though it is kept for when the flag is cleared.
			get => _useDefaultLabelSize ? OverwriteSettingsProfile<ApplicationSettings>.Instance.DimensionLabelTextSize : _dimensionLabelSize;
			set => _dimensionLabelSize = value;
		}
		/// <summary>
		/// Same validity that gates each DataSource below.
		/// </summary>
		public override bool IsValid => Toy.Valid;

		public override string AdornmentIconResource
		{
			get
			{
				var imageResource = base.AdornmentIconResource;
				// A non-blank adornment from the base wins; the invalid warning shows only when
				// the base has nothing to show.
				if (imageResource != "BlankControlTemplate") return imageResource;
				if (!Toy.Valid)
				{
					// Sets the tooltip as a side effect of reading the icon.
					AdornmentToolTip = Strings.Entity_is_not_currently_valid_;
					imageResource = "ExclamationIcon";
				}
				return imageResource;
			}
		}

		public override List<IUserAction> GetMenuItems()
		{
			// Extends the base menu rather than replacing it.
			var menuItems = base.GetMenuItems();

			// Point clouds get no offset-copy action; only point-reducible features can have an
			// instrument pointed at them.
			if (!(Toy is CloudToy))
			{
				menuItems.Add(new MakeOffsetCopiesUserAction { Facade = Facade });
			}

			if (Toy is GARSALIA.Geometry.IPointReducible)
			{
				menuItems.Add(new PointInstrumentAtMeUserAction {Facade = Facade});
			}


			return menuItems;
		}

        public virtual ICalloutInformation CalloutInfo
        {
            // Base default callout name; a subclass override uses the same cache field with its
            // own name.
            get { return _calloutInfo ?? (_calloutInfo = new Models.PhysicalToyCalloutInformation(Toy, "CalloutNone")); }
        }

        #endregion

        #region Public methods

        #region Display Properties
        #region Display Properties - Transform

        /// <summary>
        /// showRotation and the read-only state take effect only on the first call, since later
        /// calls return the cached value; edits replace the feature's Transform through a command.
        /// </summary>
        protected TransformValue GetTransformDisplayProperty(bool showRotation = true)
		{
			if (_transform == null)
			{
				_transform = new TransformValue(() => Facade, () => Strings.Transform, DisplayPropertyTooltip.None, showRotation, Toy.IsComputed)
				{
					DataSource = () => Toy.Valid ? Toy.Transform : null,
					OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy, "Transform", _transform.BuildingValue, Toy),
				};
			}
			return _transform;
		}

		#endregion Transform

		#region Direction

		/// <summary>
		/// Has no edit handler; direction changes go through the separate reverse button instead.
		/// </summary>
		public UnitVectorValue GetDirectionDisplayProperty()
		{
			if (_direction == null)
			{
				_direction = new UnitVectorValue(() => Facade, () => Strings.Direction, DisplayPropertyTooltip.None, Toy.IsComputed)
				{
					DataSource = () => Toy.Valid ? Toy.GetDirection() : null,
				};
			}
			return _direction;
		}

		/// <summary>
		/// Builds a new button on every call rather than caching it; it is hidden for computed
		/// features, and a click yields a ReverseDirectionCommand on the feature.
		/// </summary>
		public ButtonValue GetReverseDirectionButtonValue()
		{
			return new ButtonValue(
				() => Strings.Reverse_Direction,
				() => Strings.Reverse,
				horizontalAlignment: HorizontalAlignment.Stretch)
			{ 
				VisibilityCheck = () => !Toy.IsComputed,
				OnUserClicked = () => new ReverseDirectionCommand(Facade, Toy)
			};
		}

		public UnitVectorValue GetNormalDisplayProperty()
		{
			// Shares the _direction cache with GetDirectionDisplayProperty, so whichever is called
			// first fixes the label and data source for both.
			if (_direction == null)
			{
				_direction = new UnitVectorValue(() => Facade, () => Strings.Normal, DisplayPropertyTooltip.None, Toy.IsComputed)
				{
                    DataSource = () =>
                    {
                        if (!Toy.Valid) return null;
                        // Point features report their own normal; every other feature type uses
                        // its direction.
                        return Toy is PointToy point ? point.Normal : Toy.GetDirection();
                    },
				};
			}
			return _direction;
		}
		#endregion Direction

		#region Begin and end

		/// <summary>The start of a line or cylinder axis (read only).</summary>
		protected CoordinateValue GetBeginCoordinateDisplayProperty() => _beginCoordinate ?? (_beginCoordinate =
			new CoordinateValue(() => Facade, () => Strings.Begin, DisplayPropertyTooltip.None, true) { DataSource = () => GetEndPoint(true) });

		/// <summary>The end of a line or cylinder axis (read only).</summary>
		protected CoordinateValue GetEndCoordinateDisplayProperty() => _endCoordinate ?? (_endCoordinate =
			new CoordinateValue(() => Facade, () => Strings.End, DisplayPropertyTooltip.None, true) { DataSource = () => GetEndPoint(false) });

		/// <summary>
		/// Returns null for an invalid feature and for geometry that is neither a Line nor a
		/// Cylinder, because start and end keep their null starting values.
		/// </summary>
		private N.NVector GetEndPoint(bool begin)
		{
			if (!Toy.Valid)
			{
				return null;
			}
			N.NVector start = null, end = null;
			switch (Toy.GetGeometry())
			{
				case GARSALIA.Geometry.Line line: line.GetEndPoints(out start, out end); break;
				case GARSALIA.Geometry.Cylinder cylinder: cylinder.GetEndPoints(out start, out end); break;
			}
			return begin ? start : end;
		}

		#endregion Begin and end

		#region Projected Angles

		/// <summary>
		/// Reads the same direction as GetDirectionDisplayProperty, so both show the same vector
		/// while the feature is valid.
		/// </summary>
		protected ProjectedAnglesValue GetProjectedAnglesDisplayProperty()
		{
			if (_projectedAngles == null)
			{
				_projectedAngles = new ProjectedAnglesValue(Facade, () => Strings.Projected_Angles, DisplayPropertyTooltip.None);
				_projectedAngles.DataSource = () => Toy.Valid ? Toy.GetDirection() : null;
			}
			return _projectedAngles;
		}

		#endregion Projected Angles

		#region Show Dimensions

		/// <summary>
		/// ShowDimensions is read even while the feature is invalid, and edits go through the
		/// cosmetic building command.
		/// </summary>
		protected BoolValue GetShowDimensionsDisplayProperty()
		{
			if (_showDimensions == null)
			{
				_showDimensions = new BoolValue(() => Strings.Show_Dimensions, DisplayPropertyTooltip.None)
				{
					DataSource = () => Toy.ShowDimensions,
					OnUserChanged = () => new SetCosmeticPropertyOrFieldInBuildingCommand(Facade, Toy, "ShowDimensions", _showDimensions.BuildingValue, Toy),
				};
			}
			return _showDimensions;
		}

        private LengthIterator _dimensionLabelSizeValue;
		private BoolValue _dimensionLabelSizeDefaultValue;

		/// <summary>
		/// isVisible overrides the default rule of showing only while the feature's ShowDimensions
		/// is on, and counts only on the first call. Edits set _dimensionLabelSize by name through
		/// SetViewModelPropertyCommand for this feature.
		/// </summary>
		public LengthIterator GetDimensionLabelSizeValue(Func<bool> isVisible = null)
		{
			if (_dimensionLabelSizeValue == null)
			{
				// Passes false where the other values pass Toy.IsComputed, so the label size stays
				// editable on computed features; the field is disabled while the default flag is
				// set.
				var dimSizeProps = new LengthValue(() => Facade, () => Strings.Dimension_Label_Size, DisplayPropertyTooltip.None, false)
				{
					DataSource = () => DimensionLabelSize,
					EnabledCheck = () => !_useDefaultLabelSize,
					VisibilityCheck = isVisible ?? (() => Toy.ShowDimensions),
					MinValue = 0.001,
					MaxValue = 100,
					CommandWhenChanged = val => new SetViewModelPropertyCommand(Facade,
					this.GetPropOrField("_dimensionLabelSize"), new List<GARSALIA.Data.Framework.Toy> { Toy }, vm => vm, val,
					() => Strings.SetDimensionLabelSize)
				};
				// Stepping by 0.2 runs the same command at once through Do(). For example, 0.15
				// stepped up becomes 0.35, within the 0.001 to 100 range.
				_dimensionLabelSizeValue = new LengthIterator(Facade, dimSizeProps,
					(value) => new SetViewModelPropertyCommand(Facade,
						this.GetPropOrField("_dimensionLabelSize"), new List<GARSALIA.Data.Framework.Toy> { Toy }, vm => vm, value,
						() => Strings.SetDimensionLabelSize).Do())
				{
					StepSizeFunction = (toyValue => 0.2)
				};
			}

			return _dimensionLabelSizeValue;
		}

		/// <summary>
		/// Toggling sets _useDefaultLabelSize by name through a command; turning it off makes
		/// DimensionLabelSize return the stored value, 0.15 for a new view model, and enables the
		/// size field.
		/// </summary>
		public BoolValue GetDimensionLabelSizeDefaultValue()
		{
			if (_dimensionLabelSizeDefaultValue == null)
			{
				_dimensionLabelSizeDefaultValue = new BoolValue(() => Strings.Use_Default, DisplayPropertyTooltip.None)
				{
					DataSource = () => _useDefaultLabelSize,
					CommandWhenChanged = val => new SetViewModelPropertyCommand(Facade,
					this.GetPropOrField("_useDefaultLabelSize"), new List<GARSALIA.Data.Framework.Toy> { Toy }, vm => vm, val,
					() => Strings.ToggleDefaultDimensionLabelSize)
				};
			}

			return _dimensionLabelSizeDefaultValue;
		}

		#endregion Show Dimensions

		#region Radius and Diameter
		protected LengthValue GetRadiusDisplayProperty()
		{
			if (_radius == null)
			{
				_radius = new LengthValue(() => Facade, () => Strings.Radius, DisplayPropertyTooltip.None, Toy.IsComputed);
				// Assumes the feature implements IRadius; any other type throws when read while
				// valid.
				_radius.DataSource = () => Toy.Valid ? ((GARSALIA.Geometry.IRadius)Toy).Radius : new double?();
				_radius.MinValue = 0;
				_radius.OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy, "Radius", _radius.BuildingValue, Toy);
			}
			return _radius;
		}

		protected LengthValue GetDiameterDisplayProperty()
		{
			if (_diameter == null)
			{
				_diameter = new LengthValue(() => Facade, () => Strings.Diameter, DisplayPropertyTooltip.None, Toy.IsComputed);
				// Shown as twice the radius; for example, radius 2.5 displays as 5.
				_diameter.DataSource = () => Toy.Valid ? ((GARSALIA.Geometry.IRadius)Toy).Radius * 2 : new double?();
				_diameter.MinValue = 0;
				//OnUserChanged saved diameter in UI but not in business, I use division to save radius to business
				_diameter.OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy, "Radius", _diameter.BuildingValue / 2, Toy); 
			}
			return _diameter;
		}
		#endregion Radius and Diameter

		#region Length

		/// <summary>
		/// Casts the feature's geometry to ILength, whereas radius casts the feature itself; edits
		/// still set Length on the feature.
		/// </summary>
		protected LengthValue GetLengthDisplayProperty()
		{
			if (_length == null)
			{
				_length = new LengthValue(() => Facade, () => Strings.Length, DisplayPropertyTooltip.None, Toy.IsComputed)
				{
					DataSource = ()=> Toy.Valid ? ((GARSALIA.Geometry.ILength)Toy.GetGeometry()).Length : (double?)null,
					MinValue = 0,
					OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy, "Length", _length.BuildingValue, Toy)
				};
			}
			return _length;

		}
		#endregion Length

		#region ColorBindable

		/// <summary>
		/// Built once through GetColorDisplayProperty, with the Use Default state read from
		/// _usingSpecialColor through a delegate; virtual so a subclass can supply its own
		/// bindable.
		/// </summary>
		[Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, Order = 10, Intersectable = true, PreferedTemplate = "ToyColorTemplate")]
		public virtual ColorBindable ColorBindable
		{
			get
			{
				if (_colorBindable == null)
				{
					_colorBindable = GetColorDisplayProperty(
						true, 
						() => true, 
						() => Strings.Use_Default, 
						() => _usingSpecialColor);
				}
				return _colorBindable;
			}
		}

		#endregion ColorBindable

		#region CreateCallout

		[Property(Group.None, true, 15, template: "BoolEntryLabelLeft")]
		public BoolValue CreateCallout => _createCallout ?? (_createCallout = GetCreateCalloutBoolValue(Facade, Toy));
		private BoolValue _createCallout;

		#endregion CreateCallout

		#endregion Display properties

		/// <summary>
		/// Created here when neither construction nor deserialization supplied one, so
		/// RestoreContext, which goes through this property, always gets an instance.
		/// </summary>
		public LabelManager LabelManager => _labelManager ?? (_labelManager = new LabelManager(Facade, Toy));

		#endregion Public methods

		private LabelManager _labelManager;

		/// <summary>
		/// Each display value cache stays null until its getter first runs and is then reused, so
		/// its label, read-only state and delegates are fixed at that point.
		/// </summary>
		private UnitVectorValue _direction;
		private TransformValue _transform;
		private ProjectedAnglesValue _projectedAngles;
		private LengthValue _radius;
		private LengthValue _diameter;
		private LengthValue _length;
        private CoordinateValue _beginCoordinate;
	    private CoordinateValue _endCoordinate;
	    protected ColorBindable _colorBindable;
		private BoolValue _showDimensions;
	}
}
