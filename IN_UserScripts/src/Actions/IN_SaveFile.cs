/*
 * Saves the project to the facade's current FilePath, waits for the command to finish, and returns
 * its LastResult.
 */
using IN_UserScripts.Actions.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(Description = "Saves current project file.")]
    public class IN_SaveFile : ScriptableCommand
    {
        [Run("Saves the current project.")]
        public override bool Run()
        {
            var cmd = new SaveProjectFileCommand(this.Facade, this.Facade.FilePath, false);
            // Wait blocks the caller until the save task completes, so LastResult is read only
            // after the save has finished.
            cmd.Run().Wait();

            return cmd.LastResult;
        }
    }
}
