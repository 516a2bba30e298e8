/*
 * Sets the retro probe on a retro probe tooling type as an undoable change by exchanging values.
 * The command holds whichever probe is not currently applied, and each Swap writes it to the
 * tooling type and keeps the probe it replaced. Do and Undo both call Swap, so each call flips
 * between the two probes. After each swap the instrument's live view model is refreshed and the
 * caller's refresh action runs.
 */
using System;
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings.SettingsModels;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetRetroProbeTypeCommand : CommandBase
    {
        #region Member Data
        private readonly Instrument _instrument;
        private readonly RetroProbeToolingType _probeToolingType;
      /// <summary>
      /// Holds the new probe until the first Swap, then whichever probe is not currently set.
      /// </summary>
      private RetroProbe _otherValue;
      private readonly Action _refreshAction;
      #endregion

      public SetRetroProbeTypeCommand(IFacade facade, Instrument instrument, RetroProbeToolingType probeToolingType, RetroProbe newProbe, Action refreshAction) : base(facade)
      {
          _instrument = instrument;
          _probeToolingType = probeToolingType;
          _otherValue = newProbe;
          _refreshAction = refreshAction;
      }

      private void Swap()
      {
          var tempOffset = _probeToolingType.RetroProbe;
          _probeToolingType.RetroProbe = _otherValue;
          _otherValue = tempOffset;
          // A null view model skips the refresh. The explicit cast still throws if a view model of
          // another type is returned.
          var vm = ((InstrumentToyViewModel)Facade.ViewModelForToy(_instrument))?.LiveInstrumentVM;
          if (vm != null)
              Facade.RequestRefresh(vm);
          
          _refreshAction?.Invoke();

        }

      #region Overrides of CommandBase
      public override async Task Do()
      {
          Swap();
      }

      public override async Task Undo()
      {
          Swap();
      }

      public override string Description
      {
          get => string.Format(Strings.Set__0_, Strings.Retro_Probe);
          set { }
      }
      #endregion
    }
}
