using System;
using System.Collections.Generic;
using System.Linq;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.BusinessLogic.ViewModels.Toys.Alignments;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// Represents an instruction to create a Colored Cloud to the current building
    /// Alignment comparisons are supported in order to create the colored cloud
    /// </summary>
    [ExposeToScripting(Description = "Create a colored cloud in the given alignment(s).")]
    public class IN_CreateColoredCloud : ScriptingCommandWithFacade<CreateColoredCloudCommand>
    {
        /// <summary>
        /// Only alignments whose behavior is AlignmentCloudToCADOrMesh are offered by Helper; other
        /// alignments reach the command as null after the cast below.
        /// </summary>
        [Input("AlignmentCloudToCADOrMesh alignments used to create the colored clouds. ")]
        public List<IN_Data> Alignments { get; set; }

        /// <summary>
        /// The same action both adds and removes colored clouds, so false does not mean "skip".
        /// </summary>
        [Input("True to create the colored cloud; false to remove it.")]
        public bool CreateCloud { get; set; }

        /// <summary>
        /// Set this facade from the given command.
        /// </summary>
        /// <param name="cmd"></param>
        protected override void OnSetThisFromCommand(CreateColoredCloudCommand cmd)
        {
            if (cmd == null)
                return;

            // Assumes cmd.Alignments is never null; a null collection throws here.
            Alignments = cmd.Alignments.Select(a =>a.Wrap()).ToList();
            CreateCloud = cmd.CreateCloud;
        }

        /// <summary>
        /// Get the command that will create a colored cloud in given building
        /// </summary>
        /// <returns></returns>
        protected override CreateColoredCloudCommand OnGetCommandFromThis()
        {
            // A null list becomes empty so the command gets an empty sequence rather than null.
            if (Alignments == null)
                Alignments = new List<IN_Data>();
            // Entries with a null Object are not filtered here, unlike the other actions, and the
            // Select is lazy, so it runs when the command enumerates it.
            return new CreateColoredCloudCommand(ScriptableObject.CurrentFacade, Alignments.Select(a => a.Object.GetToy() as Alignment), CreateCloud);
        }


        /// <summary>
        /// Supplies autocomplete values for the Alignments input; any other property name returns
        /// null, meaning no suggestions.
        /// </summary>
        public static AutoCompleteItems Helper(string propertyName)
        {
            if (propertyName == nameof(Alignments))
            {
                // Keeps only alignment view models whose behavior casts to
                // AlignmentCloudToCADOrMesh.
                var alignments = ScriptableObject.CurrentFacade.AllToyViewModels.OfType<AlignmentToyViewModel>()
                    .Select(toyVm => new { toyVm, beh = toyVm.Toy.Behavior as AlignmentCloudToCADOrMesh }).Where(a => a.beh != null)
                    .Select(a => a.toyVm);

                var valueList = new AutoCompleteItem(typeof(List<IN_Data>));
                // Sorted by name so suggestions appear in a stable alphabetical order.
                valueList.AddRange(alignments.OrderBy(a => a.Name.BuildingValue).Select(a => new ValueDetail
                {
                    Value = a.Wrap(),
                    Description = string.Join(" ", $"{a.Name.BuildingValue.SplitTitleCase()}")
                }));
                
                return new AutoCompleteItems { valueList };
            }

            return null;
        }
    }

}
