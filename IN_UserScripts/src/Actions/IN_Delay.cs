using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using UI.BusinessLogic.Scripting;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Represents an instruction to create a delay.
    /// </summary>
    [ExposeToScripting(Description = "Create a delay for set amount of milliseconds.")]
    public class IN_Delay : ScriptableCommand
    {
        /// <summary>
        /// Run this command.
        /// </summary>
        [Run("Creates a delay (in ms).")]
        public override bool Run()
        {
            // Marked successful even when no delay happens; only the return value tells the two
            // apart.
            ExecutedSuccessfully = true;
            // Zero or negative values skip the sleep and return false, so negatives never reach
            // Thread.Sleep.
            if (Delay > 0)
            {
                // Blocks the calling thread for the whole delay.
                System.Threading.Thread.Sleep(Delay);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Delay Amount in milliseconds.
        /// </summary>
        [Input("Delay amount (ms)")]
        public int Delay { get; set; }
    }
}
