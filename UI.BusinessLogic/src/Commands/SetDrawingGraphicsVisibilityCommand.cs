/*
 * Undoable change of visibility for a set of drawing items. Do sets each item's state and
 * expresses the result by adding or deleting entries (cubbies) in the drawing's hidden and shown
 * input buckets, through nested copy and delete commands that are each kept in a list. The first
 * state seen for every item is recorded too. Undo writes those recorded states back and undoes the
 * nested commands, and both Do and Undo end with a dirt sweep.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using UI.BusinessLogic.Base;
using UI.BusinessLogic.Models;
using UI.BusinessLogic.ViewModels.Toys.Drawings;
using UI.Interfaces.Commands.Base;
using UI.Interfaces.Data;
using UI.Localization;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Commands
{
    public class SetDrawingGraphicsVisibilityCommand : CommandBase
    {
        private readonly DrawingGraphicalBaseToyViewModel _drawingGraphicalBaseToyViewModel;
        /// <summary>
        /// Keyed by item wrapper; holds each item's state from before this command touched it.
        /// </summary>
        private readonly Dictionary<ToyViewModelWrapper, VisibilityState> _previousValues = new Dictionary<ToyViewModelWrapper, VisibilityState>();
        /// <summary>
        /// Nested copy and delete commands in the order they were done, for Undo to reverse.
        /// </summary>
        private readonly List<ICommandBase> _cmds = new List<ICommandBase>();

        public IEnumerable<ToyViewModelWrapper> ToyViewModels { get; }
        public VisibilityState DesiredVisibilityState { get; }
        
        public SetDrawingGraphicsVisibilityCommand(IFacade facade, DrawingGraphicalBaseToyViewModel drawingGraphicalBaseToyViewModel, 
            IEnumerable<ToyViewModelWrapper> toyViewModels, VisibilityState desiredVisbiVisibilityState) : base(facade)
        {
            ToyViewModels = toyViewModels;
            DesiredVisibilityState = desiredVisbiVisibilityState;
            _drawingGraphicalBaseToyViewModel = drawingGraphicalBaseToyViewModel;
        }

        public override async Task Do()
        {
            // Starts empty, so each Do records the states that were in place just before it.
            _previousValues.Clear();

            foreach (var toyViewModelWrapper in ToyViewModels)
            {
                // Items are handled one at a time and awaited, so each item sees the bucket
                // changes made for the items before it.
                await SetVisibilityState(toyViewModelWrapper, DesiredVisibilityState);
            }

            RequestDirtSweep();
        }

        public override async Task Undo()
        {
            // Previous states are restored first, then the nested bucket commands are undone in
            // reverse of the order they were done.
            foreach (var kp in _previousValues)
            {
                kp.Key.VisibilityState = kp.Value;
            }

            foreach (var cmd in Enumerable.Reverse(_cmds))
            {
                await cmd.Undo();
            }
            RequestDirtSweep();
        }

        public override string Description
        {
            get { return DesiredVisibilityState != VisibilityState.Hidden ? Strings.Hide : Strings.Show; }
            set { }
        }

        private async Task SetVisibilityState(ToyViewModelWrapper toyVm, VisibilityState vis, bool topLevel = true)
        {
            // NotApplicable items are never changed at any level.
            if (toyVm.VisibilityState == VisibilityState.NotApplicable)
            {
                return;
            }
            VisibilityState desired;

            // Top-level items take the requested state as given. Below that level, the requested
            // state is mapped from the item's current state, and any case with no change returns
            // without recording anything.
            if (topLevel)
            {
                desired = vis;
            }
            else
            {
                desired = toyVm.VisibilityState;

                // For example, a nested Visible item under a Hidden request becomes Hidden, and a
                // nested Hidden item under an ImplicitlyShown or AncestorHidden request becomes
                // Visible. Within each listed case, any other current state returns early; a
                // requested state with no case keeps the item's current state.
                switch (vis)
                {
                    case VisibilityState.Hidden:
                        if (toyVm.VisibilityState == VisibilityState.Visible ||
                            toyVm.VisibilityState == VisibilityState.AncestorHidden)
                        {
                            desired = VisibilityState.Hidden;
                        }
                        else
                        {
                            return;
                        }
                        break;
                    case VisibilityState.Visible:
                        if (toyVm.VisibilityState == VisibilityState.Hidden)
                        {
                            desired = VisibilityState.Visible;
                        }
                        else
                        {
                            return;
                        }
                        break;
                    case VisibilityState.ImplicitlyShown:
                        if (toyVm.VisibilityState == VisibilityState.Hidden
                            || toyVm.VisibilityState == VisibilityState.AncestorHidden)
                        {
                            desired = VisibilityState.Visible;
                        }
                        else
                        {
                            return;
                        }
                        break;
                    case VisibilityState.AncestorHidden:
                        if (toyVm.VisibilityState == VisibilityState.Hidden)
                        {
                            desired = VisibilityState.Visible;
                        }
                        else
                        {
                            return;
                        }
                        break;
                }
            }

            // Only the first state is kept, so an item reached more than once still restores to
            // where it started.
            if (!_previousValues.ContainsKey(toyVm))
            {
                _previousValues[toyVm] = toyVm.VisibilityState;
            }

            // When a top-level item whose parent is not the root is being hidden, a parent that
            // resolves to Visible, ImplicitlyShown or AncestorHidden turns the request into
            // Visible. A parent with no view model ends the call with only the previous state
            // recorded.
            if (topLevel && vis == VisibilityState.Hidden)
            {
                var parentToy = toyVm.GetToy().GetFirstHolderOfMe().GetParent().GetToy();
                if (!(parentToy is RootToy))
                {
                    var parentVm = Facade.ViewModelForToy(parentToy);
                    if (parentVm == null)
                    {
                        return;
                    }

                    var parentVis = _drawingGraphicalBaseToyViewModel.VisibilityStateForToyVm(parentVm, out var explicitVis);
                    if (parentVis == VisibilityState.AncestorHidden || parentVis == VisibilityState.Visible || parentVis == VisibilityState.ImplicitlyShown)
                    {
                        desired = VisibilityState.Visible;
                    }
                }
            }
            

            await SetVisibilityOnViewModel(toyVm, desired);
        }

        /// <summary>
        /// Turns a state into bucket edits. Hidden deletes the item's hidden-bucket entry and,
        /// unless the item is already explicitly Hidden, copies its holder into the shown bucket.
        /// Any other state deletes shown-bucket entries for the item and its wrapped descendants.
        /// After that, ImplicitlyShown adds a hidden-bucket copy when the state now reads Hidden or
        /// Visible, and Visible deletes the item's hidden-bucket entry.
        /// </summary>
        private async Task SetVisibilityOnViewModel(ToyViewModelWrapper vmToSet, VisibilityState desiredState)
        {
            if (desiredState == VisibilityState.Hidden)
            {
                var existing = _drawingGraphicalBaseToyViewModel.HiddenInputBucket.Children.OfType<Cubby>().FirstOrDefault(c =>
                        c.GetToy() == vmToSet.GetToy());

                if (existing != null)
                {
                    var dCmd = new DeleteCommand(Facade, existing.Yield(), DeletionMode.DeleteInstance);
                    // Each nested command is run first and then added to the list, so Undo can
                    // reverse it.
                    await DoNestedCommand(dCmd);
                    _cmds.Add(dCmd);
                }

                var currVis = _drawingGraphicalBaseToyViewModel.VisibilityStateForToyVm(vmToSet, out var isExplicit);
                // The state is read after the deletion above, so isExplicit reflects the bucket as
                // it now stands.
                if (currVis != VisibilityState.Hidden || !isExplicit)
                {

                    var cmd = new CopyCommand(Facade, vmToSet.GetToy().GetFirstHolderOfMe().Yield(),
                        _drawingGraphicalBaseToyViewModel.ShownInputBucket, false, -1);
                    await DoNestedCommand(cmd);
                    _cmds.Add(cmd);
                }
            }
            else
            {
                var toyToSet = vmToSet.GetToy();
                var cvm = Facade.ViewModelForCubby(toyToSet.GetFirstHolderOfMe());

                var wrappedDescendentToyViewModels = GetWrappedDescendantToyViewModelsExcludeNonApplicableVis(cvm);

                // This is a lazy projection, evaluated again for each shown-bucket cubby that the
                // filter checks.
                var descendentToysThatAreWrapped = wrappedDescendentToyViewModels.Select(tvm => tvm.GetToy());

                var existing = _drawingGraphicalBaseToyViewModel.ShownInputBucket.Children.OfType<Cubby>()
                    .Where(cub =>
                    {
                        var t = cub.GetToy();
                        return t == toyToSet || descendentToysThatAreWrapped.Contains(t);
                    }).ToList();

                if (existing.Any())
                {
                    var delCmd = new DeleteCommand(Facade, existing, DeletionMode.DeleteInstance);
                    await DoNestedCommand(delCmd);
                    _cmds.Add(delCmd);
                }
            }

            if (desiredState == VisibilityState.ImplicitlyShown)
            {
                // Read after the shown-bucket deletion above, so the check sees the updated state.
                var currVis = _drawingGraphicalBaseToyViewModel.VisibilityStateForToyVm(vmToSet, out _);
                if (currVis == VisibilityState.Hidden || currVis == VisibilityState.Visible)
                {
                    var cmd = new CopyCommand(Facade, vmToSet.GetToy().GetFirstHolderOfMe().Yield(), 
                        _drawingGraphicalBaseToyViewModel.HiddenInputBucket, false, -1);
                    await DoNestedCommand(cmd);
                    _cmds.Add(cmd);
                }
            }

            if (desiredState == VisibilityState.Visible)
            {
                // A matching hidden-bucket entry may not exist; FirstOrDefault yields null when
                // it does not, and nothing is deleted then.
                var existing = _drawingGraphicalBaseToyViewModel.HiddenInputBucket.Children.OfType<Cubby>().FirstOrDefault(c =>
                        c.GetToy() == vmToSet.GetToy());
                if (existing != null)
                {
                    var delCmd = new DeleteCommand(Facade, existing.Yield(), DeletionMode.DeleteInstance);
                    await DoNestedCommand(delCmd);
                    _cmds.Add(delCmd);
                }
            }
        }

        /// <summary>
        /// Walks the cubby tree depth first and collects the view models of non-reference children.
        /// Callouts and drawings are left out together with everything beneath them, and the set
        /// drops duplicates.
        /// </summary>
        private static IEnumerable<IToyViewModel> GetWrappedDescendantToyViewModelsExcludeNonApplicableVis(ICubbyViewModel cvm)
        {
            var set = new HashSet<IToyViewModel>();

            foreach (var cc in cvm.Children.OfType<ICubbyViewModel>())
            {
                if (!cc.IsReference)
                {
                    var childToy = cc.ToyViewModel.GetToy();
                    if (!(childToy is CalloutToy) && !(childToy is DrawingToy))
                    {
                        set.Add(cc.ToyViewModel);

                        foreach (var tupWrapper in GetWrappedDescendantToyViewModelsExcludeNonApplicableVis(cc))
                        {
                            set.Add(tupWrapper);
                        }
                    }
                }
            }

            return set;
        }
    }
}
