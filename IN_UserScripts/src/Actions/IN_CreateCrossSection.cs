using System.Linq;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Represents an instruction to create a cross section in the data tree.
    /// </summary>
    [ExposeToScripting(Description = "Create cross section for the selected items in tree.")]
    public class IN_CreateCrossSection : ScriptingCommandWithFacade<CreateCrossSectionCommand>
    {
        /// <summary>
        /// Get the command that will create a cross section in the building's data tree.
        /// </summary>
        /// <returns></returns>
        protected override CreateCrossSectionCommand OnGetCommandFromThis()
        {
            // Takes no script inputs; what gets cut comes from the facade's current state.
            return new CreateCrossSectionCommand(Facade);
        }

        /// <summary>
        /// Called after command.Run(); harvests results from command.
        /// </summary>
        protected override void HarvestResults()
        {
            // Null when no cubby was created, so Result may be empty after a successful run.
            Result = _command.FirstNewCubbyCreated?.GetToy().Wrap();
        }

        /// <summary>
        /// Output Cubby path for the new cross-section in the building's data tree.
        /// </summary>
        [Output("Resultant cross-section path in the tree.")]
        public IN_Data Result { get; set; }
    }
}
