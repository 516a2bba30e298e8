/*
 * Menu action that jumps every instrument among the context toys into a new instrument of the same
 * model, through a single JumpInstrumentCommand run.
 */
using GARSALIA.Data.Metrology;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.Localization;
using UI.Interfaces.Data;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class JumpInstrumentUserAction : UserAction
    {
        public JumpInstrumentUserAction(IFacade facade) : base(facade)
        {
        }

        protected override async Task OnExecute()
        {
            // Context toys that are not instruments are ignored; when none remain, the command
            // runs with an empty instruction list.
            List<JumpInstrumentInstruction> jumpInstrCmd = JumpInstrumentInstruction
                .GetJumpInstructionsToNewInstruments(
                ContextToys.OfType<Instrument>().ToList());
            JumpInstrumentCommand cmd = new JumpInstrumentCommand(Facade, jumpInstrCmd);
            await cmd.Run();
        }

        public override string MenuTitle => Strings.Jump;

        public override int Priority => 930;
    }
}
