using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Represents an instruction to create a report in the building's data tree.
    /// </summary>
    [ExposeToScripting(Description = "Create report.")]
    public class IN_CreateReport : ScriptingCommandWithFacade<CreateReportCommand>
    {
        /// <summary>
        /// Adds an item to the list of items to report.
        /// </summary>
        [ScriptableMethod("Add an object to the Input list.")]
        public void Add(IN_Data dataItem)
        {
            // Creates the list on first use so scripts can call Add without setting Items.
            if (Items == null)
                Items = new List<IN_Data>();
            Items.Add(dataItem);
        }

        /// <summary>
        /// Input items to report.
        /// </summary>
        [Input("Items to report.")]
        public List<IN_Data> Items { get; set; }
        
        /// <summary>
        /// Get the command that will create a report in the building's data tree.
        /// </summary>
        /// <returns></returns>
        protected override CreateReportCommand OnGetCommandFromThis()
        {
            // Items with a null Object are skipped, and a null list reports nothing.
            var items = Items?.Where(p => p.Object != null).ToList() ?? new List<IN_Data>();
            // The report takes the holding cubbies, not the toys; Distinct collapses items that
            // share a holder.
            return new CreateReportCommand(Facade, items.Select(p => ((IExposeToy)p.Object).GetToy().GetFirstHolderOfMe()).Distinct().ToList());
        }

        /// <summary>
        /// Set this facade from the given command.
        /// </summary>
        /// <param name="cmd"></param>
        protected override void OnSetThisFromCommand(CreateReportCommand cmd)
        {
            if (cmd == null)
                return;

            // Rebuilds Items and Result from a recorded command so the step can be displayed
            // again.
            Items = cmd.CubbiesToReport?.Select(t => t.GetToy().Wrap()).ToList();
            Result = cmd.FirstNewCubbyCreated?.GetToy().Wrap();
        }

        /// <summary>
        /// Called after command.Run(); harvests results from command.
        /// </summary>
        protected override void HarvestResults()
        {
            Result = _command.FirstNewCubbyCreated?.GetToy().Wrap();
        }

        /// <summary>
        /// Output Cubby path for the new report in the building's data tree.
        /// </summary>
        [Output("Resultant report path in the tree.")]
        public IN_Data Result { get; set; }
    }
}
