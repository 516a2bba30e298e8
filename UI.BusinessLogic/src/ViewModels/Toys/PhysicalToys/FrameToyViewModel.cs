/*
 * Presents a coordinate-frame toy in the property panel. It shows read-only axis directions, a
 * display size that follows either an application-wide default or a per-frame value, and controls
 * that make this frame the working frame. The two size fields belong to the view model and are
 * serialized under named keys. Edits to them go through SetViewModelPropertyCommand, which targets
 * the fields by name. Whether this frame is active comes from
 * Facade.Building.Converter.WorkingFrameToy, which drives both the adornment icon and the enabled
 * state of the activate button.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.Helpers;
using UI.BusinessLogic.Mapping;
using UI.BusinessLogic.Models;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels.Toys.PhysicalToys {
  [Serializable]
  public class FrameToyViewModel : PhysicalToyViewModel<FrameToy> {
    protected FrameToyViewModel(SerializationInfo info, StreamingContext context) : base(info, context) {
        // The out argument overwrites the field initializer. When a key is missing (GetValue
        // returns false), the initializer's default is assigned again.
        if (!info.GetValue(FrameSizeKey, out _frameSize)) { _frameSize = 3.0; }
        if (!info.GetValue(UseDefaultFrameSizeKey, out _useDefaultFrameSize)) { _useDefaultFrameSize = true; }
    }

    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public override void GetObjectData(SerializationInfo info, StreamingContext context)    {
      base.GetObjectData(info, context);
      info.AddValue(FrameSizeKey, _frameSize);
      info.AddValue(UseDefaultFrameSizeKey, _useDefaultFrameSize);
    }

    public FrameToyViewModel(FrameToy toy, IFacade facade) : base(toy, facade) { }

    #region Stuff To Serialize

    private bool _useDefaultFrameSize = true;
    public bool UseDefaultFrameSize
    {
      get => _useDefaultFrameSize;
      set => _useDefaultFrameSize = value;
    }

    private double _frameSize = 3.0;
    /// <summary>
    /// Used by both the deserialization constructor and GetObjectData. Changing a key stops older
    /// data from being read.
    /// </summary>
    private const string FrameSizeKey = "FrameSize";
    private const string UseDefaultFrameSizeKey = "UseDefaultFrameSize";

    public double FrameSize
    {
      // While the default is on, the getter ignores _frameSize. With the setting at 5 and
      // _frameSize at 3, it returns 5. A set still stores into _frameSize, and that value appears
      // once the default is turned off.
      get => _useDefaultFrameSize ? OverwriteSettingsProfile<ApplicationSettings>.Instance.FrameDisplaySize : _frameSize;
      set => _frameSize = value;
    }

    #endregion

    #region General Properties

    private UnitVectorValue _directionX;
    [Refreshable]
    public UnitVectorValue DirectionX
    {
      get
      {
        // The display is read-only when the toy is computed and has no edit command. It yields
        // null for an invalid toy and otherwise yields the transform's X axis.
        if (_directionX == null) {
          _directionX = new UnitVectorValue(() => Facade, () => Strings.Direction, readOnly: Toy.IsComputed) {
            DataSource = () => Toy.Valid == false ? null : Toy.Transform.GetXAxis()
          };
        }

        return _directionX;
      }
    }

    private UnitVectorValue _directionY;
    [Refreshable]
    public UnitVectorValue DirectionY
    {
      get
      {
        if (_directionY == null) {
          // Same as DirectionX but for the Y axis. Both use the same Strings.Direction label.
          _directionY = new UnitVectorValue(() => Facade, () => Strings.Direction, readOnly: Toy.IsComputed) { DataSource = () => Toy.Valid == false ? null : Toy.Transform.GetYAxis() }
          ;
        }

        return _directionY;
      }
    }

    public override string IconResource => "FrameIcon";

    public override string AdornmentIconResource {
      get
      {
        // A base icon other than "BlankControlTemplate" takes precedence. Only a blank adornment
        // is replaced with the active-frame icon, or with the warning icon if this active frame is
        // invalid. Reading this getter also sets AdornmentToolTip.
        string retVal = base.AdornmentIconResource;
        if (retVal == "BlankControlTemplate" && Facade.Building.Converter.WorkingFrameToy == Toy) {
          if (Toy.Valid) {
            AdornmentToolTip = Strings.This_frame_is_currently_active_;
            retVal = "ActiveFrameAdornmentIcon";
          } else {
            AdornmentToolTip = Strings.This_invalid_frame_is_currently_active_;
            retVal = "ExclamationIcon";
          }
        }

        return retVal;
      }
    }

    [Property(Group.None, true, 50, compositeGroup: CompositeGroup.GraphicSizeDisplay)]
    public LengthIterator DisplaySizeValue {
      get {
        if (_displaySizeValue == null) {
          // The field is editable only while the default is off, and accepts values from 0.05 to
          // 100. DataSource reads FrameSize, so while the default is on it shows the application
          // setting.
          var baseLengthValue = new LengthValue(() => Facade, () => Strings.Size, isReadOnly: false) {
            DataSource = () => FrameSize
            , EnabledCheck = () => !_useDefaultFrameSize
            , MinValue = 0.05
            , MaxValue = 100.0
            , CommandWhenChanged = val => new SetViewModelPropertyCommand(Facade, this.GetPropOrField(nameof(_frameSize)), new List<Toy> { Toy }, toyVm => toyVm, val, () => Strings.SetFrameSize)
          }
          ;
          // The iterator's callback builds the same command as CommandWhenChanged but runs it at
          // once with Do(). Each step is 0.5 whatever the current value.
          _displaySizeValue = new LengthIterator(Facade, baseLengthValue, value => new SetViewModelPropertyCommand(Facade, this.GetPropOrField(nameof(_frameSize)), new List<Toy> { Toy }, toyVm => toyVm, value, () => Strings.SetFrameSize).Do()) { StepSizeFunction = x => 0.5 };
        }

        return _displaySizeValue;
      }
    }

    [Property(Group.None, true, 50, compositeGroup: CompositeGroup.GraphicSizeDisplay)]
    public BoolValue UseDefaultDisplaySizeValue {
      get {
        if (_useDefaultDisplaySizeValue == null) {
          // Toggling writes only _useDefaultFrameSize through a named-field command. _frameSize is
          // kept, so turning the default off brings back the earlier per-frame size.
          _useDefaultDisplaySizeValue = new BoolValue(() => Strings.Use_Default, DisplayPropertyTooltip.None) {
            DataSource = () => _useDefaultFrameSize,
            CommandWhenChanged = value => new SetViewModelPropertyCommand(Facade, this.GetPropOrField(nameof(_useDefaultFrameSize)), new List<Toy> { Toy }, toyVm => toyVm, value, () => Strings.ToggleDefaultFrameSize)
          }
          ;
        }

        return _useDefaultDisplaySizeValue;
      }
    }

    private LengthIterator _displaySizeValue;
    private BoolValue _useDefaultDisplaySizeValue;

    #endregion

    #region Geometry Properties

    [Property(Group.Geometry, true, 5, "ToyTransformTemplate")]
    public new TransformValue Transform => GetTransformDisplayProperty(true);

    private DirectionBindable _directionBindable;
    [Composite(CompositeGroup.Direction, order: 70)]
    [Drillable(Group.Geometry)]
    public DirectionBindable DirectionBindable => _directionBindable ??= new DirectionBindable(Facade, this, () => Facade.PropertyPanelViewModel);

    [Property(Group.Geometry_ProjectedAngles, true, 0, "ToyProjectedAnglesTemplate")]
    public ProjectedAnglesValue ProjectedAngles => GetProjectedAnglesDisplayProperty();

    private ButtonValue _makeFrameActive;
    [Property(Group.None, true, 100, template: "ButtonNoLabel")]
    public ButtonValue MakeFrameActive {
      get {
        if (_makeFrameActive == null) {
          // The button is disabled while this toy is already the working frame. Each click creates
          // a new SetWorkingFrameCommand for this toy.
          _makeFrameActive = new ButtonValue(() => Strings.Make_Active_Frame, () => Strings.Make_Active_Frame, DisplayPropertyTooltip.None, HorizontalAlignment.Center) {
            OnUserClicked = () => new SetWorkingFrameCommand(Facade, Toy),
            EnabledCheck = () => Facade.Building.Converter.WorkingFrameToy.Equals(Toy) == false
          }
          ;
        }

        return _makeFrameActive;
      }
    }

    #endregion

    public override List<IUserAction> GetMenuItems()
    {
      // The working-frame action is added after the base menu items, on the list returned by the
      // base call.
      List<IUserAction> items = base.GetMenuItems();
      items.Add(new SetWorkingFrameUserAction { Facade = Facade });
      return items;
    }

    /// <summary>
    /// Created on first read and cached in the inherited _calloutInfo field. "CalloutFrame" selects
    /// the callout's resource.
    /// </summary>
    public override ICalloutInformation CalloutInfo => _calloutInfo ??= new PhysicalToyCalloutInformation(Toy, "CalloutFrame");
  }
}
