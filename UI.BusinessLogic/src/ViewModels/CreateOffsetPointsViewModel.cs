/*
 * Backs the dialog for creating offset points and keeps its choices in the application settings
 * profile between sessions. The constructor restores both enum modes from their stored strings.
 * Each mode setter writes the enum name back and saves the profile, and a direction change also
 * makes the prompting manager recheck which items can be picked. The distance wrapper reads and
 * writes the stored distance directly. The reverse flag lives only in this instance, and
 * SignedOffsetDistanceInBuilding combines the two.
 */
using System;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Interfaces;
using UI.Interfaces.Attributes;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.BusinessLogic.DisplayProperties;
using UI.Localization;
using UI.BusinessLogic.Facade;
using UI.Settings;
using UI.Settings.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels
{
  public class CreateOffsetPointsViewModel : ViewBoss
  {
    public CreateOffsetPointsViewModel() : base(new WindowParameters(null, false, null, dismissOnScreenCaptured: true, canMaximize: true))
    {
      // The conditional picks Points whenever the stored string does not parse, for example when
      // it is empty or names no member.
      _offsetPointMode =
        Enum.TryParse(OverwriteSettingsProfile<ApplicationSettings>.Instance.OffsetPointCreationMode, out _offsetPointMode)
          ? _offsetPointMode
          : OffsetPointModes.Points;

      // Direction falls back to FromSelection in the same way when its stored string does not
      // parse.
      _offsetDirectionMode =
        Enum.TryParse(OverwriteSettingsProfile<ApplicationSettings>.Instance.OffsetPointDirectionMode, out _offsetDirectionMode)
          ? _offsetDirectionMode
          : OffsetDirectionModes.FromSelection;

    }

    public enum OffsetPointModes
    {
      Points,
      PointFeatures
    }

    public enum OffsetDirectionModes
    {
      FromSelection,
      AlongX,
      AlongY,
      AlongZ
    }

    private OffsetPointModes _offsetPointMode;
    private LengthValue _offsetPointDistance;
    private bool _reversed;
    private BoolValue _reverseOffset;

    public OffsetPointModes OffsetPointMode
    {
      get => _offsetPointMode;
      set
      {
        // The early return avoids rewriting and saving the settings profile when the mode did not
        // change.
        if (value == _offsetPointMode)
          return;
        _offsetPointMode = value;

        OverwriteSettingsProfile<ApplicationSettings>.Instance.OffsetPointCreationMode = _offsetPointMode.ToString();
        OverwriteSettingsProfile<ApplicationSettings>.Save();

        RaisePropertyChanged();
      }
    }

    [Refreshable]
    public LengthValue OffsetPointDistance
    {
      get
      {
        if (_offsetPointDistance == null)
        {
          // Created on first read; each user edit stores the wrapper's BuildingValue in settings
          // and saves at once, returning null instead of a command.
          _offsetPointDistance = new LengthValue(() => Facade, () => Strings.Offset)
          {
            DataSource = () => OverwriteSettingsProfile<ApplicationSettings>.Instance.OffsetPointDistance,
            OnUserChanged = () =>
            {
              OverwriteSettingsProfile<ApplicationSettings>.Instance.OffsetPointDistance =
                _offsetPointDistance.BuildingValue;
              OverwriteSettingsProfile<ApplicationSettings>.Save();
              return null;
            },
            MinValue = 0
          };
        }
        return _offsetPointDistance;
      }
    }

    public BoolValue ReverseOffset
    {
      get
      {
        if (_reverseOffset == null)
        {
          // Created on first read and backed by the private _reversed flag rather than by
          // settings, so it resets for each new dialog.
          _reverseOffset = new BoolValue(()=> Strings.Reverse)
                           {
                             DataSource=()=> _reversed,
                             OnUserChanged = () =>
                             {
                               // The flag is flipped rather than copied from the wrapper, so each
                               // user change inverts the stored state.
                               _reversed = !_reversed;
                               return null;
                             }
                           };
        }
        return _reverseOffset;
      }
    }



    private OffsetDirectionModes _offsetDirectionMode;

    public OffsetDirectionModes OffsetDirectionMode
    {
      get => _offsetDirectionMode;
      set
      {
        if (value == _offsetDirectionMode)
          return;
        _offsetDirectionMode = value;
        
        OverwriteSettingsProfile<ApplicationSettings>.Instance.OffsetPointDirectionMode = _offsetDirectionMode.ToString();
        OverwriteSettingsProfile<ApplicationSettings>.Save();

        // Which items may be picked depends on the direction, so selection prompts are rechecked
        // before listeners are notified.
        Facade.PromptingManager.RevalidateSelectableItems();
        RaisePropertyChanged();
      }
    }

    /// <summary>
    /// Example: a distance of 2.5 with ReverseOffset set gives -2.5, and with it unset gives 2.5.
    /// </summary>
    public double SignedOffsetDistanceInBuilding => OffsetPointDistance.BuildingValue * (ReverseOffset.BuildingValue ? -1 : 1);

#region unserved properties

    /// <summary>
    /// Starts as String.Empty so the setter's Equals call has a non-null receiver from the start.
    /// </summary>
    private string _highlightedToyName = String.Empty;

    public string HighlightedToyName
    {
      get { return _highlightedToyName; }
      set
      {
        if (_highlightedToyName.Equals(value))
          return;
        _highlightedToyName = value;
        RaisePropertyChanged();
      }
    }
#endregion
    public override string Title => Strings.Make_Offset_Points;
  }
}
