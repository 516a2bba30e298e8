using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using GARSALIA.Data.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Data;
using GARSALIA.Core;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Represents an instruction to create a callout in the building's data tree.
    /// </summary>
    [ExposeToScripting(Description = "Create callout on selected items.")]
    public class IN_CreateCallout : ScriptingCommandWithFacade<AddCalloutCommand>
    {
        /// <summary>
        /// Input pointers to use as parents for the new callouts.
        /// </summary>
        [Input("Parents of the callouts (e.g. Circle1).")]
        public List<IN_Data> Parents { get; set; }

        /// <summary>
        /// Called after command.Run(); harvests results from command.
        /// </summary>
        protected override void HarvestResults()
        {
            // Stays null when the command reports no created cubbies, so scripts must handle a
            // null Results as well as an empty one.
            Results = _command.NewCubbiesCreated?.Select(c => c.GetToy().Wrap()).ToList();
        }

        /// <summary>
        /// Output Cubby path for the new callout in the building's data tree.
        /// </summary>
        [Output("Resulting callout items in the tree.")]
        public List<IN_Data> Results { get; private set; }

        /// <summary>
        /// Get the command that will create a callout in the building's data tree.
        /// </summary>
        /// <returns></returns>
        protected override AddCalloutCommand OnGetCommandFromThis()
        {
            // Entries whose Object is null are dropped before the cast, and a null Parents list
            // counts as empty.
            var parents = Parents?.Where(p => p.Object != null).ToList() ?? new List<IN_Data>();
            var facade = ScriptableObject.CurrentFacade;
            // With no usable parents the callout goes under the building root; Distinct keeps one
            // callout per toy when the same parent is given twice.
            var parentToys = parents.Any()
                ? parents.Select(p => ((IExposeToy)p.Object).GetToy()).Distinct().ToList()
                : facade?.Building.Root.GetToy().Yield().ToList();
            return new AddCalloutCommand(facade, parentToys);
        }

        /// <summary>
        /// Set this facade from the given command.
        /// </summary>
        /// <param name="cmd"></param>
        protected override void OnSetThisFromCommand(AddCalloutCommand cmd)
        {
            if (cmd == null)
                return;

            // Rebuilds the inputs from an existing command so a recorded command can be shown and
            // edited as a script step.
            Parents = cmd.Parents?.Select(t => t.Wrap()).ToList();
            Results = cmd.NewCubbiesCreated?.Select(c => c.GetToy().Wrap()).ToList();
        }
    }
}
