/*
 * Script command that, on Run, gets the script runner from the injector, stores its current file
 * in ScriptPath and reports success.
 */
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Base;
using IN_UserScripts.Actions.Base;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(null, Description = "Get the full path to the current script.")]
    public class IN_GetScriptFullPath : IN_UserScripts.Actions.Base.ScriptableCommand
    {
        [Run("Creates the full path of the current script.")]
        public override bool Run()
        {
            var runner = GarsaliaLightVmBase.Injector.GetInstance<UI.Interfaces.IScriptRunner>();
            // ScriptPath stays null until Run has executed and is refreshed on each run.
            ScriptPath = runner.CurrentFile;

            this.ExecutedSuccessfully = true;
            return this.ExecutedSuccessfully;
        }


        /// <summary>
        /// Script Path - set after Run().
        /// </summary>
        [Output("Script Path - set after Run().")]
        public string ScriptPath { get; private set; }
   }
}
