/*
 * Swaps instruments to new connection attributes. For each instrument in the map, it applies the
 * new attributes and add-in info to the instrument's view model and connects it with a directly
 * run ConnectInstrumentCommand. It then records that connect command together with the old
 * attributes and raises a cosmetic change. Undo walks the record, undoes each connect that
 * produced a connection, and reapplies the old attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Instruments;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.ViewModels.Toys;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SwapInstrumentCommand : CommandBase
    {
        private readonly Dictionary<Instrument, ConnectionAttributes> _toSwap;
        /// <summary>
        /// Each entry holds the connect command run for an instrument, the attributes it had before
        /// the swap, and the instrument itself.
        /// </summary>
        private List<(ConnectInstrumentCommand, ConnectionAttributes, Instrument)> _previousConnectionParameters = new();

        public SwapInstrumentCommand(IFacade facade, Dictionary<Instrument, ConnectionAttributes> toSwap) : base(facade)
        {
            _toSwap = toSwap;
        }

        /// <summary>
        /// Applies the new attributes and returns a copy of the old ones for Undo. The attributes
        /// are applied before the lookup, so a missing add-in puts the old attributes and
        /// InterfacePlugInID back before it throws.
        /// </summary>
        private ConnectionAttributes SetConnectionParametersAndInstInfo(Instrument instrument, ConnectionAttributes connectionAttributes)
        {
            // The model ID is used both as the add-in lookup key and as the instrument's new
            // InterfacePlugInID.
            var id = connectionAttributes.modelID;
            var vm = Facade.WaitForToyToBeWrapped(instrument) as InstrumentToyViewModel;
            // The copy is taken before the view model is overwritten, so it holds the pre-swap
            // attributes.
            var previousConnectionParams = vm.ConnectionAttributes.MakeCopy();
            var previousPlugInID = instrument.InterfacePlugInID;
            vm.SetConnectionParametersOnWrapped(connectionAttributes);
            var instInfo = InstrumentManager.FindAddinInfo(id);
            instrument.InterfacePlugInID = id;

            if (instInfo == null)
            {
                vm.SetConnectionParametersOnWrapped(previousConnectionParams);
                instrument.InterfacePlugInID = previousPlugInID;
                throw new ArgumentOutOfRangeException("Could not find AddInInfo!");
            }

            vm.SetAddInHelper(instInfo);
            vm.UpdateGraphicsOnInstrumentSwap(id);

            return previousConnectionParams;
        }

        public async override Task Do()
        {
            // Clearing first keeps a repeated Do from leaving stale entries for Undo.
            _previousConnectionParameters.Clear();

            foreach (var pair in _toSwap)
            {
                var instrument = pair.Key;
                var connectionAttributes = pair.Value;
                var previousConnectionParams = SetConnectionParametersAndInstInfo(instrument, connectionAttributes);
                var connectSwappedInstrument = new ConnectInstrumentCommand(Facade, new List<Instrument> { instrument });
                // The connect command's Do is called directly rather than nested, and Undo later
                // reads its CanUndo and ConnectedInstruments.
                await connectSwappedInstrument.Do();
                _previousConnectionParameters.Add((connectSwappedInstrument, previousConnectionParams, instrument));
                Building.OnToyCosmeticChange(instrument);
            }
        }

        public async override Task Undo()
        {
            foreach (var (connectInstCmd, previousConnectionParamters, instrument) in _previousConnectionParameters)
            {
                // A connect that found bad inputs or got a false result leaves
                // ConnectedInstruments empty, so there is nothing to disconnect.
                if (connectInstCmd.CanUndo && connectInstCmd.ConnectedInstruments.Any())
                {
                    await connectInstCmd.Undo();
                }

                // The returned copy is ignored here. This call throws if the old model ID has no
                // add-in info.
                SetConnectionParametersAndInstInfo(instrument, previousConnectionParamters);
                Building.OnToyCosmeticChange(instrument);
            }
        }

        public override string Description
        {
            get
            {
                return Strings.Swap_Instrument;
            }
            set
            {
                // no-op
            }
        }
    }
}
