/*
 * Lets scripts add an instrument by its display name. OnGetCommandFromThis looks up the model id
 * for Name among all add-in infos, and OnSetThisFromCommand turns a command's model id back into a
 * name. HarvestResults wraps the first new cubby as NewInstrument.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data;
using IN_UserScripts.Data.Base;
using GARSALIA.Core;
using GARSALIA.Graphics;
using System.ComponentModel;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Managers;
using UI.BusinessLogic.Scripting;

namespace IN_UserScripts.Actions
{
  [ExposeToScripting(null, Description = "Add an Instrument.")]
  public class IN_AddInstrument : ScriptingCommandWithFacade<AddInstrumentCommand>
  {
    #region Input

    [Input("The name of the instrument.")]
    public string Name { get; set; }

    protected override void OnSetThisFromCommand(AddInstrumentCommand cmd)
    {
      if (cmd is null) return;

      var model = InstrumentManager.FindAddinInfo(cmd.ModelId);
      // Name becomes null when the model id is not found.
      Name = model?.Name;
    }

    protected override AddInstrumentCommand OnGetCommandFromThis()
    {
      var instruments = InstrumentManager.GetAllAddinInfo();
      string modelID = null;
      // No break, so with duplicate names the last match wins; the match is exact and
      // case-sensitive.
      foreach (var item in instruments)
      {
        if (item.Name.Equals(Name))
        {
          modelID = item.ModelId;
        }
      }

      AddInstrumentCommand cmd = null;
      // When no name matches, the method returns null and no command is built.
      if (modelID != null)
        cmd = new AddInstrumentCommand(IN_UserScripts.Data.Base.ScriptableObject.CurrentFacade, modelID, null);

      return cmd;
    }

    #endregion

    #region Output

    protected override void HarvestResults()
    {
      WaitForChanges();
      // Null-conditional steps leave NewInstrument null when there is no command or no new cubby.
      NewInstrument = _command?.FirstNewCubbyCreated?.GetToy().Wrap();
    }

    [Output("Instrument created - set after Run().")]
    public IN_Data NewInstrument { get; private set; }

    #endregion
  }
}
