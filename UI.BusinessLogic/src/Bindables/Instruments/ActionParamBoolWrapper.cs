namespace UI.BusinessLogic.Bindables.Instruments
{
  using System;
  using UI.BusinessLogic.Commands;
  using UI.BusinessLogic.DisplayProperties;
  using UI.Interfaces.Attributes;
  using UI.Interfaces.Commands.Base;
  using UI.Interfaces.Data;

  using GARSALIA.Instruments;

  /// <summary>
  /// View model wrapper for <see cref="ActionParamBool"/>
  /// </summary>
  public class ActionParamBoolWrapper : ActionParameterWrapper<ActionParamBool>
  {
    /// <summary>
    /// Lazy backking field
    /// </summary>
    private BoolValue _displayProperty = null;

    private readonly bool _startingValue;

    /// <summary>
    /// A view model wrapper a setting preset for an instrument.
    /// </summary>
    public ActionParamBoolWrapper(IFacade facade, ActionParamBool actionParamBool) : base(facade, actionParamBool)
    {
      // Captured once at construction; Cancel and PendingChanges compare against this value, not
      // against defaultValue.
      _startingValue = ActionParameter.value;
    }

    /// <summary>
    /// Gets an iterator for cycling through int values
    /// </summary>
    [Refreshable]
    public BoolValue DisplayProperty =>
      _displayProperty ?? (_displayProperty = new BoolValue(() => Label, DisplayPropertyTooltip.None)
      {
        DataSource = () => ActionParameter.value,
        OnUserChanged = () =>
        {
          ActionParameter.SetValue(_displayProperty.BuildingValue);
          // Refresh the underlying parent action of this parameter iterator
          // so you get another parameter interval that reflects the min/max values
          UpdateParent();
          return null;
        }
      });

    public override object ExposedParameterValue => DisplayProperty;

    public override bool OtherThanDefault => ActionParameter.value != ActionParameter.defaultValue;

    public override void SetToDefault()
    {
      // The value is written straight to the field, skipping SetValue and UpdateParent; callers
      // must refresh afterwards.
      ActionParameter.value = ActionParameter.defaultValue;
    }

    protected override void Cancel()
    {
     ActionParameter.value = _startingValue;
    }

    public override bool PendingChanges => _startingValue != ActionParameter.value;

    public override bool IsValid => true;
  }
}
