using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using GARSALIA.Data.Metrology;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Represents an instruction to create a cloud bundle in the building's data tree.
    /// </summary>
    [ExposeToScripting(Description = "Create a cloud bundle.")]
    public class IN_CreateCloudBundle : ScriptingCommandWithFacade<CreateCloudBundleCommand>
    {
        /// <summary>
        /// Get the command that will create a cloud bundle in the building's data tree.
        /// </summary>
        /// <returns></returns>
        protected override CreateCloudBundleCommand OnGetCommandFromThis()
        {
            // Takes no inputs from the script; the null and true arguments are fixed for every
            // run.
            return new CreateCloudBundleCommand(Facade, null, true);
        }

        /// <summary>
        /// Called after command.Run(); harvests results from command.
        /// </summary>
        protected override void HarvestResults()
        {
            // Null when the command created nothing, so Result is left empty instead of throwing.
            Result = _command.FirstNewCubbyCreated?.GetToy().Wrap();
        }

        /// <summary>
        /// Output Cubby path for the new cloud bundle in the building's data tree.
        /// </summary>
        [Output("Resultant cloud bundle path in the tree.")]
        public IN_Data Result { get; set; }
    }
}
