/*
 * Asks the live instrument behind a cubby to take one measurement. A false result becomes a
 * CommandFailureException with an empty message. The command reports itself as not undoable, and
 * its Description has no default in this class.
 */
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class TakeInstrumentMeasurementCommand : CommandBase
    {
        #region Implementation of ICommandBase
        public override string Description { get; set; }
        #endregion

        #region Constructor
        public TakeInstrumentMeasurementCommand(IFacade facade, Cubby instrumentCubby) : base(facade)
        {
            InstrumentCubby = instrumentCubby;
        }
        #endregion

        #region Public Properties
        public Cubby InstrumentCubby { get; private set; }

        /// <summary>
        /// A measurement taken on the instrument is not reversed by this command, so it reports
        /// itself as not undoable.
        /// </summary>
        protected override bool Undoable => false;
        #endregion

        #region Overrides of CommandBase
        public override async Task Do()
        {
            // Waits for the instrument toy to be wrapped in its view model before reaching the
            // live instrument.
            var instrumentVm = Facade.WaitForToyToBeWrapped(InstrumentCubby.GetToy()) as InstrumentToyViewModel;
            bool success = instrumentVm.LiveInstrumentVM.LiveInstrument.TakeMeasurement();
            if (!success)
            {
                throw new CommandFailureException(string.Empty);
            }
        }
        #endregion
    }
}
