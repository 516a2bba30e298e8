/*
 * View model for a folder node. A user rename produces a RenameToyCommand, and the undo for that
 * command can be skipped once through a one-shot flag. GraphicItemsIAffect collects the graphics
 * affected by the folder itself and, recursively, by its child toys' view models, using a
 * RecursionSafety tracker to cut cycles. When the folder sits under a CrossSectionAnalysis,
 * OnComputed refreshes the view models and graphics of its cross-section cut children before
 * running the base logic.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using GARSALIA.Logging;
using UI.BusinessLogic.Commands;
using UI.Interfaces.Data;

namespace UI.BusinessLogic.ViewModels.Toys
{
    [Serializable]
    public class FolderToyViewModel : ToyViewModel<Node>
    {
        #region Static Private Members

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("FolderToyViewModel");

        #endregion

        #region Public Members

        /// <summary>
        /// A one-shot flag: the next user rename copies it into ForceSkipUndo and then clears it.
        /// </summary>
        public bool SkipFirstRenameUndo;

        #endregion

        /// <summary>
        /// ctor to enable Serialization
        /// </summary>
        protected FolderToyViewModel(SerializationInfo info, StreamingContext context)
            : base(info, context) {}

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public FolderToyViewModel(Node toy, IFacade facade) : 
            base(toy, facade, VisibilityState.Visible)
        {
            Name.OnUserChanged = () =>
            {
                var command = new RenameToyCommand(Facade, Toy, _name.BuildingValue)
                {
                    ForceSkipUndo = SkipFirstRenameUndo
                };
                // Cleared right after the command is built, so only the first rename after the
                // flag is set skips undo.
                SkipFirstRenameUndo = false;
                return command;
            };
        }

        public override HashSet<IToyViewModel> GraphicItemsIAffect(RecursionSafety safety = null)
        {
            // The top-level call creates the tracker. A nested call that revisits this view model
            // returns an empty set instead of recursing.
            if (safety == null)
                safety = new RecursionSafety();
            else if (safety.HaveBeenHereBefore(this))
                return new HashSet<IToyViewModel>();
            safety.Push(this);

            var ret = base.GraphicItemsIAffect(safety);
            // When GetDirectChildToys returns null, childItems is null and the union is skipped.
            // Child view models that resolve to null are dropped.
            var childItems = Toy.GetDirectChildToys()
                ?.Select(t => Facade.ViewModelForToy(t))
                .Where(vm => vm != null)
                .SelectMany(vm => vm.GraphicItemsIAffect(safety));
            // The query is deferred, so the recursive calls run inside UnionWith. That is why the
            // Pop must come after it.
            if (childItems != null)
                ret.UnionWith(childItems);

            safety.Pop();
            return ret;
        }

        public override string IconResource => "FolderIcon";

        public override void OnComputed()
        {
            if (Toy?.GetParent() is CrossSectionAnalysis)
            {
                // find all cross-sections in the folder
                var graphicsMgr = Facade.GraphicsPaneMgr;
                // Only direct children whose toy is a CrossSectionCutToy are handled. The list is
                // materialized before the loop.
                var sectionToys = Toy.Children.Select(c => c.GetToy()).Where(t => t is CrossSectionCutToy).ToList();
                foreach(var toy in sectionToys)
                {
                    // update the graphics for the toy's vm directly
                    var vm = Facade?.ViewModelForToy(toy);
                    if (vm != null)
                    {
                        // refresh the vm's expanded state and then display its expanded state
                        Facade.RequestRefresh(vm);
                        // Yield wraps the single view model as a sequence. A null graphics manager
                        // skips this update but keeps the refresh request.
                        graphicsMgr?.UpdateGraphicsForObjects(vm.Yield(), 999);
                        logger.Trace($"requesting refresh and graphics refresh on {toy}");
                    }
                }
            }
            // The base handling runs after the child cross-sections have been refreshed.
            base.OnComputed();
        }
    }
}
