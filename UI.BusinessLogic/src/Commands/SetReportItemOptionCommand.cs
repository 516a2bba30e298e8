/*
 * Sets one option on a report toy's view model as an undoable command: Do and Undo both run the
 * same swap, so the value held in the command is written in and the value it replaces is kept for
 * the next call.
 */
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.ViewModels.Toys.ReportOptions;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings.Base;
using GARSALIA.Data.Metrology;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetReportItemOptionCommand : CommandBase
    {
        private readonly ReportItemOptionsToy _reportToy;
        private readonly int _key;
        /// <summary>
        /// Holds whichever value is not currently applied: the new value before Do runs, the old
        /// value after Do, and the new value again after Undo.
        /// </summary>
        private object _otherValue;
        public override string Description { get => Strings.SetReportOption; set { } }

        public SetReportItemOptionCommand(IFacade facade, object newValue, int key, ReportItemOptionsToy reportToy)
            : base(facade)
        {
            _reportToy = reportToy;
            _key = key;
            _otherValue = newValue;
        }

        public override async Task Do()
        {
            SwapValue();
        }

        public override async Task Undo()
        {
            SwapValue();
        }

        private void SwapValue()
        {
            // If no view model comes back, this throws before _otherValue is touched, so the held
            // value is kept.
            var viewModel = (ReportItemOptionsToyViewModel)Facade.WaitForToyToBeWrapped(_reportToy);
            if (viewModel == null)
                throw new CommandFailureException(Strings.Command_Failure);

            // The current value is read before the held value is written, so a Do followed by an
            // Undo restores the original value exactly.
            var prevValue = _otherValue;
            _otherValue = viewModel.GetReportOption(_key);
            viewModel.SetReportOption(_key, prevValue);
            Facade.RequestRefresh(viewModel);
        }
    }
}
