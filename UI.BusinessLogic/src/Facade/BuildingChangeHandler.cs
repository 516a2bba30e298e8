/*
 * Turns batches of building change packets into view-model, panel, graphics, clipboard and
 * selection updates, and turns building notifications into computing-state updates.
 * HandleBuildingChanges sorts each packet by type. It gathers view models into sets: ones needing
 * refresh, ones needing a graphics update, ones that finished computing, and ones deleted, plus a
 * set of deleted cubbies. It applies these sets only after the loop, in a fixed order. The
 * constructor starts a BuildingNotificationProcessor on the backplane's outgoing notification
 * queue, passing itself in. Disposal disposes that processor and shields RefreshQueue. Commands
 * let the user request or cancel a dirt sweep on the backplane.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Input;
using GARSALIA;
using GARSALIA.Backplane;
using GARSALIA.Core;
using GARSALIA.CAD;
using GARSALIA.Data.Framework;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using GARSALIA.GraphicsPanes;
using GARSALIA.Instruments;
using GARSALIA.Logging;
using Prism.Commands;
using UI.BusinessLogic.Commands;
using UI.BusinessLogic.ViewModels;
using UI.BusinessLogic.ViewModels.Base;
using UI.BusinessLogic.ViewModels.Toasts;
using UI.BusinessLogic.ViewModels.Toys;
using UI.BusinessLogic.ViewModels.Toys.PhysicalToys;
using UI.Injection;
using UI.Interfaces;
using UI.Interfaces.Data;
using UI.Localization;
using UI.Settings;
using Strings = UI.Localization.Strings;

namespace UI.BusinessLogic.Facade
{
    public class BuildingChangeHandler : GarsaliaLightVmBase,
        IBuildingChangeHandler, IProcessBuildingNotifications
    {
        /// <summary>
        /// Gets or sets whether changed view models are queued for refresh.
        /// </summary>
        public static bool OptimizeForNullObjects { get; set; } = true;

        private readonly Facade _facade;
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("BuildingChangeHandler");
        private static readonly ILogIt debugLogger = LogItFactory.Instance.GetLogger("BuildingChangeHandler_Debug");
        /// <summary>
        /// RefreshViewModels adds changed view models here when OptimizeForNullObjects is true;
        /// OnDispose activates its shield.
        /// </summary>
        public GarsaliaQueue RefreshQueue { get; } = new GarsaliaQueue(@"Refresh Queue");
        /// <summary>
        /// Made in the constructor from the backplane's outgoing notification queue, with this
        /// instance passed in; disposed in OnDispose.
        /// </summary>
        private readonly BuildingNotificationProcessor _notificationProcessor;
        private Backplane _backPlane;
        /// <summary>
        /// Backing field for IsBuildingComputing, changed only by NotificationSweeping packets.
        /// </summary>
        private bool _isBuildingComputing;

        public BuildingChangeHandler(Backplane backPlane, Facade facade)
        {
            _backPlane = backPlane;
            _facade = facade;

            _notificationProcessor = new BuildingNotificationProcessor(this, _backPlane.BuildingNotificationQueueOut);
        }

        /// <summary>
        /// Handles each packet in order and collects its effects into sets; the post-loop steps
        /// then act on all packets at once. Because the collections are sets, a view model touched
        /// by several packets is refreshed or redrawn only once. Entries may be null, because
        /// ViewModelForToy results are added unchecked; nulls are filtered out before refresh,
        /// before the graphics update and before OnComputed. A null shieldActive never stops the
        /// loop.
        /// </summary>
        public async Task HandleBuildingChanges(List<object> packets, Func<bool> shieldActive)
        {
            var needGraphicalUpdate = new HashSet<IToyViewModel>();
            var needRefresh = new HashSet<IToyViewModel>();
            var finishedComputation = new HashSet<IToyViewModel>();
            // Collects parent toys whose tree nodes may need a refresh even though no packet names
            // them directly; they are walked upward after the loop.
            var nonAffectedParentsRefresher = new NonAffectedParentsRefresher();
            bool refreshSelectedGraphicalStates = false;
            // Deleted view models are kept so their graphics can be removed and so they are
            // excluded from the final graphics update.
            HashSet<IToyViewModel> vmsDeleted = new HashSet<IToyViewModel>();
            HashSet<Cubby> cubbiesDeleted = new HashSet<Cubby>();
            foreach (var packet in packets)
            {
                // Checked before each packet. Breaking skips only the remaining packets: the
                // post-loop refresh, notification, clipboard and queue-marker steps still run.
                if (shieldActive?.Invoke() == true)
                {
                    break;
                }
                switch (packet)
                {
                    case BuildingCubbyInserted insertedPacket:
                    {
                        var insertedToy = insertedPacket.insertedCubbiesToy;
                        var insertedCubby = insertedPacket.insertedCubby;

                        //If we are swapping toy creation methods and inserting, most likely we just want to wrap it up and add to tree. But this packet will place it in the wrong place, so we need to do that
                        if (ToyViewModelFactory.ShouldWrapToy(insertedToy))
                        {
                            // Parent may be null, in which case a null toy is passed to the
                            // refresher.
                            nonAffectedParentsRefresher.AddPotentialNonAffectedParent(insertedCubby.Parent?.GetToy());
                            refreshSelectedGraphicalStates = true;    //To get highlight alignment to properly align in callouts, we need to refresh
                        }

                        // Factory may return null, and then nothing is queued. IsReference is
                        // false only when this cubby is the toy's first holder, so that holder is
                        // the primary entry and any others are marked as references.
                        var cubbyVm = CubbyViewModel.Factory(insertedCubby, insertedToy, _facade, insertedPacket.insertedCubbyIndex);
                        if (cubbyVm != null)
                        {
                            needGraphicalUpdate.Add(cubbyVm.ToyViewModel);
                            cubbyVm.IsReference = !insertedCubby.AmIFirstHolderOfToy();
                        }

                        break;
                    }
                    case BuildingToyAttachedToCubby attachedPacket:
                    {
                        var insertedCubby = attachedPacket.cubby;
                        var insertedToy = attachedPacket.attachedToy;
                        // An earlier packet, such as a cubby insert, may already have made the
                        // view model for this cubby; the check keeps a second one from being
                        // built.
                        bool wasNotAlreadyMadeAndAddedToVm = (_facade.ViewModelForCubby(insertedCubby) == null);
                        if (wasNotAlreadyMadeAndAddedToVm)
                        {
                            CubbyViewModel.Factory(insertedCubby, insertedToy, _facade, attachedPacket.indexInNewParent);
                            needGraphicalUpdate.Add(_facade.ViewModelForToy(insertedToy));
                        }

                        break;
                    }
                    case BuildingToyDetachedFromCubby detachedPacket:
                    {
                        var detachedToy = detachedPacket.detachedToy;
                        var remainingHolders = detachedPacket.remainingHoldersOfDetachedToy;

                        // A detached GDT construction bucket also refreshes the view model of the
                        // cubby's parent, whether that parent is a toy or a cubby.
                        if (detachedToy is GeometryConstructionGDTBucket)
                        {
                            AddRefreshableItems(detachedPacket, needRefresh);
                        }

                        // True when no cubby holds the toy any more; this decides between full
                        // removal and re-marking references.
                        bool wasOnlyHolder = !remainingHolders.Any();
                        if (wasOnlyHolder)
                        {
                            var frameToy = detachedToy as FrameToy;
                            // Removing the last holder of the current working frame fires the
                            // Disposing event and then shows a warning toast keyed by that frame
                            // toy.
                            if (frameToy != null && _facade.Building.Converter.WorkingFrameToy == frameToy)
                            {
                                await _facade.WorkingFrameManager.Notifier.Fire(WorkingFrameEvents.Disposing,frameToy);

                                var payload = new ShowToastPayload(
                                    Strings.Invalid_Active_Frame,
                                    Strings.ActiveFrameInvalid,
                                    ToastSeverity.Warning)
                                {
                                    ToastDuration = TimeSpan.Zero,
                                    ToastID = frameToy
                                };
                                Aggregator.GetEvent<ShowToastEvent>().Publish(payload);
                            }
                        } 
                        else
                        {
                            refreshSelectedGraphicalStates = true;    //To get highlight alignment to properly align in callouts, we need to refresh
                            // The first remaining holder becomes the primary entry. For example,
                            // with holders [A, B, C] left, A gets IsReference false and B and C
                            // get true.
                            var firstTimeSeeingItem = remainingHolders.FirstOrDefault();
                            foreach (var remainingHolder in remainingHolders)
                            {
                                var remainingHolderVm = _facade.ViewModelForCubby(remainingHolder);
                                if (remainingHolderVm != null)
                                {
                                    remainingHolderVm.IsReference = remainingHolder != firstTimeSeeingItem;
                                }
                            }
                        }
                        
                        //Remove if needed
                        var cubbyViewModel = _facade.ViewModelForCubby(detachedPacket.cubby);
                        // Stays null when there is nothing to remove. If a cubby view model
                        // exists, its Delete decides what is removed.
                        IToyViewModel removedVm = null;
                        if (cubbyViewModel != null)
                        {
                            //If we removed the last instance of this object on the plate, remove from tree
                            removedVm = await cubbyViewModel.Delete(detachedPacket.parentOfCubby, detachedToy, wasOnlyHolder, _facade);
                        }
                        else if (wasOnlyHolder)
                        {
                            // When the cubby has no view model but the toy has lost its last
                            // holder, the toy's own view model is removed.
                            removedVm = _facade.ViewModelForToy(detachedToy);
                        }
                        
                        // A removed view model is taken out of both panels and recorded in
                        // vmsDeleted before it is disposed, so its graphics are cleared after the
                        // loop.
                        if (removedVm != null)
                        {
                            _facade.PropertyPanelViewModel?.RemoveItemFromPanel(removedVm);
                            _facade.CriteriaPanelViewModel?.RemoveItemFromPanel(removedVm);
                            vmsDeleted.Add(removedVm);
                            removedVm.Dispose(_facade); 
                        }

                        break;
                    }
                    case BuildingCubbyRemoved cubbyRemoved:
                    {
                        // Removed cubbies are only recorded here; they are purged from the
                        // clipboard after the loop.
                        nonAffectedParentsRefresher.AddPotentialNonAffectedParent(cubbyRemoved.parentsToy);
                        cubbiesDeleted.Add(cubbyRemoved.removedCubby);
                        break;
                    }
                    case BuildingCubbyParentChanged cubbyChanged:
                    {
                        // Moves the existing cubby view model from the old holder's children to
                        // the new holder's. Nothing happens if the moved cubby has no view model.
                        var cubbyBeingMoved = _facade.ViewModelForCubby(cubbyChanged.cubbyBeingMoved);
                        if (cubbyBeingMoved != null)
                        {
                            var oldParent = cubbyChanged.oldParent;
                            var oldParentToy = oldParent as Toy;
                            // A parent can be a Toy, in which case its first holder cubby's view
                            // model is used, or a Cubby used directly.
                            var oldHolder = oldParentToy != null ? oldParentToy.GetFirstHolderOfMe() : (Cubby) oldParent;
                            _facade.ViewModelForCubby(oldHolder).Children.Remove(cubbyBeingMoved);
                            if (!Globals.InUnitTest)
                            {
                                Injector.GetInstance<IDispatcher>().Wait(); //This is here just to add a delay seemingly fixes the observable binding modifications meshing with other list events where clicking canvas individually doesnt any selection changes. In unit tests this can cause infinite loop
                            }

                            var newParent = cubbyChanged.newParent;
                            var newParentToy = newParent as Toy;
                            var newHolder = newParentToy != null ? newParentToy.GetFirstHolderOfMe() : (Cubby) newParent;
                            var newHolderVm = _facade.ViewModelForCubby(newHolder);
                            // Placed using the new parent's children list and index, so it lands
                            // at the matching position in the tree.
                            newHolderVm.InsertCubbyVmInProperIndex(cubbyChanged.newParentChildren, cubbyChanged.indexInNewParent,
                                cubbyBeingMoved);
                            
                            
                            //only refresh old toy/cubby once (subsequent clean) and only if it is actually empty (not in unit test AND has no children)
                            nonAffectedParentsRefresher.AddPotentialNonAffectedParent(oldParentToy);
                            // Both parents are queued for the upward refresh walk after the loop.
                            nonAffectedParentsRefresher.AddPotentialNonAffectedParent(newParentToy);
                            var toyBeingMoved = cubbyChanged.toyBeingMoved;
                            // Only point and cloud toys trigger a cosmetic change on the building
                            // when moved.
                            if (toyBeingMoved is PointToy || toyBeingMoved is CloudToy)
                            {
                                _facade.Building.OnToyCosmeticChange(toyBeingMoved);
                            }
                        }

                        break;
                    }
                    case BuildingToySwappedKeepingCubbiesThatHoldIt toySwappedPacket:
                    {
                        var oldToy = toySwappedPacket.oldToy;
                        var newToy = toySwappedPacket.newToy;
                        logger.Debug("BuildingToySwappedKeepingCubbiesThatHoldIt packet. oldToy: " + oldToy.Name + ". newToy: " + newToy.Name);
                        // Gets the view model for each cubby that still holds the swapped-in toy.
                        var newToyCubbies = toySwappedPacket.newToyHolders.Select(t => t.GetViewModel(_facade)).ToList();
                        Cubby firstCubby = toySwappedPacket.newToyHolders.FirstOrDefault();
                        var newToyVm = _facade.ViewModelForToy(newToy);
            
                        IList<IDataTreeNode> existingChildren = null; //if multiple cubbies hold the newToy, they should all share the same visual tree (wrapped toy)
                        
                        var oldToyVm = _facade.ViewModelForToy(oldToy);
                        // If no view model exists for the new toy, it is wrapped, and the old view
                        // model's visibility is carried over. Otherwise, the first holder's
                        // children list is reused for every holder.
                        if (newToyVm == null)
                        {
                            //We are making some sort of toy we currently dont support. Best we can do is wrap it up and prep to dispose of oldToy 
                            newToyVm = ToyViewModelFactory.WrapToy(newToy, _facade);
                            if (oldToyVm != null)
                            {
                                newToyVm.VisibilityState = oldToyVm.VisibilityState;
                            }
                        }
                        else
                        {
                            existingChildren = _facade.ViewModelForCubby(firstCubby).Children; 
                        }

                        foreach (var newToyCubby in newToyCubbies)
                        {
                            // Every holder's cubby view model is pointed at the same new toy view
                            // model.
                            newToyCubby.ToyViewModel = newToyVm;
                            if (existingChildren != null) //If we already support this type of toy, realistically its going to be wrapped around a shadow toyVM that supports children
                            {
                                newToyCubby.Children = existingChildren;
                            }
                        }

                        logger.Debug($@"BuildingToySwappedKeepingCubbiesThatHoldIt about to dispose oldToy: {oldToy.Name}, oldToyVm: {oldToyVm?.Name}");
                        //try to dispose of old Toy VM when it is orphaned
                        if (oldToyVm != null)
                        {
                            // The old view model is added to vmsDeleted, so its graphics are
                            // removed and it is left out of the graphics update after the loop.
                            vmsDeleted.Add(oldToyVm);
                            oldToyVm.Dispose(_facade);
                        }

                        // oldToyVm may be null here when the old toy had no view model.
                        _facade.PropertyPanelViewModel?.UpdateForToySwap(oldToyVm, newToyVm);
                        break;
                    }
                    // Markers are not acted on per packet; GarsaliaQueue.ProcessQueueMarkers
                    // receives the whole batch at the end.
                    case QueueMarker _:
                        //Do nothing for this currently
                        break;
                    case BuildingToyCosmeticChange cosmeticChange:
                    {
                        var cosmeticallyChangedToy = cosmeticChange.cosmeticallyChangedToy;
                        var toyVm = _facade.ViewModelForToy(cosmeticallyChangedToy);
                        // Both the refresh and the graphics update are needed, because a cosmetic
                        // change can affect list display and drawing.
                        needRefresh.Add(toyVm);
                        needGraphicalUpdate.Add(toyVm);

                        //If it is a group toy, all list items should also update.
                        if (cosmeticallyChangedToy is MetrologyBuildingToy metrologyBuildingToy)
                        {
                            // The construction that owns the metrology toy is refreshed as well,
                            // when it has a view model.
                            var tolerance = metrologyBuildingToy.GetMyConstruction();
                            if (tolerance != null)
                            {
                                var group = _facade.ViewModelForToy(tolerance);
                                if (group != null)
                                {
                                    needRefresh.Add(group);
                                }
                            }
                        }

                        break;
                    }
                    case BuildingToyRenamed renamePacket:
                    {
                        var vm = _facade.ViewModelForToy(renamePacket.renamedToy);
                        
                        if(vm != null)
                        {
                            // Called only when the renamed toy has a view model; the rename event
                            // is published in the same case.
                            _facade.RequestRefresh(vm.Name);
                            _facade.EventAggregator.GetEvent<ToyRenamedEvent>().Publish(renamePacket.renamedToy);
                        }

                        //Ensure any viewmodel is refreshed for a potential description token change
                        foreach (var toyAffectedByNameChange in renamePacket.renamedToy.GetAllPathsToRoot().SelectMany(t => t.OfType<Cubby>().Select(c => c.GetToy())).ToList())
                        {
                            // For each path to the root, the toy of every cubby along the path is
                            // refreshed, so any ancestor showing the name updates.
                            var vmInPath = toyAffectedByNameChange.GetViewModel(_facade);
                            if (vmInPath != null)
                            {
                                needRefresh.Add(vmInPath);
                            }
                        }
                        break;
                    }
                    case BuildingComputationsFinished finished:
                    {
                        // Only Toy entries are handled; other computed things are ignored.
                        foreach (var thing in finished.thingsThatComputed)
                        {
                            if (thing is Toy toy)
                            {
                                if (toy is GeometryConstructionGDTBucket glBucket)
                                {
                                    // A computed GDT bucket also refreshes the first IGDTBucket
                                    // found on its paths to the root.
                                    var groupToy = glBucket.GetFirstTypeInPathsToRoot<IGDTBucket>() as Toy;
                                    if (groupToy != null)
                                    {
                                        var groupVm = _facade.ViewModelForToy(groupToy);
                                        needRefresh.Add(groupVm);
                                    }
                                }

                                if (toy is ICalloutTarget target)
                                {
                                    // Callouts that point at a computed target are redrawn, since
                                    // their placement depends on the target's result.
                                    needGraphicalUpdate.UnionWith(
                                        target.GetMyCallouts().Select(calloutToy => _facade.ViewModelForToy(calloutToy)));
                                }
                                var vm = _facade.ViewModelForToy(toy);
                                needGraphicalUpdate.Add(vm);
                                needRefresh.Add(vm);
                                // OnComputed runs for these after the refresh, clipboard and
                                // selection steps but before the graphics update.
                                finishedComputation.Add(vm);
                            }
                        }

                        break;
                    }
                    case BuildingOnThingChangedCalled onThingChagned:
                    {
                        if (onThingChagned.thingInOnThingChanged is Toy toy)
                        {
                            var vm = _facade.ViewModelForToy(toy);
                            needRefresh.Add(vm);
                            needGraphicalUpdate.Add(vm);
                        }
                        break;
                    }
                    case BuildingThingsChanged thingChanged:
                    {
                        // Only Toy items are used; each one's view model gets both a refresh and a
                        // graphics update.
                        foreach (var toy in thingChanged.thingsThatChanged.OfType<Toy>())
                        {
                            var vm = _facade.ViewModelForToy(toy);
                            needRefresh.Add(vm);
                            needGraphicalUpdate.Add(vm);
                        }
                        break;
                    }
                    case MetrologyBuildingGeometryConstructionNominalAutoExtracted autoExtract:
                    {
                        // Uses the first cubby that holds the construction's nominal; nothing runs
                        // if there is no nominal or no holder.
                        var fc = autoExtract.construction.GetNominal()?.GetFirstHolderOfMe();
                        if (fc != null)
                        {
                            NominalAutoExtractedCommand nominalAutoExtractedCommand = new NominalAutoExtractedCommand(_facade, fc.Yield());
                            nominalAutoExtractedCommand.Run();
                        }

                        break;
                    }
                    case MetrologyBuildingTargetObservationReplaced replaceObs:
                        OnMetrologyBuildingTargetObservationReplaced(replaceObs);
                        break;
                    case OnToyWrappedPacket toyWrappedPacket:
                        // Wrap packets are passed to the facade with their callback, which the
                        // facade applies to the resulting view model.
                        _facade.HandleToyWrapped(toyWrappedPacket.Toy, toyWrappedPacket.ViewModelAction);
                        break;
                    case OnCubbyWrappedPacket cubbyWrappedPacket:
                        _facade.HandleCubbyWrapped(cubbyWrappedPacket.Cubby, cubbyWrappedPacket.ViewModelAction);
                        break;
                    //We dont do anything for these currently.
                    case BuildingToysRemoved _:
                    // These packet types are accepted without action so they do not reach the
                    // default branch.
                    case BuildingToyAdded _:
                        break;
                    default:
                    {
                        // Unknown packet types are logged at debug level and skipped; the batch
                        // carries on.
                        logger.Debug($@"----RECEIVED UNHANDLED BUILDING CHANGE PACKET OF TYPE {packet.GetType()}!----");
                        break;
                    }
                }
            }


            // Walks up from the recorded parents and adds their view models to the refresh set.
            var extraViewModelsToRefresh = nonAffectedParentsRefresher.WalkUpAndCollectViewModelsUntilNotDrillableAnymore(_facade);
            needRefresh.UnionWith(extraViewModelsToRefresh);

            // Drops null view models and those whose toy no longer belongs to a building, such as
            // toys removed earlier in this batch.
            var needsRefresh = needRefresh.Where(vm => vm?.GetToy()?.GetBuilding() != null).ToList(); 
            if (needsRefresh.Any())
            {
                RefreshViewModels(needsRefresh);
            }

            //Remove orphan graphics
            _facade.GraphicsPaneMgr?.RemoveGraphicsForObjects(vmsDeleted);
            // Only packets of type BuildingChangeNotification are forwarded, so wrap packets and
            // other kinds are left out.
            var properPackets = packets.OfType<BuildingChangeNotification>().ToList();
            _facade.ThingsChangedNotifier.NotifyOfThingsChanged(properPackets);

            // The result is null when there is no clipboard bucket; a null fails the > 0 test, so
            // nothing is logged.
            var removeFromClipboard = _facade.ClipboardBucket?.OnCubbiesRemoved(cubbiesDeleted);
            if (removeFromClipboard > 0)
            {
                logger.Warn("Deleted items removed from clipboard!");
            }

            // Set by wrapped inserts and by detaches that leave other holders, so selection
            // highlights line up again.
            if (refreshSelectedGraphicalStates)
            {
                _facade.SelectionManager.UpdateGraphicsForNewSelection();
            }

            foreach (var vm in finishedComputation)
            {
                vm?.OnComputed();
            }

            // Nulls and view models deleted in this batch are excluded, so disposed view models
            // are not redrawn.
            var viewModelsForGraphic = needGraphicalUpdate.Where(g => g != null).Except(vmsDeleted).ToList();
            _facade.GraphicsPaneMgr?.UpdateGraphicsForObjects(viewModelsForGraphic, 999);
            
            // Runs last, after every update above has been applied for this batch.
            GarsaliaQueue.ProcessQueueMarkers(packets);
        }

        /// <summary>
        /// The detached cubby's parent is either a Toy, whose view model is used, or a Cubby, whose
        /// Data's view model is used. A null view model can be added here; it is filtered out
        /// later.
        /// </summary>
        private void AddRefreshableItems(BuildingToyDetachedFromCubby detachedPacket, HashSet<IToyViewModel> needRefresh)
        {
            if (detachedPacket.parentOfCubby is Toy toy)
            {
                var toyVm = _facade.ViewModelForToy(toy);
                needRefresh.Add(toyVm);
            }

            if (detachedPacket.parentOfCubby is Cubby cubby)
            {
                var cubbyVm = _facade.ViewModelForToy(cubby.Data);
                needRefresh.Add(cubbyVm);
            }
        }

        private void RefreshViewModels(IEnumerable<IToyViewModel> changedToys)
        {
            // When the flag is off, changed view models are refreshed here at once instead of
            // being queued.
            if (!OptimizeForNullObjects)
            {
                foreach (var refreshable in changedToys.OfType<IRefreshable>())
                {
                    refreshable.ProcessorRefresh();
                }
                return;
            }

            // The whole batch is handed to the refresh queue in one call.
            RefreshQueue.Enqueue(changedToys);
        }

        /// <summary>
        /// Replacing a target's observation is handled by running a SwapTargetObservationCommand
        /// with the target, old observation and new observation.
        /// </summary>
        private void OnMetrologyBuildingTargetObservationReplaced(MetrologyBuildingTargetObservationReplaced pak)
        {
            logger.Info($"Target Observation Replaced for {pak.target}");

            new SwapTargetObservationCommand(_facade)
            {
                Target = pak.target,
                OldObservation = pak.oldObservation,
                NewObservation = pak.newObservation
            }.Run();
        }

        /// <summary>
        /// Handles notifications from the backplane's outgoing notification queue, in order.
        /// Unknown types are logged as warnings and skipped.
        /// </summary>
        public async Task HandleBuildingNotifications(IEnumerable<object> packets)
        {
            foreach (var packet in packets)
            {
                switch (packet)
                {
                    case NotificationDirty p:
                    {
                        foreach (var t in p.items.OfType<Toy>())
                        {
                            // Target toys get no adorner or computing updates from dirty
                            // notifications.
                            if (t is TargetToy)
                            {
                                continue;
                            }

                            var vm = _facade.ViewModelForToy(t);
                            // Toys with no view model are skipped through the null-conditional
                            // calls.
                            vm?.AdornerChanged();
                            vm?.ComputingChanged();
                            
                        }

                        break;
                    }
                    case NotificationSweeping p:
                    {
                        // IsBuildingDirty is raised only when a sweep ends, because that is when
                        // the set of affected things has settled.
                        if (p.sweeping)
                        {
                            IsBuildingComputing = true;
                        }
                        else
                        {
                            IsBuildingComputing = false;
                            RaisePropertyChanged(nameof(IsBuildingDirty));
                        }

                        //Update the computing state of toys that manage dirt
                        var toys = _facade.AllToyViewModels.Where(tvm => tvm.GetToy() is IDirtManagement &&
                                                                   !(tvm is PointToyViewModel));
                        // At both the start and the end of a sweep, every view model whose toy
                        // manages dirt is told its computing state changed; point toy view models
                        // are left out.
                        foreach (var others in toys)
                        {
                            others.ComputingChanged();
                        }

                        break;
                    }
                    // Accepted without action so it does not fall into the warning branch.
                    case NotificationAffectedToys p:
                        break;
                    default:
                    {
                        logger.Warn($@"----Received Unhandled Building Notification Packet of type {packet.GetType()}!----");
                        break;
                    }
                }
            }
        }


        public void RequestDirtSweep()
        {
            // Does nothing if there is no backplane.
            _backPlane?.RequestDirtSweep();
        }

        /// <summary>
        /// Gets a value indicating whether the building is currently dirty by way of our background thread re-computing toys on cycle.
        /// </summary>
        public bool IsBuildingComputing
        {
            get => _isBuildingComputing;
            private set
            {
                // Setting the same value raises no property change.
                if (value == _isBuildingComputing)
                {
                    return;
                }
                _isBuildingComputing = value;
                RaisePropertyChanged(nameof(IsBuildingComputing));
            }
        }

        /// <summary>
        /// Each read returns a new command, which cancels the backplane's dirt sweep and then shows
        /// a toast.
        /// </summary>
        public ICommand OnCancelComputeCycle => new DelegateCommand(() =>
        {
            _backPlane?.CancelDirtSweep();
            var payload = new ExclamationShowToastPayload(Strings.Computation_Cancelled);
            Aggregator.GetEvent<ShowToastEvent>().Publish(payload);
        });

        /// <summary>
        /// Worked out on each read from the building; false when there is no facade.
        /// </summary>
        public bool IsBuildingDirty => _facade?.Building.AreThereAffectedThings() ?? false;

        private DelegateCommand _onRequestDirtSweep;
        /// <summary>
        /// Created on first read and reused after that.
        /// </summary>
        public ICommand OnRequestDirtSweep => _onRequestDirtSweep = _onRequestDirtSweep ?? new DelegateCommand(RequestDirtSweep);

        protected override void OnDispose()
        {
            // The notification processor is disposed first, then the refresh queue's shield is
            // activated, then the base dispose runs.
            _notificationProcessor?.Dispose();
            RefreshQueue.ActivateShield();
            base.OnDispose();
        }
    }

    /// <summary>
    /// Carries a toy and a callback; HandleBuildingChanges passes both to the facade's
    /// HandleToyWrapped.
    /// </summary>
    internal class OnToyWrappedPacket
    {
        public Toy Toy;
        public Action<IToyViewModel> ViewModelAction;
    }

    /// <summary>
    /// The cubby counterpart, passed to the facade's HandleCubbyWrapped.
    /// </summary>
    internal class OnCubbyWrappedPacket
    {
        public Cubby Cubby;
        public Action<ICubbyViewModel> ViewModelAction;
    }
}
