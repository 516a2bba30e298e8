/*
 * Presents a paraboloid toy's geometry and dimension display settings as property-panel entries.
 * Attributes on each property set its group, ordering and template, and base-class helpers build
 * most of the values. The direction bindable and focal length are built here on first read and
 * cached in fields, so later reads return the same instance. Serialization only forwards to the
 * base class.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

using GARSALIA.Data.Metrology;

using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Mapping;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
	[Serializable]
	public class ParaboloidToyViewModel : PhysicalToyViewModel<ParaboloidToy>
	{
		/// <summary>
		/// Deserialization constructor: the base class restores all state.
		/// </summary>
		protected ParaboloidToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context) { }

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

		public ParaboloidToyViewModel(ParaboloidToy toy, IFacade facade) : base(toy, facade) { }

		public override string IconResource => "ParaboloidIcon";

		[Property(Group.Geometry, true, 5, "ToyTransformTemplate")]
		public TransformValue Transform => GetTransformDisplayProperty(true);

		[Composite(CompositeGroup.Direction, order: 7)]
		[Drillable(Group.Geometry)]
		public DirectionBindable DirectionBindable => (_directionBindable ?? (_directionBindable = new DirectionBindable(Facade, this, () => Facade.PropertyPanelViewModel)));
		private DirectionBindable _directionBindable;

		[Property(Group.Geometry, true, 10, "TextEntryLabelLeft")]
		public LengthValue Length => GetLengthDisplayProperty();

		[Property(Group.Geometry, true, 20, "TextEntryLabelLeft")]
		public LengthValue FocalLength
		{
			get
			{
				if (_focalLength == null)
				{
					_focalLength = new LengthValue(() => Facade, () => GARSALIA.Data.Metrology.Strings.Focal_Length, DisplayPropertyTooltip.None, Toy.IsComputed);
					// When the toy is not valid this returns an empty nullable, so no focal length
					// is read from the geometry.
					_focalLength.DataSource = () => Toy.Valid ? Toy.ParaboloidGeom.FocalLength : new double?();
					// A user edit becomes a command that takes the geometry object and the member
					// name as the string "FocalLength", with the entered BuildingValue.
					_focalLength.OnUserChanged = () => new Commands.SetPropertyOrFieldCommand(Facade, Toy.ParaboloidGeom, "FocalLength", _focalLength.BuildingValue, Toy);
				}
				return _focalLength;
			}
		}
		private LengthValue _focalLength;

		[Property(Group.Geometry_ProjectedAngles, true, 5, "ToyProjectedAnglesTemplate")]
		public ProjectedAnglesValue ProjectedAngles => GetProjectedAnglesDisplayProperty();

		[Property(Group.None, true, MappingConstants.DefaultPriority, null, CompositeGroup.None, false, Intersectable = true, Order = 20, PreferedTemplate = "BoolEntryLabelLeft")]
		public BoolValue ShowDimensions => GetShowDimensionsDisplayProperty();

		[Property(Group.None, true, 21, compositeGroup: CompositeGroup.DimensionLabelSize)]
		public LengthIterator DimensionLabelSizeValue => GetDimensionLabelSizeValue(()=> Toy.ShowDimensions);

		[Property(Group.None, true, 21, compositeGroup: CompositeGroup.DimensionLabelSize)]
		public BoolValue DimensionLabelSizeDefaultValue => GetDimensionLabelSizeDefaultValue();

		public override ICalloutInformation CalloutInfo
		{
			// Creates the callout on first read and caches it in the inherited _calloutInfo field.
			get { return _calloutInfo ?? (_calloutInfo = new Models.PhysicalToyCalloutInformation(Toy, "CalloutParaboloid")); }
		}
	}
}
