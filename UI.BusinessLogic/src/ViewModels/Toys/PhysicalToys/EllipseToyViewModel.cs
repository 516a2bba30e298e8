/*
 * Presents an ellipse toy in the property panel as display properties. Each geometry value is
 * built on first read, pulls its data from the toy through a DataSource delegate, and turns a user
 * edit into a command through OnUserChanged. The radius and diameter entries edit the same axis
 * field: diameters double on read and halve on write. The draw-direction flag is the only state
 * the view model owns itself, and it is stored and restored under one serialization key.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Geometry;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.Interfaces;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys
{
  [Serializable]
  public class EllipseToyViewModel : PhysicalToyViewModel<EllipseToy>, IDirectionalToyViewModel
  {
    protected EllipseToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context) {
        // The key must match the one written in GetObjectData, or the flag is not restored.
        info.GetValue("_drawDirection", out _drawDirection);
    }

    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)    {
      // The base data is written first so inherited state is stored in the same SerializationInfo
      // as the flag.
      base.GetObjectData(info, context);
      info.AddValue("_drawDirection", _drawDirection);
    }

    public EllipseToyViewModel(EllipseToy toy, IFacade facade) : base(toy, facade) { }

    public override string IconResource => "EllipseIcon";

    #region Stuff To Serialize

    private bool _drawDirection;
    public bool DrawDirection
    {
      get => _drawDirection;
      set => _drawDirection = value;
    }

    #endregion

    #region General Properties

    [Property(Group.None, true, MappingConstants.DefaultPriority, Intersectable = true, Order = 20, PreferedTemplate = "BoolEntryLabelLeft")]
    public BoolValue ShowDimensions => GetShowDimensionsDisplayProperty();

    /// <summary>
    /// The lambda is passed unevaluated, so the helper reads the toy's current ShowDimensions each
    /// time it runs rather than a value captured at creation.
    /// </summary>
    [Property(Group.None, true, 21, compositeGroup: CompositeGroup.DimensionLabelSize)]
    public LengthIterator DimensionLabelSizeValue => GetDimensionLabelSizeValue(() => Toy.ShowDimensions);

    /// <summary>
    /// Shares the DimensionLabelSize composite group and priority with DimensionLabelSizeValue, so
    /// the two are placed together.
    /// </summary>
    [Property(Group.None, true, 21, compositeGroup: CompositeGroup.DimensionLabelSize)]
    public BoolValue DimensionLabelSizeDefaultValue => GetDimensionLabelSizeDefaultValue();

    private BoolValue _drawDirectionDisplay;
    [Property(Group.None, true, MappingConstants.DefaultPriority, Intersectable = true, Order = 30, PreferedTemplate = "BoolEntryLabelLeft")]
    public BoolValue DrawDirectionDisplay {
      get {
        // Created once and cached. The OnUserChanged closure reads BuildingValue from this same
        // cached instance, and a new SetDrawDirectionCommand is created per edit. DataSource reads
        // the field directly, so the display changes only once that command has updated
        // _drawDirection.
        if (_drawDirectionDisplay == null) {
          _drawDirectionDisplay = new BoolValue(() => Strings.DrawDirection, DisplayPropertyTooltip.None) {
            DataSource = () => _drawDirection,
            OnUserChanged = () => new SetDrawDirectionCommand(Facade, Toy.YieldList(), _drawDirectionDisplay.BuildingValue)
          }
          ;
        }

        return _drawDirectionDisplay;
      }
    }

    #endregion
    #region Geometry Properties

    [Property(Group.Geometry, true, 5, "ToyTransformTemplate")]
    public TransformValue Transform => GetTransformDisplayProperty(true);

    private NormalBindable _normalBindable;
    [Drillable(Group.Geometry)]
    public NormalBindable NormalBindable => _normalBindable ?? (_normalBindable = new NormalBindable(Facade, this, () => Facade.PropertyPanelViewModel));

    private LengthValue _minorRadius;
    [Property(Group.Geometry, true, 10, Composite = CompositeGroup.ToyMajorMinorRadiusDiameter)]
    public LengthValue MinorRadius {
      get {
        if (_minorRadius == null) {
          // isReadOnly takes Toy.IsComputed once, when this value is first built. DataSource
          // yields null for an invalid toy, so no length is shown.
          _minorRadius = new LengthValue(() => Facade, () => Strings.Minor_Radius, isReadOnly: Toy.IsComputed) {
            DataSource = () => Toy.Valid == false ? null as double? : Toy.EllipseGeom.MinorAxis
            , OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy.EllipseGeom, nameof(GARSALIA.Geometry.Ellipse.MinorAxis), _minorRadius.BuildingValue, Toy)
          }
          ;
        }

        return _minorRadius;
      }
    }

    private LengthValue _minorDiameter;
    [Property(Group.Geometry, true, 10, Composite = CompositeGroup.ToyMajorMinorRadiusDiameter)]
    public LengthValue MinorDiameter {
      get {
        if (_minorDiameter == null) {
          // Shows twice the stored axis. For example, MinorAxis 2.5 displays as 5.
          _minorDiameter = new LengthValue(() => Facade, () => Strings.Minor_Diameter, isReadOnly: Toy.IsComputed) { DataSource = () => Toy.Valid == false ? null as double? : Toy.EllipseGeom.MinorAxis * 2 }
          ;
          // Assigned after construction because the closure refers to _minorDiameter. An entry of
          // 10 stores MinorAxis 5.
          _minorDiameter.OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy.EllipseGeom, nameof(GARSALIA.Geometry.Ellipse.MinorAxis), _minorDiameter.BuildingValue / 2, Toy);
        }

        return _minorDiameter;
      }
    }

    private LengthValue _majorRadius;
    [Property(Group.Geometry, true, 20, Composite = CompositeGroup.ToyMajorMinorRadiusDiameter)]
    public LengthValue MajorRadius {
      get {
        if (_majorRadius == null) {
          // Same pattern as MinorRadius, but for MajorAxis, with priority 20 instead of 10.
          _majorRadius = new LengthValue(() => Facade, () => Strings.Major_Radius, isReadOnly: Toy.IsComputed) {
            DataSource = () => Toy.Valid == false ? null as double? : Toy.EllipseGeom.MajorAxis
            , OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy.EllipseGeom, nameof(GARSALIA.Geometry.Ellipse.MajorAxis), _majorRadius.BuildingValue, Toy)
          }
          ;
        }

        return _majorRadius;
      }
    }

    private LengthValue _majorDiameter;
    [Property(Group.Geometry, true, 20, Composite = CompositeGroup.ToyMajorMinorRadiusDiameter)]
    public LengthValue MajorDiameter {
      get {
        if (_majorDiameter == null) {
          _majorDiameter = new LengthValue(() => Facade, () => Strings.Major_Diameter, isReadOnly: Toy.IsComputed) { DataSource = () => Toy.Valid == false ? null as double? : Toy.EllipseGeom.MajorAxis * 2 }
          ;
          // Halves the entered diameter before storing it, so an entry of 8 sets MajorAxis to 4.
          _majorDiameter.OnUserChanged = () => new SetPropertyOrFieldCommand(Facade, Toy.EllipseGeom, nameof(GARSALIA.Geometry.Ellipse.MajorAxis), _majorDiameter.BuildingValue / 2, Toy);
        }

        return _majorDiameter;
      }
    }

    [Property(Group.Geometry_ProjectedAngles, true, 5, "ToyProjectedAnglesTemplate")]
    public ProjectedAnglesValue ProjectedAngles => GetProjectedAnglesDisplayProperty();

    #endregion

    /// <summary>
    /// Created on first read and cached in the inherited _calloutInfo field. "CalloutEllipse"
    /// selects the callout's resource.
    /// </summary>
    public override ICalloutInformation CalloutInfo => _calloutInfo ??= new PhysicalToyCalloutInformation(Toy, "CalloutEllipse");
  }
}
