/*
 * Opens the project at FilePath and then points IN_Data at the active facade. OnSetThisFromCommand
 * copies a command's path back only when it is not blank.
 */
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Base;

namespace IN_UserScripts.Actions
{
  /// <summary>
  /// Open a file
  /// </summary>
  [ExposeToScripting(Description = "Opens an existing project file.")]
  public class IN_OpenFile : ScriptingCommandWithFacade<OpenFileCommand>
  {
    [InputAttribute("The project file path to load. Windows file paths only (e.g. 'c:\\projects\\testProject.sai'")]
    public string FilePath { get; set; }

    public override bool Run()
    {
      // Run bypasses the base flow so the facade can be switched once the open has ended.
      GetCommandFromThis().Do().Wait();
      // The facade is read only after Wait returns, so IN_Data gets the facade that is active once
      // the open has ended. The method returns true whenever the wait completes.
      IN_Data.SetFacade(ViewModelBase.ActiveFacade);
      return true;
    }

    protected override OpenFileCommand OnGetCommandFromThis()
    {
      return new OpenFileCommand(FilePath, false);
    }

    protected override void OnSetThisFromCommand(OpenFileCommand cmd)
    {
      if (cmd == null)
        return;

      var path = cmd.FilePath;
      // A null, empty or whitespace path keeps the current FilePath.
      if (string.IsNullOrWhiteSpace(path))
        return;

      FilePath = path;
    }
  }
}
