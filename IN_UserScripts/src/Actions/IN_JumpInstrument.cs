/*
 * Exposes instrument jumping to scripts. OnGetCommandFromThis puts OldInstrument into a
 * one-element list to build the jump instructions. HarvestResults publishes the first destination
 * result as NewInstrument.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using System.Linq;
using UI.BusinessLogic;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;

namespace IN_UserScripts.Actions
{
  /// <summary>
  /// Jump seleted instrument
  /// </summary>
  [ExposeToScripting(Description = "Jump an Instrument.")]
  public class IN_JumpInstrument : ScriptingCommandWithFacade<JumpInstrumentCommand>
  {
    [InputAttribute("Original instrument.")]
    public IN_Data OldInstrument { get; set; }

    [OutputAttribute("Instrument created - set after Run().")]
    public IN_Data NewInstrument { get; private set; }

    protected override void OnSetThisFromCommand(JumpInstrumentCommand cmd)
    {
      if (cmd == null)
        return;

      // Loading from a command takes the first destination result as OldInstrument through
      // GetViewModel, whereas HarvestResults wraps results directly.
      var result = cmd.DesinationResults?.Select(i => i.GetViewModel().Wrap()).ToList();
      if (result?.Count > 0)
        OldInstrument = result[0];
    }

    protected override JumpInstrumentCommand OnGetCommandFromThis()
    {
      var oldInstrument = OldInstrument?.Object?.GetToy() as GARSALIA.Data.Metrology.Instrument; ;
      JumpInstrumentCommand cmd = null;
      // If OldInstrument is missing or is not an Instrument, null is returned instead of a
      // command.
      if (oldInstrument != null)
      {
        cmd = new JumpInstrumentCommand(Facade, JumpInstrumentInstruction.GetJumpInstructionsToNewInstruments(new System.Collections.Generic.List<GARSALIA.Data.Metrology.Instrument>() { oldInstrument }));
      }
      return cmd;
    }

    protected override void HarvestResults()
    {
      // Results are read only after WaitForChanges returns; with no results, NewInstrument keeps
      // its prior value.
      WaitForChanges();

      var result = _command.DesinationResults?.Select(i => i.Wrap()).ToList();
      if (result?.Count > 0)
        NewInstrument = result[0];
    }
  }
}
