/*
 * Menu action that starts renaming the toys in context. A single view model is handed to the
 * editable-name source as its NameContext, while several open a BulkRenameViewModel over their
 * toys. The static helpers check a proposed name and return null when it is acceptable, or a
 * localized error message otherwise.
 */
using GARSALIA.Data.Framework;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.ViewModels;
using UI.Interfaces.Data;
using UI.Interfaces.UI;
using UI.Localization;

namespace UI.BusinessLogic.Commands
{
    public class RenameToyUserAction : UserAction
    {
        private readonly IEditableName _contextSource;

        public RenameToyUserAction(IEditableName context)
        {
            _contextSource = context;
        }

        /// <summary>
        /// The action is enabled whenever at least one view model is in context.
        /// </summary>
        protected override bool OnCanExecute() => CanRename(ContextCubbyViewModels);

        protected override async Task OnExecute()
        {
            // Without a name source, both the single and the bulk rename stop here.
            if (_contextSource == null)
            {
                return;
            }

            var viewModelsToRename = ContextCubbyViewModels;
            if (!CanRename(viewModelsToRename))
            {
                return;
            }

            if (viewModelsToRename.Count == 1)
            {
                if (viewModelsToRename.First() is ICubbyViewModel rename)
                {
                    _contextSource.NameContext = rename;
                }
            }
            else
            {
                var vm = new BulkRenameViewModel(Facade, viewModelsToRename.Select(t=>t.GetToy()).ToList());
                vm.ShowAndForget();
            }
        }

        private static bool CanRename(IEnumerable<ICubbyViewModel> candidates) => candidates.Any();

        public override string MenuTitle => Strings.Rename;

        public override int Priority => 180;

        public override string InputGestureText => "F2";

        /// <summary>
        /// Format checks run first, then uniqueness at the toy's first holder location; for
        /// example, a blank name returns the empty-name message without the uniqueness check.
        /// </summary>
        public static string ValidChange(string proposedName, Toy toy)
        {
            var result = IsValidName(proposedName);
            if (result != null)
            {
                return result;
            }

            if (!toy.WillNameBeUniqueInFirstHolderLocation(proposedName))
            {
                return string.Format(Strings.The_name___0___is_already_in_use_, proposedName);
            }

            return null;
        }

        public static string IsValidName(string proposedName)
        {
            if (string.IsNullOrWhiteSpace(proposedName))
            {
                return Strings.Name_cannot_be_empty_;
            }
            var purified = Building.PurifyName(proposedName);
            // Any name that Building.PurifyName would alter is rejected rather than corrected.
            if (proposedName != purified)
            {
                return Strings.Names_cannot_contain_two_or_more_consecutive_spaces_or_the_slash_character_;
            }

            return null;
        }
    }
}
