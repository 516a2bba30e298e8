/*
 * Holds the default units settings from the shared ApplicationSettings profile in an options view
 * model. The options are created on first use, and BeginEdit is called just before the dialog
 * appears. Apply only closes. Cancel, or a user cancel, calls CancelEdit and then closes.
 */
using System;
using System.Windows.Input;
using Prism.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;

namespace UI.Navigation.ViewModels.Dialog
{
  public class DefaultUnitsProfileViewModel : ViewBoss
  {
    private UnitsOptionsViewModel _options;

    public UnitsOptionsViewModel Options => _options ?? (_options = new UnitsOptionsViewModel(OverwriteSettingsProfile<ApplicationSettings>.Instance, false));
    public override string Title { get { return Strings.Defaults; } }

    public DefaultUnitsProfileViewModel()
      : base(new WindowParameters())
    { }

    protected override Action PreviewShow => new Action(() => Options.BeginEdit());

    public override void OnUserCanceled()
    {
      CancelClose();
      base.OnUserCanceled();
    }

    public ICommand OnApply => new DelegateCommand(ForceClose);
    public ICommand OnCancel => new DelegateCommand(CancelClose);

    /// <summary>
    /// Apply skips this step, so only the cancel paths call CancelEdit.
    /// </summary>
    private void CancelClose()
    {
      Options.CancelEdit();
      ForceClose();
    }
  }
}
