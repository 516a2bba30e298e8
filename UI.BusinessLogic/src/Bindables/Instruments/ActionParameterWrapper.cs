namespace UI.BusinessLogic.Bindables.Instruments
{
  using System;
  using GARSALIA.Core;
  using GARSALIA.Data.Metrology;
  using GARSALIA.Instruments;
  using UI.Interfaces.Data;
  using UI.Localization;
  using UI.BusinessLogic.Helpers;
  using UI.BusinessLogic.ViewModels.Base;

  /// <summary>
  /// Base interface for action parameter wrappers
  /// </summary>
  public abstract class ActionParameterWrapper<TActionParam> : RefreshableVmBase, IActionParameterWrapper where TActionParam : InstrumentActionParameter
  {
    /// <summary>
    /// The wrapped facade
    /// </summary>
    protected readonly IFacade _facade;

    private TActionParam _actionParameter = null;

    /// <summary>
    /// A view model wrapper a setting preset for an instrument.
    /// </summary>
    protected ActionParameterWrapper(IFacade facade, TActionParam actionParameter)
    {
      _facade = facade;
      _actionParameter = actionParameter;
    }

    /// <summary>
    /// Set by the owner of the wrapper after construction; the value setters call it without a null
    /// check, so it must be assigned before the user edits anything.
    /// </summary>
    public Action UpdateParent { get; set; }

    public abstract object ExposedParameterValue { get; }

    /// <summary>
    /// Gets true if the parameter has been modified and the new value is different from the starting value
    /// </summary>
    public abstract bool OtherThanDefault { get; }

    /// <summary>
    /// Sets back to initial value
    /// </summary>
    public abstract void SetToDefault();

    /// <summary>
    /// Refreshes data binding
    /// </summary>
    public override void ProcessorRefresh()
    {
      base.ProcessorRefresh();
      // OtherThanDefault and PendingChanges are computed properties with no setter to raise a
      // change, so bindings are told here.
      RaisePropertyChanged(nameof(OtherThanDefault));
      RaisePropertyChanged(nameof(PendingChanges));
      //ExposedParameterValue is not a [Refreshable] so it is not getting refreshed by the ProcessorRefresh, so call it manually:
      (ExposedParameterValue as IRefreshable)?.ProcessorRefresh();
    }

    public TActionParam ActionParameter
    {
      get => _actionParameter;
      set
      {
        // Swapping in a new parameter refreshes at once, so the bound displays reread values from
        // the new object.
        _actionParameter = value;
        ProcessorRefresh();
      }
    }

    /// <summary>
    /// Gets the wrapped instrument action parameter.
    /// </summary>
    public InstrumentActionParameter InstrumentActionParameter => ActionParameter;

    /// <summary>
    /// Gets the wrapped instrument action parameter display name.
    /// </summary>
    public string Label => ActionParameter.displayName.Translate();

    public bool IsReadOnly => InstrumentActionParameter.isReadOnly;

    public bool IsVisible => InstrumentActionParameter.showMe;

    public abstract bool PendingChanges { get; }

    public abstract bool IsValid { get; }

    /// <summary>
    /// Only ranged doubles get unit requirements; any other parameter type gets an empty profile.
    /// JOB_ units copy the instrument's profile, and the other units pin a fixed unit type.
    /// </summary>
    public static UnitsProfile GetUnitsProfileForInstrumentAction(UnitsProfile instrumentProfile, InstrumentActionParameter actionParamter)
    {
      var paramUnitsProfile = new UnitsProfile();
      if (actionParamter is ActionParamDoubleWithRange actionParam)
      {
        switch (actionParam.unitType)
        {
          case InstrumentActionParameter.UnitType.unitless:
          case InstrumentActionParameter.UnitType.TIME_SECOND:
            // An empty profile leaves the units at whatever the UnitsProfile defaults to.
            break; // No profile requirements
          case InstrumentActionParameter.UnitType.length:
            paramUnitsProfile.LengthUnits = instrumentProfile.LengthUnits;
            break;
          case InstrumentActionParameter.UnitType.length_meter:
            paramUnitsProfile.LengthUnits = UnitOfLength.UnitType.Meter;
            break;
          case InstrumentActionParameter.UnitType.time_sec:
            paramUnitsProfile.TimeUnits = UnitOfTime.UnitType.Seconds;
            break;
          case InstrumentActionParameter.UnitType.TIME_MINUTES:
            paramUnitsProfile.TimeUnits = UnitOfTime.UnitType.Minutes;
            break;
          case InstrumentActionParameter.UnitType.angle:
            paramUnitsProfile.AngleUnits = instrumentProfile.AngleUnits;
            break;
          case InstrumentActionParameter.UnitType.angle_milliRad:
            paramUnitsProfile.AngleUnits = UnitOfAngle.UnitType.MilliRadians;
            break;
          case InstrumentActionParameter.UnitType.angle_arcsecond:
            paramUnitsProfile.AngleUnits = UnitOfAngle.UnitType.ArcSeconds;
            break;
          default:
            // Unit types not listed here, PERCENT among them, throw, so a ranged double with such
            // a unit must never reach this method.
            throw new ArgumentOutOfRangeException();
        }
      }

      return paramUnitsProfile;
    }

    public string LabelName => GetLabelName();

    protected virtual string GetLabelName()
    {
      return "";
    }

    public void CancelChanges()
    {
      // The value is restored first and refreshed second, so the bindings pick up the restored
      // value.
      Cancel();
      ProcessorRefresh();
    }

    protected abstract void Cancel();
  }
}
