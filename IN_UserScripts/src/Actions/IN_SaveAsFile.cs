/*
 * Lets a script save the current project under a path it supplies, by building a save command from
 * FilePath or reading the path back out of an existing command.
 */
using IN_UserScripts.Actions.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(Description = "Saves current project file as a specified file path/name.")]
    public class IN_SaveAsFile : ScriptingCommandWithFacade<SaveProjectFileCommand>
    {
        /// <summary>
        /// The file path to save the project as.
        /// </summary>
        [Input("The project file path to save as.")]
        public string FilePath { get; set; }


        protected override SaveProjectFileCommand OnGetCommandFromThis()
        {
            string path = this.FilePath;
            // FilePath is passed through unchecked, so a null or empty path goes to the command as
            // it is.
            return new SaveProjectFileCommand(this.Facade, path, false);
        }

        protected override void OnSetThisFromCommand(SaveProjectFileCommand cmd)
        {
            if (cmd == null) return;

            string path = cmd.FilePath;
            // A blank or whitespace path leaves FilePath at its previous value.
            if (string.IsNullOrWhiteSpace(path)) return;


            this.FilePath = path;
        }
    }
}
