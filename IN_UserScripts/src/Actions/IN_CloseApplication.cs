using System.ComponentModel;
using IN_UserScripts.Actions.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Close the application gracefully.
    /// </summary>
    [ExposeToScripting(Description = "Close/Shutdown Application.")]
    public class IN_CloseApplication : ScriptableCommand
    {
        /// <summary>
        /// Perform the script action.
        /// </summary>
        /// <returns>True on success, False otherwise.</returns>
        [Run("Shuts down the application!")]
        public override bool Run()
        {
            // The script reports success as soon as the shutdown is requested; it does not wait
            // for the application to close.
            new CloseApplicationCommand().CloseTheApp();
            return true;
        }
    }
}
