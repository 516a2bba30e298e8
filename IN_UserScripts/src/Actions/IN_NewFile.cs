/*
 * Creates a new project file through a facadeless runner, then points IN_Data at the facade that
 * is active afterwards, so later script data refers to the new file.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Base;

namespace IN_UserScripts.Actions
{
  /// <summary>
  /// New project file
  /// </summary>
  [ExposeToScripting(Description = "New project file.")]
  public class IN_NewFile : ScriptingCommandWithFacade<NewFileCommand>
  {
    protected override NewFileCommand OnGetCommandFromThis()
    {
      return new NewFileCommand(false) { Runner = FacadelessRunner.Runner };
    }

    protected override void HarvestResults()
    {
      IN_Data.SetFacade(ViewModelBase.ActiveFacade);
    }
  }
}
