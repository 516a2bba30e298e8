/*
 * Offers a connection-settings dialog for a single selected instrument that has no live connection
 * yet but does expose connection parameters. The same selection check decides whether the command
 * is enabled and is run again on execute, so a selection that changed in between simply does
 * nothing.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Bindables.Instruments;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Injection;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Enables the 'Configure Connection' command/menu option.
    /// </summary>
    public class ConfigureConnectionParametersUserAction : UserAction
    {
        public ConfigureConnectionParametersUserAction(IFacade facade) : base(facade) { }

        protected override bool OnCanExecute()
        {
            return ValidateSelection() != null;
        }

        protected override async Task OnExecute()
        {
            var instrument = ValidateSelection();
            if (instrument == null)
                return;

            // The dialog is built from the instrument's view model and awaited until it closes.
            var vm = instrument.GetViewModel<InstrumentToyViewModel>(Facade);
            var connectionVm = new InstrumentConnectionViewModel(vm.ConnectionAttributes, vm.AddInHelper, vm.Toy);
            await connectionVm.Show();
        }

        /// <summary>
        /// Returns null unless exactly one context toy is selected, it is an Instrument, its view
        /// model has no live instrument, and its connection attributes report parameters. For
        /// example, two selected instruments give null, and so does one instrument that is already
        /// live.
        /// </summary>
        private Instrument ValidateSelection()
        {
            List<Toy> contextToys = ContextToys;
            if (contextToys.Count != 1 || !(contextToys[0] is Instrument instrument))
                return null;

            var instVw = (IInstrumentToyViewModel) Facade.ViewModelForToy(instrument);
            if (instVw.LiveInstrument != null || !instVw.ConnectionAttributes.hasConnectionParameters)
                return null;

            return instrument;
        }

        public override string MenuTitle => Localization.Strings.Configure_Connection;

        public override int Priority => 910;
    }
}
