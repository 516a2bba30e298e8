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
  /// View model wrapper for <see cref="ActionParamInt"/>
  /// </summary>
  public class ActionParamIntWrapper : ActionParameterWrapper<ActionParamInt>
  {
    /// <summary>
    /// Lazy backking field
    /// </summary>
    private IntIterator _displayProperty = null;

    private readonly int _startingValue;

    /// <summary>
    /// A view model wrapper a setting preset for an instrument.
    /// </summary>
    public ActionParamIntWrapper(IFacade facade, ActionParamInt actionParameter) : base(facade, actionParameter)
    {
      _startingValue = ActionParameter.value;
    }

    /// <summary>
    /// Gets an iterator for cycling through int values
    /// </summary>
    [Refreshable]
    public IntIterator DisplayProperty
    {
      get
      {
        if (_displayProperty == null)
        {
          IntValue intValue = new IntValue(() => _facade, () => Label, DisplayPropertyTooltip.None, ActionParameter.isReadOnly)
          {
            DataSource = () => ActionParameter.value,
            CommandWhenChanged = (value) =>
            {
              SetValue(value);
              return null;
            }
          };
          // Only the ranged subtype gets bounds; a plain int is left without a minimum or maximum.
          if (ActionParameter is ActionParamIntWithRange r) // If the int as a set min and max (e.g follow duration time in mins with boundaries), specify these to the interval drop down
          {
            intValue.MaxValue = r.max;
            intValue.MinValue = r.min;
          }

          // The iterator's steps and the direct edit both go through SetValue, so the parent is
          // updated either way.
          _displayProperty = new IntIterator(_facade, intValue, SetValue);
        }

        return _displayProperty;
      }
    }

    public override object ExposedParameterValue => DisplayProperty;

    public override bool OtherThanDefault => ActionParameter.value != ActionParameter.defaultValue;

    public override void SetToDefault()
    {
      ActionParameter.value = ActionParameter.defaultValue;
    }

    protected override void Cancel()
    {
      ActionParameter.value = _startingValue;
    }

    public override bool PendingChanges => _startingValue != ActionParameter.value;

    /// <summary>
    /// Reading DisplayProperty builds it, so the result is never null; the null-conditional has no
    /// effect here.
    /// </summary>
    public override bool IsValid => DisplayProperty?.DisplayProperty.DisplayValueIsInvalid == false;

    private void SetValue(int value)
    {
      // The parent is updated after every change, because the new value can alter other
      // parameters' ranges.
      ActionParameter.SetValue(value);
      // Refresh the underlying parent action of this parameter iterator
      // so you get another parameter interval that reflects the min/max values
      UpdateParent();
    }
  }
}
