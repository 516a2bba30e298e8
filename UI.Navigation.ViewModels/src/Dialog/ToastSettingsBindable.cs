/*
 * Provides three toggles for warning, status and notification toasts. Each toggle reads its flag
 * from the shared ApplicationSettings profile and writes a change straight back to that flag. Each
 * toggle is created once, on first access.
 */
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Localization;
using UI.Settings;
using UI.Settings.Base;

namespace UI.Navigation.ViewModels.Dialog
{
  public class ToastSettingsBindable : RefreshableVmBase
  {
    #region Fields

    private BoolValue _enableWarning;
    private BoolValue _enableStatus;
    private BoolValue _enableNotification;

    #endregion Fields

    #region Properties

    /// <summary>
    /// Evaluated again on every read, so each toggle uses whatever profile instance is current when
    /// it reads or writes.
    /// </summary>
    public ApplicationSettings Settings => OverwriteSettingsProfile<ApplicationSettings>.Instance;

    /// <summary>
    /// DataSource supplies the displayed state and CommandWhenChanged stores a user change. Both
    /// use the same EnableToastWarning flag, so the toggle always mirrors the setting.
    /// </summary>
    [Refreshable]
    public BoolValue EnableWarning => _enableWarning ?? (_enableWarning = new BoolValue(() => Strings.Warnings)
    {
      DataSource = () => Settings.EnableToastWarning,
      CommandWhenChanged = (val => { Settings.EnableToastWarning = val; return null; })
    });

    [Refreshable]
    public BoolValue EnableStatus => _enableStatus ?? (_enableStatus = new BoolValue(() => Strings.Status)
    {
      DataSource = () => Settings.EnableToastStatus,
      CommandWhenChanged = (val => { Settings.EnableToastStatus = val; return null; })
    });

    [Refreshable]
    public BoolValue EnableNotification => _enableNotification ?? (_enableNotification = new BoolValue(() => Strings.Notifications)
    {
      DataSource = () => Settings.EnableToastNotification,
      CommandWhenChanged = (val => { Settings.EnableToastNotification = val; return null; })
    });

    #endregion Properties
  }
}
