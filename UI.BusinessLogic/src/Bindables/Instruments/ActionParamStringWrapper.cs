namespace UI.BusinessLogic.Bindables.Instruments
{
  using UI.BusinessLogic.Commands;
  using UI.BusinessLogic.DisplayProperties;
  using UI.Interfaces.Attributes;
  using UI.Interfaces.Commands.Base;
  using UI.Interfaces.Data;
  using UI.Localization;

  using GARSALIA.Instruments;

  /// <summary>
  /// View model wrapper for <see cref="ActionParamString"/>
  /// </summary>
  public class ActionParamStringWrapper : ActionParameterWrapper<ActionParamString>
  {
    /// <summary>
    /// Lazy backking field
    /// </summary>
    private TextValue _displayProperty = null;

    private readonly string _startingValue;

    /// <summary>
    /// A view model wrapper a setting preset for an instrument.
    /// </summary>
    public ActionParamStringWrapper(IFacade facade, ActionParamString actionParameter) : base(facade, actionParameter)
    {
      _startingValue = ActionParameter.value;
    }

    /// <summary>
    /// Gets an iterator for cycling through int values
    /// </summary>
    [Refreshable]
    public TextValue DisplayProperty =>
      _displayProperty ?? (_displayProperty = new TextValue(() => _facade, () => Label, DisplayPropertyTooltip.None, ActionParameter.isReadOnly)
      {
        DataSource = () => ActionParameter.value.Translate(),
      });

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

    /// <summary>
    /// This is an ordinal string comparison, and the starting value is the untranslated one.
    /// </summary>
    public override bool PendingChanges => _startingValue != ActionParameter.value;

    public override bool IsValid => true;
  }
}
