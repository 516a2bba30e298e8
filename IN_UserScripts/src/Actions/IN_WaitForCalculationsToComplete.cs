using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(Description = "Waits on any calculations to complete.")]
    public class IN_WaitForCalculationsToComplete : ScriptableCommand
    {
        [Run("Execute")]
        public override bool Run()
        {
            // wait - this is a command, and will not proceed until all work is done.
            Facade.DemandDirtSweep().Wait();
            // The order matters: sweep first, then drain the change queue, then wait on refreshes.
            // Each Wait blocks the calling thread until its task ends.
            Facade.WaitForBuildingChangeQueueToCatchUp().Wait();
            Facade.WaitForRefreshesToComplete().Wait();

            return true;
        }
    }
}
