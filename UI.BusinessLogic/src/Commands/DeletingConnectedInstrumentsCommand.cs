/*
 * Before toys are deleted, disconnects any connected instruments among them through a nested
 * DisconnectInstrumentCommand. Undo reverses that disconnect if one was made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.Data.Data;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.Commands
{
    public class DeletingConnectedInstrumentsCommand : CommandBase
    {
        private DisconnectInstrumentCommand _disconnectCommand;

        public IEnumerable<IToyViewModel> ToysToBeDeleted { get; }

        public DeletingConnectedInstrumentsCommand(Interfaces.Data.IFacade facade, IEnumerable<IToyViewModel> toysToBeDeleted)
            : base(facade)
        {
            ToysToBeDeleted = toysToBeDeleted;
        }

        public override async Task Do()
        {
            // Only instrument view models with Connected set are kept. Distinct drops repeated
            // view models before each one is mapped to its Toy.
            var connectedInstruments = ToysToBeDeleted.OfType<IInstrumentToyViewModel>().Where(i => i.Connected)
                .Distinct().Select(vm => vm.Toy).ToList();
            // With no connected instruments, no nested command is created, and the null field then
            // makes Undo do nothing.
            if (connectedInstruments.Any())
                _disconnectCommand = await DoNestedCommand(new DisconnectInstrumentCommand(Facade, connectedInstruments));
        }

        public override async Task Undo()
        {
            if (_disconnectCommand != null)
            {
                await _disconnectCommand.Undo();
            }
        }

        public override string Description { get; set; }
    }
}
