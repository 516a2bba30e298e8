/*
 * Lets scripts copy tree items by holding a list of wrapped source locations and an optional new
 * parent, which become a CopyCommand when the command is requested. After the run, HarvestResults
 * waits for changes and exposes the command's new cubbies as NewLocations, so later script steps
 * can chain on them. OnSetThisFromCommand maps an existing command back onto these properties. The
 * static Helper offers autocomplete choices for Input from every cubby view model and for
 * NewParent from every toy view model in the current facade.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using IN_UserScripts.Actions.Base;
using IN_UserScripts.Data.Base;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.Scripting;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace IN_UserScripts.Actions
{
    /// <summary>
    /// A scriptable command for copying a cubby to a new parent.
    /// </summary>
    [Category("Features")]
    [ExposeToScripting(Description = "Copies an object from one location in the tree to another.")]
    public class IN_Copy : ScriptingCommandWithFacade<CopyCommand>
    {
        /// <summary>
        /// The objects to copy.
        /// </summary>
        [Input("Items to copy.")]
        public List<IN_DataLocation> Input { get; set; }
        
        /// <summary>
        /// Where to put the objects in the new location.
        /// </summary>
        [Input("Specifies the new parent for the copied items in the tree. Not setting this puts the item(s) at the root of the tree.")]
        public IN_Data NewParent { get; set; }

        /// <summary>
        /// Adds an object to the Input list.
        /// </summary>
        [ScriptableMethod("Add an object to the Input list.")]
        public void AddInput(IN_DataLocation obj)
        {
            // The list is created on the first call even when obj is null, so Input ends up empty
            // rather than null.
            if (Input == null)
            {
                Input = new List<IN_DataLocation>();
            }

            if (obj != null)
            {
                Input.Add(obj);
            }
        }
        
        /// <summary>
        /// Output location - for chaining other script commands.
        /// </summary>
        [Output("New location place holders - set after Run().")]
        public List<IN_DataLocation> NewLocations { get; private set; }

        /// <summary>
        /// Helper for AutoComplete on properties
        /// </summary>
        /// <param name="propertyName">The property name</param>
        /// <returns>The list of autocomplete items for this property</returns>
        [AutoComplete]
        public static AutoCompleteItems Helper(string propertyName)
        {
            if (propertyName == nameof(Input))
            {
                // Distinct removes cubbies reached through more than one view model, so each cubby
                // is offered once.
                var fCubbies = IN_UserScripts.Data.Base.ScriptableObject.CurrentFacade.AllCubbyViewModels.Select(entity => entity.Cubby).Distinct();
                AutoCompleteItem cubbies =
                    new AutoCompleteItem(typeof(List<IN_DataLocation>));
                cubbies.AddRange(fCubbies.Select(c => new ValueDetail {Value = c.Wrap()}));

                // When there are no cubbies, a single empty-value entry labelled with the
                // no-parent string is offered in place of an empty list.
                if (cubbies.Count == 0)
                {
                    cubbies.Add(new ValueDetail {Value = "", Description = Strings.No_parent});
                }

                AutoCompleteItems result = new AutoCompleteItems();
                result.Add(cubbies);
                return result;
            }

            if (propertyName == nameof(NewParent))
            {
                var fToys = IN_UserScripts.Data.Base.ScriptableObject.CurrentFacade.AllToyViewModels.Select(entity => entity.GetToy()).Distinct();
                AutoCompleteItem toys = new AutoCompleteItem(typeof(List<IN_Data>));
                toys.AddRange(fToys.Select(t => new ValueDetail { Value = t.Wrap() }));

                if (toys.Count == 0)
                {
                    toys.Add(new ValueDetail { Value = "", Description = Strings.No_parent });
                }

                AutoCompleteItems result = new AutoCompleteItems();
                result.Add(toys);
                return result;
            }

            // Any other property name gets no autocomplete items.
            return null;
        }

        /// <inheritdoc />
        protected override void HarvestResults()
        {
            // Called before NewCubbies is read, so the results are taken only after WaitForChanges
            // returns.
            WaitForChanges();

            NewLocations = _command.NewCubbies.Select(c => c.Wrap()).ToList();
        }

        /// <inheritdoc />
        protected override CopyCommand OnGetCommandFromThis()
        {
            if (Input == null)
            {
                return null;
            }

            // The Select is deferred, so each location's toy is resolved only when the command
            // enumerates it; a null NewParent, or one with no object, passes a null parent.
            return new CopyCommand(
                Facade, 
                Input.Select(o=>o.Object.GetToy()), 
                NewParent?.Object?.GetToy());
        }

        /// <inheritdoc />
        protected override void OnSetThisFromCommand(CopyCommand cmd)
        {
            if (cmd == null)
            {
                return;
            }

            // Null collections on the command become null properties here, not empty lists.
            Input = cmd.ToMoveOrCopy?.Select(c=>c.Wrap()).ToList();
            NewParent = cmd.NewParent?.Wrap();
            NewLocations = cmd.NewCubbies?.Select(c=>c.Wrap()).ToList();
        }
    }
}
