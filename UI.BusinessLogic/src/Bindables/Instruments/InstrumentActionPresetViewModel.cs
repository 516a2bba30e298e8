namespace UI.BusinessLogic.Bindables.Instruments
{
  using System.Diagnostics;
  using UI.BusinessLogic.DisplayProperties;
  using UI.Interfaces.Attributes;
  using UI.Interfaces.Data;
  using UI.Localization;
  using UI.Settings;
  using UI.BusinessLogic.Commands;
  using UI.BusinessLogic.ViewModels.Base;

  using GARSALIA.Core;

  /// <summary>
  /// View model wrapping an instrument preset
  /// </summary>
  [DebuggerDisplay("{Preset.Name}")]
  public class InstrumentActionPresetViewModel : RefreshableVmBase
  {
    /// <summary>
    /// The wrapped facade
    /// </summary>
    private readonly IFacade _facade;

    /// <summary>
    /// Gets the wrapped preset
    /// </summary>
    public InstrumentActionPreset Preset { get; }

    /// <summary>
    /// Backing field for <see cref="Name"/>
    /// </summary>
    protected TextValue _name;

    /// <summary>
    /// Backing field for <see cref="DeleteSelectedPreset"/>
    /// </summary>
    private ButtonValue _deleteSelectedPreset = null;

    /// <summary>
    /// Any updates due to locally pushed commands will require all the current parameter iterators to be refreshed so they show correct Ranges etc.
    /// </summary>
    private readonly SetInstrumentActionParametersViewModel _refreshable = null;

    /// <summary>
    /// A view model wrapper a setting preset for an instrument.
    /// </summary>
    /// <param name="facade">The wrapped facade</param>
    /// <param name="preset">The preset being wrapper</param>
    /// <param name="refreshable">Any updates due to locally pushed commands will require all the current parameter iterators to be refreshed so they show correct Ranges etc.</param>
    public InstrumentActionPresetViewModel(IFacade facade, InstrumentActionPreset preset, SetInstrumentActionParametersViewModel refreshable) : base()
    {
      // The refreshable is handed on to every delete command, so the parameter view can be
      // refreshed after a preset is removed.
      _facade = facade;
      _refreshable = refreshable;
      Preset = preset;
    }

    /// <summary>
    /// Gets name for <see cref="Preset"/>
    /// </summary>
    [Refreshable]
    public ITextValue Name
    {
      get
      {
        // Built once on first read and then reused, so the edit callbacks keep pointing at this
        // one instance.
        if (_name == null)
        {
          _name = new TextValue(() => _facade, () => Strings.Preset_Name, DisplayPropertyTooltip.None)
          {
            DataSource = () => Preset.Name,
            OnUserChanged = () =>
            {
              // The rename is applied as a command through the facade instead of by writing
              // Preset.Name directly, and it uses the value being edited, not the committed one.
              return new SetPropertyOrFieldCommand(_facade, Preset.Yield(), nameof(InstrumentActionPreset.Name), _name.BuildingValue);
            },
          };
        }

        return _name;
      }
    }

    /// <summary>
    /// Gets clickable value for deleting the <see cref="Preset"/>
    /// </summary>
    [Refreshable]
    public ButtonValue DeleteSelectedPreset
    {
      get
      {
        if (_deleteSelectedPreset == null)
        {
          _deleteSelectedPreset = new ButtonValue(() => "DeletePreset", () => "DeletePreset", DisplayPropertyTooltip.None, HorizontalAlignment.Center)
          {
            OnUserClicked = () =>
            {
              // A new delete command is made on each click; the refreshable is passed so the
              // remaining parameter wrappers can be refreshed once the preset is gone.
              return new DeleteInstrumentPresetCommand(_facade, Preset, _refreshable);
            },
            EnabledCheck = () => false == Preset.IsDefault, // Disabled when viewing the default preset
          };
        }

        // Only the default preset has its delete button disabled; every other preset can be
        // deleted.
        return _deleteSelectedPreset;
      }
    }
  }
}
