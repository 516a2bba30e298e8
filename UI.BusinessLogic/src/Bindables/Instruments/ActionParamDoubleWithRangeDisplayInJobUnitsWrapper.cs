/*
 * Picks a unit-aware editor for a ranged double parameter from its unit type. Lengths, angles and
 * times are edited through value objects built on ParameterUnitsProfile, and percentages get a
 * unitless slider. Each editor is built lazily on the first read of DisplayProperty. It reads the
 * parameter's value, writes user edits back through SetValue and then calls UpdateParent. Unit
 * types without a dedicated editor fall back to the base class's unitless editor. IsValid and
 * GetLabelName inspect whichever editor exists, and GetLabelName reads DisplayProperty, so asking
 * for LabelName can itself build the editor.
 */
namespace UI.BusinessLogic.Bindables.Instruments
{
  using System;
  using UI.BusinessLogic.DisplayProperties;
  using UI.BusinessLogic.Helpers;
  using UI.Interfaces.Attributes;
  using UI.Interfaces.Commands.Base;
  using UI.Interfaces.Data;
  using UI.Localization;

  using GARSALIA.Instruments;

  /// <summary>
  /// View model wrapper for <see cref="ActionParamDoubleWithRange"/> whose prefer to have units measured in user prefs.
  /// </summary>
  public class ActionParamDoubleWithRangeDisplayInJobUnitsWrapper : ActionParamDoubleWithRangeWrapper
  {
    /// <summary>
    /// Lazy loading backing field.
    /// </summary>
    private InstrumentAngleValue _angleValue = null;

    /// <summary>
    /// Lazy loading backing field.
    /// </summary>
    private InstrumentLengthValue _lengthValue = null;

    /// <summary>
    /// Lazy loading backing field.
    /// </summary>
    private InstrumentTimeValue _timeValue = null;

    /// <summary>
    /// Lazy loading backing field.
    /// </summary>
    private UnitlessIterator _unitlessSlider = null;


    /// <summary>
    /// Validity comes from the first editor field that is set, checked in the order angle, length,
    /// time, percent. When none of this class's editors has been built yet, the parameter counts as
    /// valid.
    /// </summary>
    public override bool IsValid
    {
      get
      {
        if (_angleValue != null)
        {
          return _angleValue.DisplayValueIsInvalid == false;
        }
        else if (_lengthValue != null)
        {
          return _lengthValue.DisplayValueIsInvalid == false;
        }
        else if (_timeValue != null)
        {
          return _timeValue.DisplayValueIsInvalid == false;
        }
        else if (_unitlessSlider != null)
        {
          return _unitlessSlider.DisplayProperty.DisplayValueIsInvalid == false;
        }
        return true;
      }
    }

    /// <summary>
    /// The units profile goes to the base, which keeps it and derives ParameterUnitsProfile from it
    /// for the editors below.
    /// </summary>
    public ActionParamDoubleWithRangeDisplayInJobUnitsWrapper(IFacade facade, ActionParamDoubleWithRange actionParameter, GARSALIA.Core.UnitsProfile unitsProfile) : base(facade, actionParameter, unitsProfile)
    {
    }

    /// <summary>
    /// Gets the display for the value
    /// </summary>
    [Refreshable]
    public override object DisplayProperty
    {
      get
      {
        // Each branch caches its editor in its own field, so min, max and the read-only flag are
        // copied from the parameter once, when that editor is first built.
        switch (ActionParameter.unitType)
        {
          case InstrumentActionParameter.UnitType.length:
            return _lengthValue ?? (_lengthValue = new InstrumentLengthValue(() => _facade, () => Label, ParameterUnitsProfile, DisplayPropertyTooltip.None, ActionParameter.isReadOnly)
              {
                MinValue = ActionParameter.min,
                MaxValue = ActionParameter.max,
                DataSource = () => ActionParameter.value,
                OnUserChanged = () =>
                {
                  // BuildingValue is the value the user is entering; it is stored first so that
                  // UpdateParent lets the owning action see it.
                  ActionParameter.SetValue(_lengthValue.BuildingValue);
                  UpdateParent();
                  return null;
                }
              });
          // The three angle unit types share one editor and differ only through
          // ParameterUnitsProfile: angle_milliRad gives MilliRadians, angle_arcsecond gives
          // ArcSeconds, and angle takes the instrument profile's AngleUnits.
          case InstrumentActionParameter.UnitType.angle:
          case InstrumentActionParameter.UnitType.angle_milliRad:
          case InstrumentActionParameter.UnitType.angle_arcsecond:
            return _angleValue ?? (_angleValue = new InstrumentAngleValue(() => _facade, () => Label, ParameterUnitsProfile, DisplayPropertyTooltip.None, ActionParameter.isReadOnly)
              {
                MinValue = ActionParameter.min,
                MaxValue = ActionParameter.max,
                DataSource = () => ActionParameter.value,
                OnUserChanged = () =>
                {
                  ActionParameter.SetValue(_angleValue.BuildingValue);
                  UpdateParent();
                  return null;
                }
              });
          // TIME_MINUTES gives a Minutes profile and time_sec a Seconds profile; TIME_SECOND is
          // not listed here and gets the base editor.
          case InstrumentActionParameter.UnitType.TIME_MINUTES:
          case InstrumentActionParameter.UnitType.time_sec:
            return _timeValue ?? (_timeValue = new InstrumentTimeValue(() => _facade, () => Label, ParameterUnitsProfile, DisplayPropertyTooltip.None, ActionParameter.isReadOnly)
              {
                MinValue = ActionParameter.min,
                MaxValue = ActionParameter.max,
                DataSource = () => ActionParameter.value,
                OnUserChanged = () =>
                {
                  ActionParameter.SetValue(_timeValue.BuildingValue);
                  UpdateParent();
                  return null;
                }
              });
          case InstrumentActionParameter.UnitType.percent:
            if (_unitlessSlider == null)
            {
              // One delegate serves both the UnitlessValue and the iterator around it, so a change
              // from either path sets the value and refreshes the parent the same way.
              Func<double, ICommandBase> percentValueCommandWhenChanged = (value) =>
              {
                ActionParameter.SetValue(value);
                UpdateParent();
                return null;
              };
              var percentValue = new UnitlessValue(() => _facade, () => Label, DisplayPropertyTooltip.None, ActionParameter.isReadOnly, -1)
              {
                MinValue = ActionParameter.min,
                MaxValue = ActionParameter.max,
                DataSource = () => ActionParameter.value,
                CommandWhenChanged = percentValueCommandWhenChanged
              };
              _unitlessSlider = new UnitlessIterator(_facade, percentValue, (value) => percentValueCommandWhenChanged(value));
            }

            return _unitlessSlider;
        }

        // Unitless, length_meter, TIME_SECOND and any other unlisted type end up here.
        return base.DisplayProperty;
      }
    }

    protected override string GetLabelName()
    {
      // Unit names for length, angle and time come from the facade's settings units profile,
      // translated through each unit's localization key.
      if (DisplayProperty is InstrumentLengthValue)
      {
        return $"({_facade.Settings.UnitsProfile.LengthUnits.GetLocalizationKey().Translate()})";
      }
      else if (DisplayProperty is InstrumentAngleValue)
      {
        return $"({_facade.Settings.UnitsProfile.AngleUnits.GetLocalizationKey().Translate()})";
      }
      else if (DisplayProperty is InstrumentTimeValue)
      {
        return $"({_facade.Settings.UnitsProfile.TimeUnits.GetLocalizationKey().Translate()})";
      }
      else if (ActionParameter.unitType == InstrumentActionParameter.UnitType.percent)
      {
        return $"({Localization.Strings.Percent})";
      }

      // Other types use the base labels, which can throw ArgumentOutOfRangeException.
      return base.GetLabelName();
    }
  }
}
