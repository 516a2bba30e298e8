/*
 * Holds a project's display units, decimal counts and rounding mode. The starting values come from
 * application settings, and the object round-trips through ISerializable under string keys. Unit
 * types live in an inner UnitsProfile, while decimal counts and rounding mode live in fields of
 * this class. Each property setter writes its value and fires UnitsChanged on EventManager. Both
 * constructors build EventManager and UnitsProfile first, then fill in starting values, then fire
 * once so listeners pick up the initial state.
 */
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Data;
using UI.Settings;
using UI.Settings.Base;

namespace UI.BusinessLogic.Facade
{
  /// <summary>
  /// Per-project units, decimal places and rounding mode, saved with the project. Every change
  /// fires UnitsChanged.
  /// </summary>
  [Serializable]
  public class FacadeUnitsProfile : GarsaliaLightVmBase, IFacadeUnitsProfile, IDisplayFormatter, ISerializable
  {
    private MidpointRounding _roundingMode;
    private int _lengthDecimalsDisplayed;
    private int _angleDecimalsDisplayed;
    private int _pressureDecimalsDisplayed;
    private int _temperatureDecimalsDisplayed;
    private int _scaleDecimalsDisplayed;
    private int _unitlessDecimalsDisplayed;
    private int _timeDecimalsDisplayed;

    /// <summary>
    /// Runs when a saved project is read. It assigns UnitsProfile and the fields directly rather
    /// than through the setters, so no UnitsChanged fires until the single one at the end.
    /// </summary>
    protected FacadeUnitsProfile(SerializationInfo info, StreamingContext context)
    {
      // Base off these settings whenever UnitsProfile has no serialized state
      CommonInit();
      // Seeding from the live application settings first means a key absent from the saved data
      // falls back to the user's current application preference.
      SetInitialValues(true);

      if (info.GetValue("LengthUnits", out UnitOfLength.UnitType lengthUnits))
        UnitsProfile.LengthUnits = lengthUnits;

      if (info.GetValue("AngleUnits", out UnitOfAngle.UnitType angleUnits))
        UnitsProfile.AngleUnits = angleUnits;

      if (info.GetValue("PressureUnits", out UnitOfPressure.UnitType pressureUnits))
        UnitsProfile.PressureUnits = pressureUnits;

      if (info.GetValue("TempUnits", out UnitOfTemperature.UnitType tempUnits))
        UnitsProfile.TemperatureUnits = tempUnits;

      // Each field is written only when its key is found, so a missing key keeps the default.
      if (info.GetValue("RoundingMode", out MidpointRounding roundingMode))
        _roundingMode = roundingMode;

      if (info.GetValue("TempDecimals", out int tempDecimals))
        _temperatureDecimalsDisplayed = tempDecimals;

      if (info.GetValue("LengthDecimals", out int lengthDecimals))
        _lengthDecimalsDisplayed = lengthDecimals;

      if (info.GetValue("AngleDecimals", out int angleDecimals))
        _angleDecimalsDisplayed = angleDecimals;

      if (info.GetValue("PressureDecimals", out int pressureDecimals))
        _pressureDecimalsDisplayed = pressureDecimals;

      if (info.GetValue("ScaleDecimals", out int scaleDecimals))
        _scaleDecimalsDisplayed = scaleDecimals;

      if (info.GetValue("UnitlessDecimals", out int unitlessDecimals))
        _unitlessDecimalsDisplayed = unitlessDecimals;

      // Now that we've filled in our properties, let UiFormatter know
      EventManager.Fire(UnitsEvents.UnitsChanged);
    }

    /// <summary>
    /// These keys must match the ones read in the deserialization constructor. Renaming one makes
    /// data written under the old key load that value from application settings instead.
    /// </summary>
    [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      // Time units and time decimals are not written here, so after a load they come back as
      // Seconds and 3 from SetInitialValues.
      info.AddValue("LengthUnits", LengthUnits);
      info.AddValue("AngleUnits", AngleUnits);
      info.AddValue("PressureUnits", PressureUnits);
      info.AddValue("TempUnits", TemperatureUnits);
      info.AddValue("RoundingMode", _roundingMode);
      info.AddValue("TempDecimals", _temperatureDecimalsDisplayed);
      info.AddValue("LengthDecimals", _lengthDecimalsDisplayed);
      info.AddValue("AngleDecimals", _angleDecimalsDisplayed);
      info.AddValue("PressureDecimals", _pressureDecimalsDisplayed);
      info.AddValue("ScaleDecimals", _scaleDecimalsDisplayed);
      info.AddValue("UnitlessDecimals", _unitlessDecimalsDisplayed);
    }



    /// <summary>
    /// New-project constructor: it takes every starting value from the current application
    /// settings.
    /// </summary>
    public FacadeUnitsProfile()
    {
      CommonInit();
      SetInitialValues(true);

      // Our locally known state was already issued as an event to Facade level but UiFormatter will ignore at that level as it should already be in same default state.. so if we're considered changed here, go ahead and tell UiFormatter
      EventManager.Fire(UnitsEvents.UnitsChanged);
    }

    /// <summary>
    /// Must run before SetInitialValues and before any property is used, since the initial values
    /// and every setter go through UnitsProfile and EventManager.
    /// </summary>
    private void CommonInit()
    {
      EventManager = new EventManager<UnitsEvents>(UnitsEvents.Disposed);
      UnitsProfile = new UnitsProfile();
    }

    /// <summary>
    /// Unlike the setters, this fires UnitsChanged unconditionally, even when every value already
    /// matched the defaults.
    /// </summary>
    public void RestoreDefaults()
    {
      // Here asking for them not to be based on values that might have changed with user changes in save in APP (versus Project as is typically this case)
      SetInitialValues(false);

      EventManager.Fire(UnitsEvents.UnitsChanged);
    }

    /// <summary>
    /// true reads the shared OverwriteSettingsProfile instance, which reflects the user's
    /// application choices. false uses a freshly constructed ApplicationSettings, so no saved
    /// preference applies. Time is not taken from either source and is fixed to Seconds with 3
    /// decimals in both cases.
    /// </summary>
    private void SetInitialValues(bool baseValuesOnApplicationSettings)
    {
      // Base our flavors off the Application level. Doing so at initial project load until any changes has been requested
      var appSettings = baseValuesOnApplicationSettings ? OverwriteSettingsProfile<ApplicationSettings>.Instance : new ApplicationSettings();

      UnitsProfile.LengthUnits = appSettings.LengthUnits;
      UnitsProfile.AngleUnits = appSettings.AngleUnits;
      UnitsProfile.PressureUnits = appSettings.PressureUnits;
      UnitsProfile.TemperatureUnits = appSettings.TemperatureUnits;
      UnitsProfile.TimeUnits = UnitOfTime.UnitType.Seconds;
      _temperatureDecimalsDisplayed = appSettings.TemperatureDecimalsDisplayed;
      _lengthDecimalsDisplayed = appSettings.LengthDecimalsDisplayed;
      _angleDecimalsDisplayed = appSettings.AngleDecimalsDisplayed;
      _scaleDecimalsDisplayed = appSettings.ScaleDecimalsDisplayed;
      _unitlessDecimalsDisplayed = appSettings.UnitlessDecimalsDisplayed;
      _pressureDecimalsDisplayed = appSettings.PressureDecimalsDisplayed;
      _timeDecimalsDisplayed = 3;
      _roundingMode = appSettings.RoundingMode;
    }

    /// <summary>
    /// The only channel through which unit changes are announced. It is created by both
    /// constructors via CommonInit and disposed in OnDispose.
    /// </summary>
    public EventManager<UnitsEvents> EventManager { get; private set; }

    /// <summary>
    /// Holds only the unit types, which the unit properties below read and write. Decimal counts
    /// and rounding mode are kept in this class's own fields.
    /// </summary>
    public UnitsProfile UnitsProfile { get; private set; }

    /// <summary>
    /// Each setter returns early when the value is unchanged, so UnitsChanged fires only on a real
    /// change.
    /// </summary>
    public UnitOfLength.UnitType LengthUnits
    {
      get { return UnitsProfile.LengthUnits; }
      set
      {
        if (value == UnitsProfile.LengthUnits)
          return;

        UnitsProfile.LengthUnits = value;
        EventManager.Fire(UnitsEvents.UnitsChanged);
      }
    }

    public UnitOfAngle.UnitType AngleUnits
    {
      get { return UnitsProfile.AngleUnits; }
      set
      {
        if (value == UnitsProfile.AngleUnits)
          return;

        UnitsProfile.AngleUnits = value;
        EventManager.Fire(UnitsEvents.UnitsChanged);
      }
    }

    public UnitOfPressure.UnitType PressureUnits
    {
      get { return UnitsProfile.PressureUnits; }
      set
      {
        if (value == UnitsProfile.PressureUnits)
          return;

        UnitsProfile.PressureUnits = value;
        EventManager.Fire(UnitsEvents.UnitsChanged);
      }
    }

    public UnitOfTemperature.UnitType TemperatureUnits
    {
      get { return UnitsProfile.TemperatureUnits; }
      set
      {
        if (value == UnitsProfile.TemperatureUnits)
          return;

        UnitsProfile.TemperatureUnits = value;
        EventManager.Fire(UnitsEvents.UnitsChanged);
      }
    }

    /// <summary>
    /// Not serialized, so a time unit chosen here lasts only until the project is reloaded, when it
    /// resets to Seconds.
    /// </summary>
    public UnitOfTime.UnitType TimeUnits
    {
      get { return UnitsProfile.TimeUnits; }
      set
      {
        if (value == UnitsProfile.TimeUnits)
          return;

        UnitsProfile.TimeUnits = value;
        EventManager.Fire(UnitsEvents.UnitsChanged);
      }
    }

    /// <summary>
    /// A MidpointRounding value. For example, 2.5 at zero decimals rounds to 2 under ToEven and to
    /// 3 under AwayFromZero.
    /// </summary>
    public MidpointRounding RoundingMode
    {
      get { return _roundingMode; }
      set
      {
        if (value == _roundingMode)
          return;

        _roundingMode = value;
        EventManager.Fire(UnitsEvents.UnitsChanged);
      }
    }

    /// <summary>
    /// The decimal-count setters below accept any int and enforce no range here; each real change
    /// fires UnitsChanged.
    /// </summary>
    public int LengthDecimalsDisplayed
    {
      get { return _lengthDecimalsDisplayed; }
      set
      {
        if (value == _lengthDecimalsDisplayed)
          return;

        _lengthDecimalsDisplayed = value;
        EventManager.Fire(UnitsEvents.UnitsChanged);
      }
    }

    public int AngleDecimalsDisplayed
    {
      get { return _angleDecimalsDisplayed; }
      set
      {
        if (value == _angleDecimalsDisplayed)
          return;

        _angleDecimalsDisplayed = value;
        EventManager.Fire(UnitsEvents.UnitsChanged);
      }
    }

    public int PressureDecimalsDisplayed
    {
      get { return _pressureDecimalsDisplayed; }
      set
      {
        if (value == _pressureDecimalsDisplayed)
          return;

        _pressureDecimalsDisplayed = value;
        EventManager.Fire(UnitsEvents.UnitsChanged);
      }
    }

    public int TemperatureDecimalsDisplayed
    {
      get { return _temperatureDecimalsDisplayed; }
      set
      {
        if (value == _temperatureDecimalsDisplayed)
          return;

        _temperatureDecimalsDisplayed = value;
        EventManager.Fire(UnitsEvents.UnitsChanged);
      }
    }

    public int ScaleDecimalsDisplayed
    {
      get { return _scaleDecimalsDisplayed; }
      set
      {
        if (value == _scaleDecimalsDisplayed)
          return;

        _scaleDecimalsDisplayed = value;
        EventManager.Fire(UnitsEvents.UnitsChanged);
      }
    }

    public int UnitlessDecimalsDisplayed
    {
      get { return _unitlessDecimalsDisplayed; }
      set
      {
        if (value == _unitlessDecimalsDisplayed)
          return;

        _unitlessDecimalsDisplayed = value;
        EventManager.Fire(UnitsEvents.UnitsChanged);
      }
    }

    /// <summary>
    /// Starts at 3 and is neither saved with the project nor read from application settings.
    /// </summary>
    public int TimeDecimalsDisplayed
    {
      get { return _timeDecimalsDisplayed; }
      set
      {
        if (value == _timeDecimalsDisplayed)
          return;

        _timeDecimalsDisplayed = value;
        EventManager.Fire(UnitsEvents.UnitsChanged);
      }
    }
    protected override void OnDispose()
    {
      // EventManager is set by both constructors through CommonInit, so it is non-null here.
      EventManager.Dispose();
      base.OnDispose();
    }
  }
}
