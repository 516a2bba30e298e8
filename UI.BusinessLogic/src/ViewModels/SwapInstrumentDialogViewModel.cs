/*
 * Offers other connections for an instrument that failed to connect and swaps the instrument onto
 * the one the user picks. The constructor replaces each connection's model ID with its add-in
 * model ID, looks up that add-in's info and wraps both for display, preselecting the first entry.
 * Accept runs a swap command for the instrument with the selected connection's parameters and then
 * closes; Cancel only closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments;
using Prism.Commands;
using UI.BusinessLogic.Bindables.Instruments;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Settings.Instruments;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.ViewModels
{
    public class SwapInstrumentDialogViewModel : ViewBoss
    {
        private readonly Instrument _instrumentToSwap;
        private ConnectionAttributesWrapper _selected;

        public List<ConnectionAttributesWrapper> ConnectionsAvailable { get; }

        public SwapInstrumentDialogViewModel(
            List<ConnectionAttributes> connectionsAvailable, Instrument instrumentToSwap) : base(
                new WindowParameters { OwnedBy = null, SizeToContent = true }, null)
        {
            _instrumentToSwap = instrumentToSwap;

            ConnectionsAvailable = new List<ConnectionAttributesWrapper>();

            var vm = (InstrumentToyViewModel)Facade.ViewModelForToy(instrumentToSwap);

            foreach (var c in connectionsAvailable)
            {
                // The caller's ConnectionAttributes entries are changed in place, so their modelID
                // holds the add-in model ID afterwards.
                var addInModel = InstrumentExtensionMethods.GetAddInInfo(c.modelID).ModelId;
                
                c.modelID = addInModel;

                var addInInfo = InstrumentManager.FindAddinInfo(addInModel);

                ConnectionsAvailable.Add(new ConnectionAttributesWrapper(addInInfo, c));
            }

            // First throws on an empty sequence, so at least one connection must be passed in.
            _selected = ConnectionsAvailable.First();
        }

        public ConnectionAttributesWrapper Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                RaisePropertyChanged(nameof(Selected));
            }
        }

        public ICommand Cancel
        {
            get { return new DelegateCommand(ForceClose); }
        }

        public ICommand Accept
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    var connOptions = _selected.ConnectionParams;
                    var addInInfo = _selected.AddInInfo;

                    // The swap command takes a map from instrument to connection; here it holds a
                    // single entry.
                    var swapCommand = new Dictionary<Instrument, ConnectionAttributes> {{_instrumentToSwap, connOptions}};
                    var swap = new SwapInstrumentCommand(Facade, swapCommand);
                    swap.Run();

                    // The dialog closes only after Run returns.
                    ForceClose();
                });
            }
        }

        public override string Title => Strings.Failed_to_Connect;
    }
}
