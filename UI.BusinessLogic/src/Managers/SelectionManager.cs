/*
 * Keeps the application's selection of data-tree nodes and of geometry components, plus one
 * context node, and keeps graphics, prompting and the criteria panel in step with them. Every node
 * change goes through SelectionChanged. That method may run the ambiguity resolver for a single
 * added node during a selection step, may swap an actual or nominal for its owning construction on
 * point selection, and filters by prompt selectability. It then passes the net additions and
 * removals to SelectionChangedComplete, which runs through Dispatcher.BeginInvoke outside unit
 * tests. SelectionChangedComplete updates the shared SelectionHolder under a lock, refreshes
 * graphical selection flags, notifies prompting or the criteria panel, and fires a
 * SelectionChanged event. Component selection skips that path and writes to the holder and CAD
 * sub-entity flags directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.Fitting.Geometry;
using GARSALIA.GraphicsPanes;
using GARSALIA.Logging;
using UI.Interfaces.Data;
using UI.Interfaces.Prompting;
using UI.Localization;
using UI.BusinessLogic.Facade;
using UI.BusinessLogic.Prompting;
using UI.BusinessLogic.ViewModels.Base;

namespace UI.BusinessLogic.Managers
{
    public class SelectionManager : GarsaliaLightVmBase, ISelectionManager
    {
        private readonly IFacade _facade;
        /// <summary>
        /// Single holder for both node and component selection; GetCurrentSelectionHolder hands out
        /// the result of MakeCopy rather than this instance.
        /// </summary>
        private readonly SelectionHolder _selection;
        /// <summary>
        /// Held for the whole batch in SelectionChangedComplete, so the Select/Deselect calls,
        /// graphics refresh, notifications and event for one change run as one unit.
        /// </summary>
        private readonly object _selectionLock = new object();

        /// <summary>
        /// Values are powers of two so they combine with bitwise OR, e.g. CADComponent |
        /// CloudComponent = 6; the value 16 is not assigned.
        /// </summary>
        [Flags]
        public enum SelectionModes
        {
            Object = 1,
            CADComponent = 2,
            CloudComponent = 4,
            VectorComponent = 8,
            MeshComponent = 32,
            CrossSectionCutComponent = 64
        }

        public SelectionManager(IFacade facade)
        {
            _facade = facade;
            _selection = new SelectionHolder();
        }

        protected override void OnDispose()
        {
            // The event manager is disposed before the base class runs its own disposal.
            Events?.Dispose();
            base.OnDispose();
        }

        /// <summary>
        /// Subscribers listen here for SelectionEvents.SelectionChanged, which carries a
        /// FacadeSelectionPayload holding the net added and removed nodes.
        /// </summary>
        public EventManagerWithParameter<SelectionEvents> Events { get; } =
            new EventManagerWithParameter<SelectionEvents>(SelectionEvents.LastEvent);


        #region Selecting DataTreeNodes

        private SelectionMode _selectionMode = SelectionMode.Extended;
        private IDataTreeNode _context;

        /// <summary>
        /// Indicates whether the user selects free or constrained.
        /// </summary>
        public SelectionMode SelectionMode
        {
            get => _selectionMode;
            set
            {
                // Setting the same mode again raises no PropertyChanged.
                if (value == _selectionMode)
                {
                    return;
                }

                _selectionMode = value;
                RaisePropertyChanged(nameof(SelectionMode));
            }
        }

        /// <summary>
        /// Collection-changed notifications from this collection are muted on the UI thread while
        /// SelectionChangedComplete applies a batch.
        /// </summary>
        public INotifyCollectionChanged SelectedItems => _selection.SelectedItems;

        public List<IDataTreeNode> CurrentSelection => _selection.SelectedTreeNodes;

        public List<ICubbyViewModel> SelectedCubbyViewModels =>
            CurrentSelection.OfType<ICubbyViewModel>().ToList();

        public List<Cubby> SelectedCubbies =>
            SelectedCubbyViewModels.Select(e => e.Cubby).ToList();

        /// <summary>
        /// Only CubbyViewModel nodes that have a toy view model contribute; each toy view model is
        /// cast to IExposeToy to reach its toy, and Distinct makes a toy held by several cubbies
        /// appear once.
        /// </summary>
        public List<Toy> SelectedToys => CurrentSelection.OfType<CubbyViewModel>()
            .Where(cvm => cvm != null && cvm.ToyViewModel != null)
            .Select(cvm => new {cubbyvm = cvm, toyvm = cvm.ToyViewModel})
            .Select(a => ((IExposeToy) a.toyvm).GetToy())
            .Distinct()
            .ToList();

        /// <summary>
        /// Several cubbies sharing one toy view model yield that view model once; node types other
        /// than CubbyViewModel are ignored.
        /// </summary>
        public List<IToyViewModel> SelectedToyViewModels => CurrentSelection.OfType<CubbyViewModel>()
            .Select(s => s.ToyViewModel).Distinct().ToList();

        public IEnumerable<TToyType> SelectedToysOfType<TToyType>() where TToyType : Toy
        {
            return SelectedToys.OfType<TToyType>();
        }

        public bool IsSelected(IDataTreeNode node)
        {
            return _selection.IsSelected(node);
        }

        public ISelectionHolder GetCurrentSelectionHolder()
        {
            return _selection.MakeCopy();
        }

        /// <summary>
        /// Clears everything first, then re-adds the nodes through the full SelectionChanged path
        /// and the components through AddToComponentSelection, both tagged User. Prompt filters and
        /// construction substitution therefore apply again, so the restored selection can differ
        /// from the saved one.
        /// </summary>
        public async Task SetSelection(ISelectionHolder selectionHolder)
        {
            await DeselectAll();
            await AddToSelection(selectionHolder.SelectedTreeNodes, SelectionSource.User);
            AddToComponentSelection(selectionHolder.SelectedComponents, SelectionSource.User);
        }

        public async Task AddToSelection(IDataTreeNode node, SelectionSource selectionSource)
        {
            await SelectionChanged(new List<IDataTreeNode> {node}, new List<IDataTreeNode>(), selectionSource);
        }

        public async Task AddToSelection(List<IDataTreeNode> nodes,
            SelectionSource selectionSource)
        {
            await SelectionChanged(nodes, new List<IDataTreeNode>(), selectionSource);
        }

        public async Task RemoveFromSelection(IDataTreeNode node,
            SelectionSource selectionSource)
        {
            await SelectionChanged(new List<IDataTreeNode> { }, new List<IDataTreeNode> { node }, selectionSource);
        }

        public async Task RemoveFromSelection(List<IDataTreeNode> nodes,
            SelectionSource selectionSource)
        {
            await SelectionChanged(new List<IDataTreeNode> { }, nodes, selectionSource);
        }

        public async Task SetSelection(IDataTreeNode node, SelectionSource selectionSource)
        {
            await SetSelection(new List<IDataTreeNode> { node }, selectionSource);
        }

        /// <summary>
        /// Only the difference is applied. For example, with current {A,B} and requested {B,C}, C
        /// is added and A removed, while B gets no property change.
        /// </summary>
        public async Task SetSelection(List<IDataTreeNode> nodes,
            SelectionSource selectionSource)
        {
            await SelectionChanged(nodes.Except(CurrentSelection).ToList(),
                CurrentSelection.Except(nodes).ToList(), selectionSource);
        }

        /// <summary>
        /// Call this to add or remove datatreenodes from the dialog selection.
        /// </summary>
        /// <param name="addedNodes">The nodes that were added.</param>
        /// <param name="removedNodes">The nodes that were removed.</param>
        public async Task SelectionChanged(List<IDataTreeNode> addedNodes,
            List<IDataTreeNode> removedNodes, SelectionSource selectionSource)
        {
            // An empty request returns at once without touching the dispatcher or firing events.
            if (addedNodes.Count == 0 && removedNodes.Count == 0)
            {
                return;
            }

            bool needEvent = false;

            // Ambiguity resolution runs only when exactly one node is added while the active
            // prompt's current step is a SelectionStep. The node's Descriptor must be an
            // IToyViewModel, or the explicit cast throws.
            if (addedNodes.Count == 1)
            {
                if (_facade.PromptingManager.ActivePrompt?.CurrentStep is SelectionStep step)
                {
                    var onlyToyVm = (IToyViewModel) addedNodes[0].Descriptor;
                    
                    var res = await AmbiguityResolver.Resolve(onlyToyVm, selectionSource, 
                        step.CurrentSettings, (node) => step.IsSelectable(node));
                    
                    // A null result from the resolver abandons the whole change, including any
                    // removals passed in the same call.
                    if (res == null)
                    {
                        return;
                    }

                    // The caller's list is modified in place: the node becomes the cubby view
                    // model of the first holder of the resolved toy.
                    if (res != onlyToyVm)
                    {
                        // We must have used the geometric bounding extents to resolve the ambiguity. Cast the net wider
                        addedNodes[0] = _facade.ViewModelForCubby(res.GetToy().GetFirstHolderOfMe());
                    }
                }
            }

            List<IDataTreeNode> reallyRemoved = new();
            List<IDataTreeNode> reallyAdded = new();

            // Nodes that report not selected are skipped. Under SelectByPoint, removing an actual
            // or nominal also removes its construction if that is selected. A construction reached
            // from two of its members is queued twice, which Deselect tolerates because it checks
            // the holder first.
            foreach (var node in removedNodes)
            {
                if (node.IsSelected)
                {
                    reallyRemoved.Add(node);
                    needEvent = true;
                }
                    
                IDataTreeNode construction = null;
                if (selectionSource == SelectionSource.SelectByPoint)
                {
                    // if an actual or a nominal that is owned by a construction is 
                    // deselected, we need to deselect the construction we find.
                    construction = GetConstructionIfApplicable((IToyViewModel) node.Descriptor);
                }
                
                if (construction != null && construction.IsSelected)
                {
                    reallyRemoved.Add(construction);
                    needEvent = true;
                }
            }

            // Nodes already in the holder are filtered out before any substitution.
            foreach (var node in addedNodes.Where(n => !_selection.IsSelected(n)))
            {
                var toyvm = (IToyViewModel) node.Descriptor;
                IDataTreeNode construction = null;
                // While prompting, only items the step marks selectable are taken, and they are
                // taken as they are, with no construction substitution.
                if (_facade.PromptingManager.PromptingActive)
                {
                    // We may not select non-selectable items for the active step
                    if (!toyvm.IsSelectable)
                    {
                        continue;
                    }

                    // We found a selectable item, we don't need to run the ambiguity resolver
                    construction = node;
                }
                else
                {
                    // Outside prompting, point selection of a construction's actual, nominal or
                    // computed nominal selects the construction's view model instead; other
                    // sources keep the node itself.
                    if (selectionSource == SelectionSource.SelectByPoint)
                    {
                        // If the user selected an actual or a nominal that is owned by a 
                        // construction, we select the construction instead.
                        construction = GetConstructionIfApplicable((IToyViewModel) node.Descriptor);
                    }

                    if (construction == null)
                    {
                        construction = node;
                    }

                    // The substituted construction may already be selected even though the clicked
                    // node was not; it is then skipped.
                    if (construction.IsSelected)
                    {
                        continue;
                    }
                }

                reallyAdded.Add(construction);
                needEvent = true;
            }

            // Nothing survived filtering, so no completion, graphics update or event happens.
            if (!reallyAdded.Any() && !reallyRemoved.Any())
            {
                return;
            }

            // Outside unit tests the completion is handed to Dispatcher.BeginInvoke and awaited;
            // under tests it runs inline so results are visible immediately.
            if (!Globals.InUnitTest)
            {
                await Dispatcher.BeginInvoke((Action<List<IDataTreeNode>, List<IDataTreeNode>, SelectionSource, bool>)SelectionChangedComplete,
                     reallyAdded, reallyRemoved, selectionSource, needEvent);
            }
            else
            {
                SelectionChangedComplete(reallyAdded, reallyRemoved, selectionSource, needEvent);
            }
        }

        /// <summary>
        /// Returns a view model only when the toy is a MetrologyBuildingToy whose construction's
        /// actual, nominal or computed nominal is this exact toy, and a view model exists for the
        /// construction's first holder. In every other case it returns null.
        /// </summary>
        private ICubbyViewModel GetConstructionIfApplicable(IExposeToy originalToyVm)
        {
            var mbt = originalToyVm.GetToy() as MetrologyBuildingToy;
            if (mbt != null)
            {
                var construction = mbt.GetMyConstruction(checkInputs: false);
                if (construction != null)
                {
                    if (mbt == construction.GetActual() ||
                        mbt == construction.GetNominal() ||
                        mbt == construction.GetComputedNominal())
                    {
                        var constructionVm = _facade.ViewModelForCubby(construction.GetFirstHolderOfMe());
                        if (constructionVm != null)
                        {
                            return constructionVm;
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Steps run in a fixed order. Collection events are muted first, then additions are
        /// applied before removals, so a node in both lists ends deselected. Graphics are refreshed
        /// next, while the holder already reflects the change, then the criteria panel or prompting
        /// is told, the event fires, and collection events are re-enabled.
        /// </summary>
        private void SelectionChangedComplete(
            List<IDataTreeNode> addedNodes,
            List<IDataTreeNode> removedNodes,
            SelectionSource selectionSource,
            bool needEvent)
        {
            lock (_selectionLock)
            {
                if (addedNodes.Any() || removedNodes.Any())
                {
                    _selection.SelectedItems.ShutOffCollectionChangedEventsOnUiThread = true;
                }

                foreach (var node in addedNodes)
                {
                    Select(node);
                }

                foreach (var node in removedNodes)
                {
                    Deselect(node);
                }

                UpdateGraphicsForNewSelection();
                
                // Outside prompting, every applied change is pushed to the criteria panel when one
                // exists.
                if (_facade.CriteriaPanelViewModel != null && !_facade.PromptingManager.PromptingActive)
                {
                    _facade.UserActions.PushToCriteriaPanelUserAction.Execute(null);
                }

                // We only want to send selection changed events to the prompting manager if we are currently
                // prompting for things, and the notion of node selection with regard to prompting is if the nodes
                // are added.
                if (_facade.PromptingManager.PromptingActive && addedNodes.Any())
                {
                    // Prompting receives the distinct Descriptors of added CubbyViewModel nodes
                    // only; removals and other node types are not reported to it.
                    _facade.PromptingManager.SelectionChanged(
                        addedNodes.OfType<CubbyViewModel>().Select(n => n.Descriptor).Distinct(),
                        selectionSource);
                }

                if (needEvent)
                {
                    // The payload carries the same lists that were applied, including any
                    // construction substituted for a clicked node.
                    Events.Fire(SelectionEvents.SelectionChanged,
                        new FacadeSelectionPayload {Added = addedNodes, Removed = removedNodes});
                }

                _selection.SelectedItems.ShutOffCollectionChangedEventsOnUiThread = false;
            }
        }

        /// <summary>
        /// Deselect all selections
        /// </summary>
        public async Task DeselectAll(SelectionSource selectionSource = SelectionSource.User)
        {
            // Removal goes through SelectionChanged, so removed nodes raise IsSelected and the
            // event fires. Components are then cleared with a redraw, and Clear empties the holder
            // directly, without per-node notifications, for anything the node path left behind.
            await RemoveFromSelection(CurrentSelection, selectionSource);
            ClearComponentSelection(updateGraphics:true);
            _selection.Clear();
        }
        
        /// <summary>
        /// Select everything that is not in the active play list
        /// </summary>
        public async Task SelectAll(SelectionSource selectionSource = SelectionSource.User)
        {
            // Every cubby view model whose cubby is not a child of the active play list is added.
            // Because this goes through AddToSelection, the prompting filter and, for
            // SelectByPoint, construction substitution still apply.
            var playList = _facade.PlayToysManager.ActivePlayList;
            var toBeSelected = _facade.AllCubbyViewModels
                .Where(c => !playList.Children.Contains(c.Cubby));

            await AddToSelection(toBeSelected.ToList<IDataTreeNode>(), selectionSource);
        }

        #endregion

        #region Component selection

        /// <summary>
        /// ToList makes a separate list, so callers can keep using it after the holder changes;
        /// ClearComponentSelection relies on this.
        /// </summary>
        public List<IComponentSelection> CurrentComponentSelection => _selection.SelectedComponents.ToList();

        /// <summary>
        /// Components already selected are skipped. With a SelectionStep active, only selectable
        /// components pass, and each one is reported to the prompt. When the step disallows
        /// multiple selection, they are reported but not stored in the holder. Without a step, all
        /// are stored. Graphics are refreshed for the whole input list, including skipped items.
        /// </summary>
        public void AddToComponentSelection(List<IComponentSelection> selectedComponents, SelectionSource selectionSource)
        {
            List<IComponentSelection> addedComponentsForPrompt = new();

            foreach (var selectedComponent in selectedComponents)
            {
                if (!_selection.IsSelected(selectedComponent))
                {
                    bool add = true;

                    if (_facade.PromptingManager.ActivePrompt?.CurrentStep is SelectionStep step)
                    {
                        if (step.IsSelectable(selectedComponent))
                        {
                            if (!step.AllowMultipleSelection)
                            {
                                add = false;
                            }

                            addedComponentsForPrompt.Add(selectedComponent);
                        }
                        else
                        {
                            add = false;
                        }
                    }

                    if (add)
                    {
                        _selection.Add(selectedComponent);
                        if (selectedComponent is CadComponentSelection cadComponent)
                        {
                            // CAD components also carry a selected flag on their sub-entity, which
                            // the first redraw pass in UpdateGraphicsForComponents draws from.
                            cadComponent.ComponentInfo.SubEntity.Selected = true;
                        }
                    }
                }
            }

            if (addedComponentsForPrompt.Any())
            {
                // tell the prompt manager about the newly added components only.
                _facade.PromptingManager.SelectionChanged(addedComponentsForPrompt, selectionSource);
            }

            UpdateGraphicsForComponents(selectedComponents);
        }

        /// <summary>
        /// Remove is called whether or not the component was selected, and no prompt notification
        /// is sent for removals.
        /// </summary>
        public void RemoveFromComponentSelection(List<IComponentSelection> selectedComponents)
        {
            foreach (var selectedComponent in selectedComponents)
            {
                _selection.Remove(selectedComponent);
                if (selectedComponent is CadComponentSelection cadComponent)
                {
                    cadComponent.ComponentInfo.SubEntity.Selected = false;
                }
            }

            UpdateGraphicsForComponents(selectedComponents);
        }

        public void ClearComponentSelection(bool updateGraphics = true)
        {
            // Taken before clearing so the flags can still be reset and the old items redrawn
            // afterwards; passing updateGraphics false leaves the redraw to the caller.
            var currSelection = CurrentComponentSelection;
            _selection.ClearComponentSelection();
            currSelection
                .OfType<CadComponentSelection>()
                .ForEach(c => c.ComponentInfo.SubEntity.Selected = false);

            if (updateGraphics)
            {
                UpdateGraphicsForComponents(currSelection);
            }
        }

        /// <summary>
        /// Redraws in two passes: CAD components through their sub-entities, then every other
        /// component through the view model of its Toy, obtained with GetViewModel(null).
        /// </summary>
        private void UpdateGraphicsForComponents(List<IComponentSelection> toUpdate)
        {
            var cadComponents = toUpdate.OfType<CadComponentSelection>().ToList();

            //This is for cad components only
            _facade.GraphicsPaneMgr?.UpdateGraphicsForObjects(
                cadComponents.Select(c => c.ComponentInfo.SubEntity),
                999
            );

            //This is for IndexDescription, cloud and mesh toy components
            //We need to exclude cad components because they were added in the previous call to this method
            _facade.GraphicsPaneMgr?.UpdateGraphicsForObjects(
                toUpdate.Except(cadComponents).Select(c => c.Toy.GetViewModel(null)),
                999
            );
        }

        /// <summary>
        /// Retrieve the selected indicies for a given component.
        /// </summary>
        public List<ulong> GetSelectedIndicies(Toy component)
        {
            List<ulong> wholeList = new List<ulong>();
            foreach (IndexBasedComponentSelection c in CurrentComponentSelection.OfType<IndexBasedComponentSelection>()
                .Where(c => c.Toy == component))
            {
                wholeList.AddRange(c.SelectedIndicies);
            }

            return wholeList;
        }
        #endregion

        #region Context
        /// <summary>
        /// Raise the IsContext property of the former and the new treenode, and update the graphics.
        /// </summary>
        public IDataTreeNode Context
        {
            get => _context;
            set
            {
                // Reassigning the same node raises nothing and leaves graphics alone.
                if (value == _context)
                {
                    return;
                }

                var formerContext = _context;
                _context = value;
                if (formerContext is ICubbyViewModel cubvm)
                {
                    cubvm.RaisePropertyChanged(nameof(ICubbyViewModel.IsContext));
                }

                // The new graphical context is the whole selected set when the context's toy view
                // model is part of the selection, otherwise only that toy view model. With
                // selection {A,B}, context C gives {C} and context A gives {A,B}. It stays null
                // when the new context is not an ICubbyViewModel, which clears all graphical
                // context.
                List<IToyViewModel> newSelection = null;
                
                if (_context is ICubbyViewModel cvm)
                {
                    cvm.RaisePropertyChanged(nameof(ICubbyViewModel.IsContext));
                    var currentToyVm = cvm.ToyViewModel;
                    
                    var selectedToyVms = SelectedToyViewModels;
                    newSelection = selectedToyVms.Contains(currentToyVm) ? selectedToyVms : new List<IToyViewModel> {currentToyVm};
                }
                UpdateGraphicsForNewContext(newSelection);
            }
        }

        /// <summary>
        /// Add the given node to the _selection and raise the IsSelected property on the
        /// node.
        /// </summary>
        private void Select(IDataTreeNode node)
        {
            // Null and already-selected nodes are ignored, so duplicates in an added list cause no
            // second notification.
            if (node != null && !_selection.IsSelected(node))
            {
                _selection.Add(node);
                node.RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Remove the given node from the _selection and raise the IsSelected property on the
        /// node.
        /// </summary>
        private void Deselect(IDataTreeNode node)
        {
            // Null and unselected nodes are ignored, so a construction queued twice for removal is
            // removed and notified once.
            if (node != null && _selection.IsSelected(node))
            {
                _selection.Remove(node);
                node.RaisePropertyChanged(nameof(IDataTreeNode.IsSelected));
            }
        }
        #endregion
        
        #region Graphics
        /// <summary>
        /// Works by difference. The former set is every toy view model flagged IsGraphicalContext,
        /// and the new set is the union of GraphicItemsIAffect of the considered ones. Items in
        /// both are left untouched, new-only items are flagged and redrawn, and former-only items
        /// are unflagged and redrawn. With former {A,B} and new {B,C}, C is set, A is cleared and B
        /// is left alone. A null argument clears every former item.
        /// </summary>
        private void UpdateGraphicsForNewContext(IReadOnlyCollection<IToyViewModel> toConsider)
        {
            IGraphicsPaneMgr gpm = _facade.GraphicsPaneMgr;
            
            HashSet<IToyViewModel> formerContextToyVms = _facade.AllToyViewModels
                .Where(tvm => tvm.IsGraphicalContext).ToHashSet();

            if (toConsider != null)
            {
                // Get everything related to our new context
                var newContextToyVms = toConsider.SelectMany(tvm => tvm.GraphicItemsIAffect()).ToHashSet();

                // these items are currently "in context" and they stay in context.  Save time by ignoring them.
                var sameContextToyVms = newContextToyVms.Intersect(formerContextToyVms).ToHashSet();
                
                // they're handled, remove them
                newContextToyVms.ExceptWith(sameContextToyVms);
                formerContextToyVms.ExceptWith(sameContextToyVms);
            
                // newContextToyVms is really only things to ADD to context.  Set them appropriately
                foreach (var toyvm in newContextToyVms)
                {
                    toyvm.IsGraphicalContext = true;
                }

                // Update their display
                gpm.UpdateGraphicsForObjects(newContextToyVms, 999);
            }

            //formerContextToyVms are now remaining Toys which previously had context.  So remove them.
            foreach (var toyvm in formerContextToyVms)
            {
                toyvm.IsGraphicalContext = false;
            }
            
            // When this function is called with null as the parameter it means that the context is going away. This
            // will also be the first Update to happen
            gpm.UpdateGraphicsForObjects(formerContextToyVms, 999);
        }

        /// <summary>
        /// Uses the same difference scheme on IsGraphicallySelected. It is called after the holder
        /// changes, so SelectedToyViewModels already reflects the new selection; items reached
        /// through GraphicItemsIAffect of any selected view model are included.
        /// </summary>
        public void UpdateGraphicsForNewSelection()
        {
            //Get everything currently in selected mode
            HashSet<IToyViewModel> formerSelections = _facade.AllToyViewModels
                .Where(tvm => tvm.IsGraphicallySelected).ToHashSet();

            var newSelections = SelectedToyViewModels.SelectMany(tvm => tvm.GraphicItemsIAffect()).ToHashSet();

            // These items are currently selected graphically and will stay selected.  Save time by ignoring them.
            var sameSelection = newSelections.Intersect(formerSelections).ToHashSet();
                
            // they're handled, remove them
            newSelections.ExceptWith(sameSelection);
            // After this the two sets are disjoint, so clearing and setting the flags below never
            // touch the same item.
            formerSelections.ExceptWith(sameSelection);

            //Remove from graphical selection mode those Toys that no longer should be in selected graphically
            foreach (var toyvm in formerSelections)
            {
                toyvm.IsGraphicallySelected = false;
            }

            //Set newly selected graphically items to selected graphically.
            foreach (var toyvm in newSelections)
            {
                toyvm.IsGraphicallySelected = true;
            }
            
            // Update all of their display
            var gpm = _facade.GraphicsPaneMgr;
            // Both newly selected and newly deselected items are redrawn; unchanged ones are not.
            gpm.UpdateGraphicsForObjects(newSelections, 999);
            gpm.UpdateGraphicsForObjects(formerSelections, 999);
        }
        #endregion
    }
}
