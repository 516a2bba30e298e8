namespace UI.BusinessLogic.Bindables.Instruments
{
  using System;
  using UI.BusinessLogic.DisplayProperties;
  using UI.Interfaces.Attributes;
  using UI.Interfaces.Commands.Base;
  using UI.Interfaces.Data;
  using UI.BusinessLogic.Helpers;

  using GARSALIA.Instruments;

  /// <summary>
  /// View model wrapper for <see cref="ActionParamButton"/>
  /// </summary>
  public class ActionParamButtonWrapper : ActionParameterWrapper<ActionParamButton>
  {
    /// <summary>
    /// Updates the <see cref="Action"/> to which this instrument action parameter belongs.
    /// </summary>
    private readonly Action<InstrumentAction> _updateWrappedActionProfile = null;

    /// <summary>
    /// Returns the wrapped action
    /// </summary>
    private readonly Func<InstrumentAction> _getCurrentWorkingActionProfile = null;

    /// <summary>
    /// Lazy backing field
    /// </summary>
    private ButtonValue _displayProperty = null;

    /// <summary>
    /// A view model wrapper a setting preset for an instrument.
    /// </summary>
    public ActionParamButtonWrapper(IFacade facade, ActionParamButton actionParamButton, Func<InstrumentAction> getCurWorkingActionProfile, Action<InstrumentAction> updateWrappedActionProfile) : base(facade, actionParamButton)
    {
      _updateWrappedActionProfile = updateWrappedActionProfile;
      _getCurrentWorkingActionProfile = getCurWorkingActionProfile;
    }

    /// <summary>
    /// Gets a nav command
    /// </summary>
    [Refreshable]
    public ButtonValue DisplayProperty => _displayProperty ?? (_displayProperty = new ButtonValue(() => null, () => Label, DisplayPropertyTooltip.None, HorizontalAlignment.Left) { OnUserClicked = () =>
    {
      // The press goes onto the current working action, not onto this wrapper's parameter, and is
      // looked up by name. A missing name or a different type makes the cast null and throws.
      var curValue = _getCurrentWorkingActionProfile();
      ((curValue.GetParameterByName(ActionParameter.name)) as ActionParamButton).bIsPressed = true;
      // The instrument returns a new action, and that action replaces the wrapped one; the old
      // action is not changed after the press.
      _facade.InstManager.PrimaryHudModel.LiveInstrument.InstrumentActionButtonPress(curValue, out var updatedAction);
      _updateWrappedActionProfile(updatedAction);
      // Refresh with this wrapper's InstrumentActionParameter
      UpdateParent();

      // No command is returned; the press has already been carried out directly.
      return null;
    }
    });

    public override object ExposedParameterValue => DisplayProperty;

    /// <summary>
    /// A button has no value to track, so it is never non-default, never pending and always valid,
    /// and reset and cancel do nothing.
    /// </summary>
    public override bool OtherThanDefault => false;

    public override void SetToDefault()
    {

    }

    protected override void Cancel()
    {

    }

    public override bool PendingChanges => false;

    public override bool IsValid => true;

    // No need to update the Action that holds this InstrumentActionParameter, the "press" is done from the button itself (e.g. the display.OnUserClicked())
  }
}
