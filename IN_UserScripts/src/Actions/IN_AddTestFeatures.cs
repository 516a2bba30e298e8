/*
 * Exposes test-building creation to scripts as a command with no inputs or outputs.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data;
using IN_UserScripts.Data.Base;
using GARSALIA.Data.Framework;
using GARSALIA.Graphics;
using System.ComponentModel;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;

namespace IN_UserScripts.Actions
{
  [Category("Features")]
  [ExposeToScripting(null, Description = "Adds test objects into file.")]
  public class IN_AddTestFeatures : ScriptingCommandWithFacade<CreateTestBuildingCommand>
  {
    protected override CreateTestBuildingCommand OnGetCommandFromThis()
    {
      // Unlike the other actions here, this one takes the inherited Facade property and not
      // ScriptableObject.CurrentFacade.
      return new CreateTestBuildingCommand(Facade);
    }
  }
}
