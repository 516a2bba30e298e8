/*
 * Exposes deletion of tree items to scripts. ToDelete holds the locations to remove. It can be
 * filled from an existing DeleteCommand by wrapping that command's cubbies, or turned into a new
 * DeleteCommand built from each location's cubby. A static autocomplete helper suggests the
 * de-duplicated, sorted cubby paths for the ToDelete input.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Data.Framework;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Localization;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;

namespace IN_UserScripts.Actions
{
    [ExposeToScripting(null, Description = "Delete items.")]
    public class IN_Delete : IN_UserScripts.Actions.Base.ScriptingCommandWithFacade<UI.BusinessLogic.Commands.DeleteCommand>
    {


        /// <summary>
        /// Locations in the tree to delete.
        /// </summary>
        [Input("Locations in the tree to delete.")]
        public System.Collections.Generic.List<IN_UserScripts.Data.Base.IN_DataLocation> ToDelete { get; set; }



        /// <summary>
        /// Set this from the internal command.
        /// </summary>
        /// <param name="cmd">The internal command to get data from.</param>
        protected override void OnSetThisFromCommand(UI.BusinessLogic.Commands.DeleteCommand cmd)
        {
            // A null command leaves ToDelete as it was.
            if (cmd == null) return;
            // ToDelete is replaced by a new list with one wrapped location per cubby, in the
            // command's order.
            ToDelete = cmd.CubbiesToDelete.Select(c =>
            {
                return c.Wrap();
            }).ToList();
        }

        /// <summary>
        /// Get a new internal command from this object.
        /// </summary>
        /// <returns>The internal command to pass along.</returns>
        protected override UI.BusinessLogic.Commands.DeleteCommand OnGetCommandFromThis()
        {
            // A null list becomes an empty one, so the command is built with no cubbies instead of
            // failing on Select.
            if (ToDelete == null)
                ToDelete = new System.Collections.Generic.List<IN_UserScripts.Data.Base.IN_DataLocation>();

            // The deletion mode is always DeleteInstance, so a script cannot ask for any other
            // mode.
            return new UI.BusinessLogic.Commands.DeleteCommand(this.Facade,
                ToDelete.Select(d => d.Object.Cubby),
                UI.BusinessLogic.Commands.DeletionMode.DeleteInstance);
        }

        [AutoComplete]
        public static UI.BusinessLogic.Scripting.AutoCompleteItems Helper(string propertyName)
        {
            // Only the ToDelete input gets suggestions; any other property name returns null.
            if (propertyName == nameof(ToDelete))
            {
                // Duplicates are dropped before sorting with the default string comparer, e.g.
                // paths b, a, b become a, b.
                var paths = GetAllCubbyPaths().Distinct().OrderBy(c => c);

                UI.BusinessLogic.Scripting.AutoCompleteItem itemType = new UI.BusinessLogic.Scripting.AutoCompleteItem(typeof(string));
                itemType.AddRange(paths.Select(c => new UI.BusinessLogic.Scripting.ValueDetail { Value = c }));
                // When there are no paths, one empty value described by Strings.No_parent is
                // offered, so the list is never empty.
                if (itemType.Count == 0)
                    itemType.Add(new ValueDetail { Value = "", Description = Strings.No_parent });

                var completeItems = new AutoCompleteItems();
                completeItems.Add(itemType);
                return completeItems;
            }
            else
            {
                return null;
            }
        }
    }
}
