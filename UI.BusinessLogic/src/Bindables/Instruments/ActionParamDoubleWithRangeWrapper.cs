/*
 * Wraps a ranged double instrument parameter as a view model with one lazily built unitless editor
 * bounded by the parameter's min and max. User edits are written to the parameter and then
 * followed by UpdateParent. The value captured at construction backs PendingChanges and Cancel,
 * while defaultValue backs OtherThanDefault and SetToDefault. Both comparisons use a tolerance
 * check. The stored units profile supplies unit labels and feeds ParameterUnitsProfile for
 * subclasses.
 */
namespace UI.BusinessLogic.Bindables.Instruments
{
  using System;
  using UI.BusinessLogic.Commands;
  using UI.BusinessLogic.DisplayProperties;
  using UI.BusinessLogic.Helpers;
  using UI.Interfaces.Attributes;
  using UI.Interfaces.Commands.Base;
  using UI.Interfaces.Data;
  using UI.Localization;

  using GARSALIA.Core;
  using GARSALIA.Instruments;

  /// <summary>
  /// View model wrapper for <see cref="ActionParamDoubleWithRange"/>
  /// </summary>
  public class ActionParamDoubleWithRangeWrapper : ActionParameterWrapper<ActionParamDoubleWithRange>
  {
    /// <summary>
    /// Lazy backking field
    /// </summary>
    private UnitlessValue _unitlessValue = null;

    /// <summary>
    /// This snapshot is taken in the constructor and is 0.0 when no parameter was given.
    /// </summary>
    double _startingValue;

    public readonly UnitsProfile _unitsProfile;

    public ActionParamDoubleWithRangeWrapper(IFacade facade, ActionParamDoubleWithRange actionParameter, UnitsProfile unitsProfile) : base(facade, actionParameter)
    {
      _unitsProfile = unitsProfile;
      _startingValue = ActionParameter?.value ?? 0.0;
    }

    // e.g. if override any user measurement unit prefs for something contained in the instrument config file
    public UnitsProfile ParameterUnitsProfile => GetUnitsProfileForInstrumentAction(_unitsProfile, ActionParameter);

    /// <summary>
    /// Gets an iterator for cycling through float values.
    /// </summary>
    [Refreshable]
    public virtual object DisplayProperty => _unitlessValue ?? (_unitlessValue = new UnitlessValue(() => _facade, () => Label, DisplayPropertyTooltip.None, ActionParameter.isReadOnly)
    {
      MinValue = ActionParameter.min,
      MaxValue = ActionParameter.max,
      DataSource = () => ActionParameter.value,
      OnUserChanged = () =>
      {
        ActionParameter.SetValue(_unitlessValue.BuildingValue);
        // Refresh the underlying parent action of this parameter iterator
        UpdateParent();
        return null;
      }
    });

    /// <summary>
    /// The base refresh also refreshes ExposedParameterValue, so whatever a subclass returns from
    /// DisplayProperty is what gets refreshed.
    /// </summary>
    public override object ExposedParameterValue => DisplayProperty;

    /// <summary>
    /// The tolerance keeps tiny floating-point drift from marking the value as changed.
    /// </summary>
    public override bool OtherThanDefault => !DoubleExtensionMethods.IsEqualWithinTolerance(ActionParameter.value, ActionParameter.defaultValue);

    public override void SetToDefault()
    {
      ActionParameter.value = ActionParameter.defaultValue;
    }

    protected override void Cancel()
    {
      ActionParameter.value = _startingValue;
    }

    public override bool PendingChanges => !DoubleExtensionMethods.IsEqualWithinTolerance(_startingValue, ActionParameter.value);

    /// <summary>
    /// This is false until DisplayProperty has been read once, because a null result does not equal
    /// false.
    /// </summary>
    public override bool IsValid => _unitlessValue?.DisplayValueIsInvalid == false;

    protected override string GetLabelName()
    {
      if (ActionParameter != null)
      {
        // The default branch returns an empty label when the editor is a UnitlessValue and
        // otherwise breaks out to the exception. Fixed-unit cases print the enum member name, so
        // length_meter gives "(Meter)".
        switch (ActionParameter.unitType)
        {
          default:
            if (DisplayProperty is UnitlessValue)
            {
              return ActionParameter.unitType == InstrumentActionParameter.UnitType.TIME_SECOND
                ? $"({Strings.x_sec})"
                : "";
            }
            break;
          case InstrumentActionParameter.UnitType.length:
            return $"({_unitsProfile.LengthUnits.GetLocalizationKey().Translate()})";
          case InstrumentActionParameter.UnitType.length_meter:
            return $"({UnitOfLength.UnitType.Meter})";
          case InstrumentActionParameter.UnitType.time_sec:
            return $"({UnitOfTime.UnitType.Seconds})";
          case InstrumentActionParameter.UnitType.TIME_SECOND:
            return $"({Strings.x_sec})";
          case InstrumentActionParameter.UnitType.TIME_MINUTES:
            return $"({UnitOfTime.UnitType.Minutes})";
          case InstrumentActionParameter.UnitType.angle:
            return $"({(_unitsProfile.AngleUnits).GetLocalizationKey().Translate()})";
          case InstrumentActionParameter.UnitType.angle_milliRad:
            return $"({Strings.mrad})";
          case InstrumentActionParameter.UnitType.angle_arcsecond:
            return $"({Strings.arcsec})";
        }
      }

      // Reached when ActionParameter is null, or when the default branch finds an editor that is
      // not a UnitlessValue.
      throw new ArgumentOutOfRangeException();
    }
  }
}
