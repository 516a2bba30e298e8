/*
 * Sets an instrument's power lock to a requested value and remembers the previous state so that
 * Undo can put it back. Both Do and Undo wait for the instrument's view model before reaching the
 * live instrument.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class TogglePowerLockCommand : CommandBase
    {
        #region Member Data
        private readonly Instrument _instrument;
        private readonly bool _newValue;
        /// <summary>
        /// Captured in Do before the new value is applied. Undo relies on Do having run first.
        /// </summary>
        private bool _previous;
        #endregion

        #region Constructor
        public TogglePowerLockCommand(IFacade facade, Instrument instrument, bool newValue) : base(facade)
        {
            _instrument = instrument;
            _newValue = newValue;
        }
        #endregion

        #region Private Methods
        private void SetPowerLock(InstrumentToyViewModel instrumentVM, bool value)
        {
            instrumentVM.LiveInstrumentVM.LiveInstrument.TogglePowerLock(value);
        }
        #endregion

        #region Overrides of CommandBase
        public override async Task Do()
        {
            var instrumentVm = Facade.WaitForToyToBeWrapped(_instrument) as InstrumentToyViewModel;
            // Read from the live instrument before the change, so Undo restores the real prior
            // state rather than the opposite of _newValue.
            _previous = instrumentVm.LiveInstrumentVM.LiveInstrument.PowerLockEnabled;
            SetPowerLock(instrumentVm, _newValue);
        }

        public override async Task Undo()
        {
            var instrumentVm = Facade.WaitForToyToBeWrapped(_instrument) as InstrumentToyViewModel;
            SetPowerLock(instrumentVm, _previous);
        }

        public override string Description { get; set; }
        #endregion
    }
}
