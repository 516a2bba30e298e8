/*
 * Wraps one MeasurementCountSetting as two bindable values: an on/off toggle and an integer limit.
 * Both read from and write to the wrapped setting directly. Switching the toggle requests a
 * refresh of this object, and the limit's enabled state is computed from the same IsEnabled flag.
 */
using UI.BusinessLogic.Bindables;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels.Base;
using UI.Interfaces.Attributes;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;

namespace UI.Navigation.ViewModels.Dialog
{
  public class MeasurementCountSettingBindable : ViewModelBase
  {
    #region Fields

    private BoolValue _countEnabledDisplay;
    private IntIterator _measurementLimit;

    #endregion Fields

    #region Properties

    public MeasurementCountSetting MeasurementCountSetting { get; }

    /// <summary>
    /// BuildingValue is the value the user has just picked. It is copied to IsEnabled, and a
    /// refresh is then requested because MeasurementLimit's EnabledCheck depends on that flag.
    /// </summary>
    [Refreshable]
    public BoolValue CountEnabledDisplay => _countEnabledDisplay ?? (_countEnabledDisplay = new BoolValue(() => Strings.Desired_Point_Count)
    {
      DataSource = () => MeasurementCountSetting.IsEnabled,
      OnUserChanged = () =>
      {
        MeasurementCountSetting.IsEnabled = _countEnabledDisplay.BuildingValue;
        Facade.RequestRefresh(this);
        return null;
      }
    });

    [Refreshable]
    public IntIterator MeasurementLimit
    {
      get
      {
        if (_measurementLimit == null)
        {
          // The label is the translated MeasurementLimitType, so the caption follows the kind of
          // limit. The field is editable only while counting is enabled.
          var i = new IntValue(() => Facade, () => MeasurementCountSetting.MeasurementLimitType.Translate())
          {
            DataSource = () => MeasurementCountSetting.MeasurementLimit,
            EnabledCheck = () => MeasurementCountSetting.IsEnabled,
            CommandWhenChanged = value =>
            {
              MeasurementCountSetting.MeasurementLimit = value;
              return null;
            }
          };
          // Edits through the IntIterator and edits through the wrapped IntValue both write to
          // MeasurementLimit, so the two paths end in the same setting.
          _measurementLimit = new IntIterator(Facade, i, value => MeasurementCountSetting.MeasurementLimit = value);
        }
        return _measurementLimit;
      }
    }

    #endregion Properties

    #region Constructors

    public MeasurementCountSettingBindable(MeasurementCountSetting measurementCountSetting)
    {
      MeasurementCountSetting = measurementCountSetting;
    }

    #endregion Constructors
  }
}
