using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Localization;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Transfers live instrument state from one instrument to another
    /// These jump instructions have consumed instruments and producted the destination results instruments. 
    /// In the case that no destination instrument is specified in the jump instruction then a new instrument 
    /// with the same instrument model as the instrumentfrom is placed in the project and is jumped to.
    /// </summary>
    public class JumpInstrumentCommand : CommandBase
    {
        private readonly List<JumpInstrumentInstruction> _jumpInstructions;

        /// <summary>
        /// Rebuilt on every read, in the order the instructions were run; empty until Do has run.
        /// </summary>
        public List<Instrument> DesinationResults => _cmds.Select(c => c.DestinationInstrument).ToList();

        private readonly List<JumpSingleInstrumentCommand> _cmds = new List<JumpSingleInstrumentCommand>();

        public JumpInstrumentCommand(IFacade facade, List<JumpInstrumentInstruction> jumpInstructions) : base(facade)
        {
            _jumpInstructions = jumpInstructions;
        }

        public JumpInstrumentCommand(IFacade facade, JumpInstrumentInstruction jumpInstructions) : this(facade, jumpInstructions.YieldList())
        {
        }

        public override async Task Do()
        {
            // Each single jump is added only after it succeeds, so a failure leaves _cmds holding
            // only completed jumps.
            foreach (var jumpInst in _jumpInstructions)
            {
                var jumpSingleInstrument = new JumpSingleInstrumentCommand(Facade, jumpInst);
                await jumpSingleInstrument.Do();
                _cmds.Add(jumpSingleInstrument);
            }
        }

        public override async Task Undo()
        {
            // Reverses the list in place, so Undo and Redo alternate the order: Undo runs newest
            // first and Redo then restores the original order.
            _cmds.Reverse();
            foreach (JumpSingleInstrumentCommand c in _cmds)
            {
                await c.Undo();
            }
        }

        public override async Task Redo()
        {
            _cmds.Reverse();
            foreach (JumpSingleInstrumentCommand c in _cmds)
            {
                await c.Redo();
            }
        }

        public override string Description { get { return Strings.Jump_Instrument; } set { } }
    }
}
