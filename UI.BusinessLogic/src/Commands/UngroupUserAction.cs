/*
 * Context-menu action for ungrouping, shown with the UngroupIcon resource and Ctrl+Shift+G. It is
 * enabled only when the context holds exactly one toy and that toy is a Node. When run, it builds
 * an UngroupCommand from the context cubbies and runs it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    /// <summary>
    /// Implementation of ungroup for the Context Menu..
    /// </summary>
    public class UngroupUserAction : UserAction, UI.Interfaces.Commands.Base.IMenuUserAction
    {
        public override string IconResource { get; } = "UngroupIcon";

        public UngroupUserAction(IFacade facade)
            : base(facade)
        {
        }

        protected override async Task OnExecute()
        {
            // Passes every context cubby; UngroupCommand itself skips those whose toy is not a
            // Node.
            var selectedCubbies = ContextCubbies;
            var command = new UngroupCommand(Facade, selectedCubbies);
            await command.Run();
        }

        protected override bool OnCanExecute()
        {
            return FilterSelectionForUngroup();
        }

        public override string MenuTitle { get { return Strings.Ungroup; } }
        public override string InputGestureText { get { return "Ctrl+Shift+G"; } }

        public override int Priority { get { return 190; } }

        /// <summary>
        /// Checks whether the current selection is valid for ungrouping.
        /// </summary>
        /// <returns></returns>
        private bool FilterSelectionForUngroup()
        {
            var selectedToys = ContextToys;

            // A toy collection failing IsValidAndNotNull, more than one toy, or a non-Node toy
            // each disable the action.
            if (!selectedToys.IsValidAndNotNull()) return false;
            if (selectedToys.Count > 1) return false;
            if (!(selectedToys.First() is Node)) return false;
            return true;
        }
    }
}
