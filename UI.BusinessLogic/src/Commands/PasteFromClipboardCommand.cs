using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UI.BusinessLogic.Base;
using UI.Localization;
using GARSALIA.Data.Framework;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Facade;
using GARSALIA.Core;
using UI.BusinessLogic.Commands.Base;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands {
    /// <summary>
    /// Does the actual paste (or more accurately some move or copy of a specific type), its not supposed to handle the measurement bubble pasting
    /// </summary>
    public class PasteFromClipboardCommand : CommandBase {
        private Toy _newParentToy;
        /// <summary>
        /// The names are recorded before the nested move or copy runs, so undo can restore them
        /// even after naming rules have added suffixes.
        /// </summary>
        private readonly List <Tuple<Toy, string>> _originalNames = new List<Tuple<Toy, string>> ();
        readonly List<ICommandBase > _commands = new List<ICommandBase > ();

        /// <summary>
        /// Gets the command description
        /// </summary>
        public override string Description { get; set; } = Strings.Paste;

        /// <summary>
        /// Constructor 
        /// </summary>
        /// <param name="facade"></param>
        /// <param name="newParentToy">The new parent toy</param>
        public PasteFromClipboardCommand ( IFacade facade, Toy newParentToy )
            : base ( facade ) {
            _newParentToy = newParentToy;
        }

        /// <summary>
        /// Do paste to target
        /// </summary>
        /// <exception cref="CommandFailureException"></exception>
        public override async Task Do () {
            // "from me" (null if building)
            if (_newParentToy == null) {
                _newParentToy = Building.Root.Data;
            } else {
                // if toy is a computable... run through the "Context Menu Item Clicked" process
                if (_newParentToy is IComputable comp) {
                    // The first prescribed input is chosen without asking, unlike
                    // GetTrueParentToy; this throws if the computable has no prescribed inputs.
                    _newParentToy = comp.GetPrescribedChildsToy(comp.GetPrescribedInputs()[0]);
                }
            }
            // to be nice we shouldn't assume that the command was enablement checked... so check for null
            if ( _newParentToy == null ) {
                throw new CommandFailureException ( Strings.InvalidPasteDestination );
            }

            if ( !Facade.ClipboardBucket.HasData ) {
                throw new CommandFailureException ( Strings.NoDataToPaste );
            }

            // not the easiest way to do this... but remember the names that things were originally given for doys II
            // (we need to record the original names, because when a Rename command is applies it SHOULD trigger a Model Name Change, which will
            // in turn make SureNonRedundantModelName get run... which will append (1) to anything that collides... and then of course undoing
            // a rename would restore (1), instead of what it was at the start...) plus this is sorta handy for distinguishing the user's new
            // toys, so its a generally useful list to have.
            var copyCubbies = Facade.ClipboardBucket.Contents;
            foreach (var cub in copyCubbies) {
                var toy = cub.GetToy ();
                _originalNames.Add ( new Tuple<Toy, string> ( toy, toy.Name ) );
            }

            // at this point we should inspect the clip board data to determine whether to cut or paste
            // the inspectable bit is when a cut/paste is determined
            ICommandBase cmd;
            if ( Facade.ClipboardBucket.FromCut ) {
                cmd = new MoveCommand ( Facade, copyCubbies, _newParentToy );
                // Cut markers are cleared right away, so a second paste of the same cut data is
                // treated as a copy rather than a move.
                Facade.ClipboardBucket.RemoveCutMarkers();
            } else {
                cmd = new CopyCommand ( Facade, copyCubbies, _newParentToy );
            }

            await DoNestedCommand ( cmd );
            // On failure the nested command is not stored, so undo and redo of this paste do
            // nothing with it.
            if (!cmd.LastResult) {
                LastResult = cmd.LastResult;
                LastException = cmd.LastException;
                return;
            }
            _commands.Add (cmd);
            RequestDirtSweep ();
        }

        /// <summary>
        /// Overrides the undo
        /// </summary>
        public override async Task Undo () {
            // Reverse changes the list in place; with the single command this paste stores, the
            // order does not matter, and each Undo/Redo call flips it back.
            _commands.Reverse ();
            foreach (var cmd in _commands) {
                await cmd.Undo();
            }
            foreach (var toysWithNames in _originalNames) {
                var toy = toysWithNames.Item1;
                var nameToKeep = toysWithNames.Item2;

                // Names that were never changed are skipped, so undo only issues renames that
                // actually change something.
                if ( toy.Name == nameToKeep ) {
                    continue;
                }

                // The renames run after the nested undo, so they act on the toys as they are once
                // the paste has been reversed.
                var cmd = new RenameToyCommand ( Facade, toy, nameToKeep, false, false );
                await DoNestedCommand ( cmd );
            }
            RequestDirtSweep ();
        }

        /// <summary>
        /// Overrides the redo
        /// </summary>
        public override async Task Redo () {
            _commands.Reverse ();
            foreach ( var cmd in _commands ) {
                await cmd.Redo ();
            }
            RequestDirtSweep ();
        }

        /// <summary>
        /// Gets the true parent toy for a given toy (sort of getting the "PaseIntoMe")
        /// </summary>
        /// <param name="requestedParent">The requested parent toy</param>
        /// <param name="facade">UI Facade</param>
        /// <returns></returns>
        public static async Task<Toy> GetTrueParentToy ( Toy requestedParent, IFacade facade ) {
            // is it computable?
            if (requestedParent is IComputable comp) {
                List<Toy> children;
                // special frame case
                if (comp is Construction c && c.Behavior is FrameWizardBehavior)
                {
                    children = new List<Toy>();
                    // For the frame wizard the paste targets are fixed prescribed slots of child
                    // 1, rather than the visible inputs.
                    var trf = c.GetPrescribedChildsToy(NoSaveConstants.HolderIDInputBucket);
                    children.Add(trf.GetPrescribedChildsToy((int)FrameWizardContainerIndex.PrimaryAxis));
                    children.Add(trf.GetPrescribedChildsToy((int)FrameWizardContainerIndex.SecondaryAxis));
                    children.Add(trf.GetPrescribedChildsToy((int)FrameWizardContainerIndex.Origin));
                }
                else {
                    // get the prescribed inputs, convert to toys
                    children = comp.GetPrescribedInputs().Select(b => new { bucketNum = b, cubby = comp.GetPrescribedChild(b) })
                    .Select(a => new { cia = a, cubbyVm = a.cubby.GetViewModel(facade) }) // get vm's so we can see if they are "hidden"
                    .Where(a => a.cubbyVm?.IsVisible == true)  // that haven't been ruled by done, and isn't a nulled out default (to be paste compatible) toy
                    .Select(a => a.cia.cubby?.GetToy()).ToList(); // finally just return the non-null toys
                }
                // With zero or several children the user is asked; if there are no candidates the
                // resolver gets an empty set and may return null.
                if ( children.Count == 1) {
                    // unambiguous
                    return children[0];
                } else {
                    // ambiguous
                    var selectedView = await AmbiguityResolver.Solve ( children.Select ( facade.ViewModelForToy ).Where ( bucketVm => bucketVm != null ) );

                    return selectedView?.GetToy ();
                }
            }
            // is it a container
            if ( requestedParent is IDrillableContainer ) {
                return requestedParent;
            }

            // nothing, failed to find a suitable paste location!

            // NOTE: we don't drill down or default at all here...
            // walking along a tree and such to find a nicer location does not seem to appreciated by any doys II interviewees.

            // If some new process where a toy push over arches with some gaps in it... we can revisit doing more advanced climbing or searching
            return null;
        }
        
        /// <summary>
        /// Returns true if the given toy has a True Parent Toy
        /// </summary>
        /// <param name="requestedParent">A toy to paste into</param>
        /// <returns>True if requestedParent is a True Parent Toy </returns>
        public static bool HasTrueParentToy( Toy requestedParent ) {
            // is it computable?
            if (
                requestedParent.GetDirectChildToys()
                    .OfType<InputBucket>()
                    .ToList()
                    .Any()
            ) {
                // has an input bucket
                return true;
            }
            if ( requestedParent is IDrillableContainer ) {
                // is a container
                return true;
            }

            // nothing, failed to find a suitable paste location!

            // NOTE: we don't drill down or default at all here...
            // walking along a tree and such to find a nicer location does not seem to appreciated by any doys II interviewees.

            // If some new process where a toy push over arches with some gaps in it... we can revisit doing more advanced climbing or searching
            return false;

        }

        public override string IconResource => "PasteIcon";

    }
}
