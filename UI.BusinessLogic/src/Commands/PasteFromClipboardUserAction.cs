using System;
using System.Linq;
using System.Threading.Tasks;
using UI.Localization;
using GARSALIA.Data.Framework;
using UI.Interfaces.Data;
using UI.Interfaces.Commands.Base;
using UI.Interfaces;
using GARSALIA.Core;

namespace UI.BusinessLogic.Commands {
    /// <summary>
    /// The interface and user portion of the paste action, allows user to paste data from the measurement bucket
    /// </summary>
    public class PasteFromClipboardUserAction : UserAction, IMenuUserAction {
        /// <summary>
        /// Constructs a new instance
        /// </summary>
        /// <param name="facade"></param>
        public PasteFromClipboardUserAction ( IFacade facade )
            : base ( facade ) {
        }

        #region UserActionBase

        /// <summary>
        /// Does the action
        /// </summary>
        /// <returns></returns>
        protected override async Task OnExecute () {
            // determine the target parent toy of the paste
            var trueParentToy = await GetTrueParentToyFromSelection ();
            // A null parent covers both cases, an empty clipboard and a choice that is ambiguous
            // or cancelled, and nothing is run in either case.
            if (trueParentToy == null) {
                return;
            }

            // do the actual paste
            var cmd = new PasteFromClipboardCommand ( Facade, trueParentToy );
            await cmd.Run ();
        }

        /// <summary>
        /// Check if the action can be run
        /// </summary>
        /// <returns></returns>
        protected override bool OnCanExecute () {
            // This check must give the same answers as GetTrueParentToyFromSelection, but it
            // cannot await the ambiguity prompt, so a computable parent that has input buckets
            // counts as enabled.
            return HasTrueParentToyFromSelection();
        }

        private async Task< Toy > GetTrueParentToyFromSelection() {
            if (! Facade.ClipboardBucket.HasData ) {
                return null;
            } 

            // An empty selection means the root, exactly one item is resolved, and two or more are
            // ambiguous and give no target.
            var requestedParents = ContextToyViewModels;
            var ct = requestedParents.Count;

            // determine the target parent toy of the paste
            if (ct == 0) {
                // nothing selected, paste into the root
                return Facade.Building.Root.Data;
            }
            else if (ct > 1) {
                // multiple things selected, ambiguous
                return null;
            } else {
                // For a single selection this may ask the user to pick one of several visible
                // inputs, and it returns null if the user cancels.
                return await PasteFromClipboardCommand.GetTrueParentToy(requestedParents[0].GetToy (), Facade);
            }                    

        }

        private bool HasTrueParentToyFromSelection() {
            if (!Facade.ClipboardBucket.HasData) {
                return false;
            }

            var requestedParents = ContextToyViewModels;
            var ct = requestedParents.Count;

            // determine the target parent toy of the paste
            if (ct == 0) {
                // nothing selected, paste into the root
                return true;
            } else if (ct > 1) {
                // multiple things selected, ambiguous
                return false;
            } else {
                // This calls the synchronous check, so it never opens the ambiguity resolver while
                // menu enablement is being evaluated.
                return PasteFromClipboardCommand.HasTrueParentToy (requestedParents[0].GetToy ());
            }

        }

        #endregion

        #region IMenuUserAction

        /// <summary>
        /// The title
        /// </summary>
        public sealed override string MenuTitle {
            get { return Strings.Paste; }
        }

        /// <summary>
        /// Quick keyboard tip
        /// </summary>
        public override string InputGestureText {
            get { return "Ctrl+V"; }
        }

        /// <summary>
        /// For an Icon
        /// </summary>
        public override string IconResource {
            get { return "PasteIcon"; }
        }

        /// <summary>
        /// Higher priority actions are listed earlier
        /// </summary>
        public override int Priority {
            // should be after "Cut" and "Copy" at lower priority, but above "Measure" (because someone will eventually measure things they paste)
            get { return 130; } 
        }

        #endregion


    }    
}
