/*
 * Holds the default GDT settings in an options view model while a dialog is shown. Showing the
 * dialog calls BeginEdit on the options. Apply closes the dialog without any further call, so the
 * edits stay. Cancel, and a user cancel, call CancelEdit first and then close.
 */
using Prism.Commands;
using System;
using System.Windows.Input;
using UI.BusinessLogic.ViewModels.Base;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;

namespace UI.Navigation.ViewModels.Dialog
{
  public class DefaultGdtOptionsViewModel : ViewBoss
  {
    private GDTOptionsViewModel _options;

    /// <summary>
    /// Created on first access over the shared GDTSettings profile instance, so every later access
    /// sees the same object and its edit state.
    /// </summary>
    public GDTOptionsViewModel Options => _options ?? (_options = new GDTOptionsViewModel(OverwriteSettingsProfile<GDTSettings>.Instance, false));
    public override string Title { get { return Strings.Defaults; } }

    public DefaultGdtOptionsViewModel()
      : base(new WindowParameters())
    { }

    protected override Action PreviewShow => new Action(() => Options.BeginEdit());

    /// <summary>
    /// CancelEdit runs before the base handler, so the options are rolled back before the base
    /// cancel logic proceeds.
    /// </summary>
    public override void OnUserCanceled()
    {
      CancelClose();
      base.OnUserCanceled();
    }

    public ICommand OnApply => new DelegateCommand(ForceClose);
    public ICommand OnCancel => new DelegateCommand(CancelClose);

    private void CancelClose()
    {
      Options.CancelEdit();
      ForceClose();
    }
  }
}
