/*
 * Exposes the level compensator of an instrument's live connection as a BoolValue that the view
 * can show, hide and change. Every lambda looks the view models up again on each call, so the
 * value follows whichever live instrument the facade currently holds.
 */
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.DisplayProperties;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Interfaces.Attributes;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Bindables.Instruments
{
    public class LevelCompensatorBindable : RefreshableVmBase
    {
        private readonly IFacade _facade;

        public Instrument Instrument { get; }
        private BoolValue _levelCompensator;

        /// <summary>
        /// Looked up through the facade on each access; may be null.
        /// </summary>
        private InstrumentToyViewModel InstrumentVm => Instrument.GetViewModel<InstrumentToyViewModel>(_facade);

        /// <summary>
        /// Null when there is no instrument view model or no live instrument.
        /// </summary>
        private LiveInstrumentViewModel LiveInstrumentVm => InstrumentVm?.LiveInstrumentVM;



        public LevelCompensatorBindable(IFacade facade, Instrument instrument)
        {
            _facade = facade;
            Instrument = instrument;

        }

        /// <summary>
        /// Built on first read and reused afterwards.
        /// </summary>
        [Refreshable]
        public BoolValue LevelCompensator
        {
            get
            {
                if (_levelCompensator == null)
                {
                    _levelCompensator = new BoolValue(() => Strings.Level_Compensator, DisplayPropertyTooltip.None);
                    // Yields null when no live instrument exists.
                    _levelCompensator.DataSource = () => LiveInstrumentVm?.LiveInstrument.IsLevelCompOn(InstrumentVm?.InstrumentModelId);
                    // Hidden when no live instrument exists.
                    _levelCompensator.VisibilityCheck = () => LiveInstrumentVm?.LiveInstrument.HasLevelCompensation(InstrumentVm?.InstrumentModelId) ?? false;
                    // Reads BuildingValue when the user changes it, so the command carries the new
                    // state.
                    _levelCompensator.OnUserChanged = () => new SetLevelCompensatorCommand(_facade, Instrument, _levelCompensator.BuildingValue);
                }
                return _levelCompensator;
            }
        }
    }
}
