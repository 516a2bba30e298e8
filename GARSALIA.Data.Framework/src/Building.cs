using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Data.Framework
{
    /// <summary>
    /// A Building houses a structure of Things.
    /// </summary>
    [Serializable]
    public abstract class Building :IPostDeserialize, IDisposable
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("Building");

        RootCubby root;

        public RootCubby Root
        {
            get { return root; }
            set { root = value; }
        }

        public Toy Top
        {
            get { return root.GetToy(); }
        }

        public const char ThingPathDelimeter = '/';
        public const char ThingNameDelimeterReplacement = '-';
        public const char ThingNameAugmenter = '*';

        [NonSerialized]
        bool
            sweepingDirt;
        [NonSerialized]
        ManualResetEventSlim
            sweepCancelWaiter;
        [NonSerialized]
        object
            sweepDirtLock;
        [NonSerialized]
        object
            cancelSweepVariableLock;
        [NonSerialized]
        protected CancellationTokenSource
            cancelSweep;
        [NonSerialized]
        BuildingChangeAccumulator
            changeAccumulator;
        [NonSerialized]
        public GarsaliaThreadSafeHashSet<Thing>
            NotificationsToBlock = new GarsaliaThreadSafeHashSet<Thing>();

        //This list is basically a light-weight 'freezing' of important objects (computables) 
        //that might be changing while we're doing a sweep.  This is so we can quickly stop a 
        //running sweep if we find out someone changed a 'running' computable.
        [NonSerialized]
        GarsaliaThreadSafeList<Thing>
            affectedThingsBeingSwept;
        [NonSerialized]
        object
            affectedThingsBeingSweptLock; //Lock for the above list.

        [NonSerialized]
        GarsaliaQueue
            buildingChangeQueue;
        [NonSerialized]
        GarsaliaQueue
            buildingNotificationQueue;

        public Building()
        {
            Root = new RootCubby(this);

            InitializeNonSerializedMembers();
        }

        public void Clear()
        {
            // Tearing down the old tree also cancels any sweep and clears pending changes before
            // the new root replaces it.
            InnerDispose();
            Root = new RootCubby(this);
        }

        private void InitializeNonSerializedMembers()
        {
            sweepDirtLock = new object();
            cancelSweepVariableLock = new object();
            affectedThingsBeingSweptLock = new object();
            changeAccumulator = new BuildingChangeAccumulator();

            NotificationsToBlock = new GarsaliaThreadSafeHashSet<Thing>();
        }

        public static string PurifyName(string nameToPurify)
        {
            if(nameToPurify == null)
                return null;

            // Path delimiters become '-' and any run of whitespace becomes a single space. For
            // example, "a/b \t c" becomes "a-b c". Null passes through as null.
            return Regex.Replace(nameToPurify.Replace(ThingPathDelimeter, ThingNameDelimeterReplacement), @"\s+", " ");
        }

        public static void GiveToyUniqueNameUsingThingAugmenter(Toy toyToMakeUnique, string desiredName)
        {
            if (!toyToMakeUnique.WillNameBeUniqueInFirstHolderLocation(desiredName))
            {
                Toy currentHolder;
                string tmpName;
                do
                {
                    currentHolder = toyToMakeUnique;   
                    tmpName = desiredName + ThingNameAugmenter;
                    desiredName = tmpName;
                }
                while (!currentHolder.WillNameBeUniqueInFirstHolderLocation(tmpName));
            }
            toyToMakeUnique.Name = desiredName;
        }

        public Toy FindToy(string path)
        {
            var cubby = FindCubby(path);
            return cubby == null ? null : cubby.GetToy();
        }

        public Cubby FindCubby(string path)
        {
            string[] splitPath = (path ?? "").Split(ThingPathDelimeter);
            // A null or empty path means the root. Each segment is looked up in turn, so an empty
            // segment from "a//b" is passed to FindChild as "".
            if (splitPath.Length == 1 && splitPath[0].Equals(""))
                return Root;

            Cubby current = Root;

            foreach (var name in splitPath)
            {
                current = current.FindChild(name);
                if (current == null)
                    return null;
            }

            return current;
        }

        public Toy FindToy(Guid serialNumber)
        {
            return Root.FindToy(serialNumber);
        }

        public Cubby FindCubby(Guid serialNumber)
        {
            return Root.FindCubby(serialNumber);
        }

        public Dictionary<Guid, Cubby> GenerateSerialNumberDictionaryForAllCubbies()
        {
            var descendentCubbies = Root.GetUniqueDescendentCubbies();
            // ToDictionary throws if two entries share a serial number.
            return descendentCubbies.ToDictionary(cubby => cubby.SerialNumber);
        }

        public Dictionary<Guid, Toy> GenerateSerialNumberDictionaryForAllToys()
        {
            var descendentToys = Root.GetUniqueDescendentToys();
            return descendentToys.ToDictionary(toy => toy.SerialNumber);
        }

        // Initial deletion entrance point. 
        public DeletionTracker PrepareToDelete(DeletionTrackerSettings settings, IEnumerable<Cubby> thingsToDelete)
        {
            return PrepareToDeleteThings(settings, thingsToDelete);
        }

        // Helper function to all the controllers when deleting.
        public DeletionTracker PrepareToDelete(DeletionTrackerSettings settings, IEnumerable<Toy> thingsToDelete)
        {
            return PrepareToDeleteThings(settings, thingsToDelete);
        }

        // Preps all the references to something being deleted so it's gone from the building.
        public DeletionTracker PrepareToDeleteThings(DeletionTrackerSettings settings, IEnumerable<Thing> thingsToDelete)
        {
            var stopwatch = Stopwatch.StartNew();

            // Get all the starting nodes that involves a Cubby removal. Inserting both Cubby and the Parent it is being removed from.
            var cubbiesToDelete = new List<Cubby>();
            foreach (var thing in thingsToDelete)
            {
                var cubby = thing as Cubby;
                if (null != cubby)
                {
                    cubbiesToDelete.Add(cubby);
                }
                else
                {
                    var toy = thing as Toy;
                    if (null != toy)
                    {
                        // WhoHoldsMe will be everything that holds any portion of the Toy...that holds us.
                        cubbiesToDelete.AddRange(toy.GetCubbiesWhoHoldMe());
                    }
                }
            }

            // Call main routine to map out all the deletions.
            //   First argument defines what Constitutes death for a Cubby and what Attributes are directly deleted.
            //   Example: deleteAllHoldersIfAnyCubbyRemoved defines if all holders of the nodes being deleted want to be deleted, this enables
            //            a chaining call of the MapDeletions base function recursively, following the dependencies.
            //            blockDeletionOfIComputableOutputsInInputList will prevent the pieces of a computable from being deleted if an
            //            input list if passed directly to PrepareToDelete.  This defines the initial attributes being deleted.
            var deletionTracker = new DeletionTracker(this, settings);
            foreach (var cubbyToDelete in cubbiesToDelete)
            {
                IList<Cubby> allHoldersToDelete = null;
                // With this setting, a cubby that is an output of a computable is not deleted when
                // it was picked directly. It is recorded as blocked and skipped.
                if (settings.blockDeletionOfIComputableOutputsInInputList)
                {
                    if (cubbyToDelete.GetIComputableThatOutputsMe() != null)
                    {
                        logger.Warn(string.Format("Blocked deletion of IComputableOutput in initial deletion selection: {0}", cubbyToDelete));
                        deletionTracker.cubbiesWhereDeletionWasBlocked.Add(cubbyToDelete);
                        continue;
                    }
                }

                // Deleting one holder can mean deleting every cubby that holds the same toy,
                // depending on the settings.
                if (settings.deleteAllHoldersIfAnyCubbyRemoved)
                {
                    allHoldersToDelete = cubbyToDelete.GetToy().GetCubbiesWhoHoldMe();
                }
                else
                {
                    allHoldersToDelete = cubbyToDelete.Yield().ToList();
                }


                if (allHoldersToDelete != null)
                {
                    foreach (var cubby in allHoldersToDelete)
                    {
                        deletionTracker.MapDeletion(cubby);
                    }
                }
            }

            logger.Info(string.Format("PrepareToDelete took: {0}", stopwatch.Elapsed));

            return deletionTracker;
        }

        public bool PerformDeletion(DeletionTracker deletionInstructions)
        {
            var stopwatch = Stopwatch.StartNew();

            // Dependents are marked before anything is unlinked, while their links to the doomed
            // things can still be followed. Nothing is pushed to the change queue here.
            foreach (var thing in deletionInstructions.thingsToOnThingChanged)
            {
                OnThingChanged(thing, true, false);
            }

            // Delete Cubbies before prerequisites are pulled or Toy has cubby removed.
            foreach (var delete in deletionInstructions.deletedItems)
            {
                var cubbyDelete = delete as DeletedCubbyInfo;
                if (null != cubbyDelete)
                {
                    // Disconnect Cubby from Parent node.
                    cubbyDelete.parentChildIndexAtTimeOfActualDeletion =
                        cubbyDelete.parent.Children.RemoveAndGetIndex(cubbyDelete.removedCubby);

                    // Sanity Check removal
                    if ( cubbyDelete.parentChildIndexAtTimeOfActualDeletion < 0 )
                    {
                        logger.Error(string.Format("Performing delete - bad index on: {0}", cubbyDelete));
                    }

                    // Call routine that will invalidate IComputables that were dependent on Cubby/Toy.
                    cubbyDelete.parent.OnCubbyRemoved(this, cubbyDelete.removedCubby);

                    // Detach Cubby from Toy.  No need to check return, we know this is a Cubby being removed.
                    cubbyDelete.removedCubby.DetachToy(true, this);
                }

                // These aren't Cubbies, they don't participate with the Parent/Child and OnCubbyRemoved/Inserted routines, yet.
                // Ex. IComputable input lists removing a Entry, but not the container cubby not being delete itself.
                var swappedToy = delete as SwappedToyInfo;
                if (null != swappedToy)
                {
                    ReplaceToyKeepingExistingHolders(swappedToy.originalToy, swappedToy.replacementToy);
                }
            }

            logger.Debug(string.Format("PerformDeletion took {0}", stopwatch.Elapsed));

            return true;
        }

        public bool UndoDeletion(DeletionTracker deletionInstructions)
        {
            //rehook the linked Toys.
            var allDelete = new List<DeletedThingInfo>(deletionInstructions.deletedItems);
            // The deletions are replayed in reverse of the order in which they were performed.
            allDelete.Reverse();

            // This reverses the list a second time, so the cubby deletions come back in their
            // original order for the later passes.
            List<DeletedCubbyInfo> allCubbyDeletions = allDelete.OfType<DeletedCubbyInfo>().Reverse().ToList();
            
            foreach (var delete in allDelete)
            {
                delete.PrepForUndo();
                var cubbyDelete = delete as DeletedCubbyInfo;
                if (null != cubbyDelete)
                {
                    var t = cubbyDelete.removedCubbiesToyGetter.GetToyForDeletedCubby();
                    cubbyDelete.removedCubby.Parent = cubbyDelete.parent;
                    cubbyDelete.removedCubby.Data = t;

                    //Add Cubby to WhoHolds data.
                    if ( t != null )
                    {
                        // Special condition...if this is first list, put at beginning, otherwise at the end.
                        if (deletionInstructions.GetOriginalFirstHolderOfToy(t) == cubbyDelete.removedCubby)
                        {
                            t.whoHoldsMe.Insert(0, cubbyDelete.removedCubby);
                        }
                        else
                        {
                            t.whoHoldsMe.Add(cubbyDelete.removedCubby);
                        }

                        cubbyDelete.removedCubbiesToyGetter.toyPopulatedInCubby = true;
                    }

                    // The index recorded when the cubby was actually removed is used here. It can
                    // differ from parentChildIndex when earlier siblings were removed in the same
                    // deletion.
                    cubbyDelete.parent.Children.Insert(cubbyDelete.parentChildIndexAtTimeOfActualDeletion, cubbyDelete.removedCubby);
                }
                
                var swappedToy = delete as SwappedToyInfo;
                if (null != swappedToy)
                {
                    ReplaceToyKeepingExistingHolders(swappedToy.replacementToy, swappedToy.originalToy);
                }
            }


            //Put everything back in the same sibling index spot it was in and 
            //Force Cubbies hooking to Toys to use the Linked Cubby back pointers (whoHolds lists...they're all in place)
            // !!! This is just a sanity check.
            foreach (var cubbyDelete in allCubbyDeletions)
            {
                var index = cubbyDelete.parent.Children.IndexOf(cubbyDelete.removedCubby);
                if (index != cubbyDelete.parentChildIndex)
                {
                    logger.Error(string.Format("Position wrong: {0} at {1} should be at {2}", cubbyDelete, index, cubbyDelete.parentChildIndex));
                }

                // A second pass handles cubbies that get their toy from another cubby that had not
                // been restored yet during the first pass.
                if ( cubbyDelete.removedCubbiesToyGetter.getToyFromAnotherCubby && !cubbyDelete.removedCubbiesToyGetter.toyPopulatedInCubby )
                {
                    var t = cubbyDelete.removedCubbiesToyGetter.GetToyForDeletedCubby();
                    cubbyDelete.removedCubby.Data = t;

                    //Add Cubby to WhoHolds data.
                    if ( t != null )
                    {
                        // Special condition...if this is first list, put at beginning, otherwise at the end.
                        if (deletionInstructions.GetOriginalFirstHolderOfToy(t) == cubbyDelete.removedCubby)
                        {
                            t.whoHoldsMe.Insert(0, cubbyDelete.removedCubby);
                        }
                        else
                        {
                            t.whoHoldsMe.Add(cubbyDelete.removedCubby);
                        }

                        cubbyDelete.removedCubbiesToyGetter.toyPopulatedInCubby = true;
                    }
                }
            }

            var allCubbyDeleReversed = allCubbyDeletions.ToList();
            allCubbyDeleReversed.Reverse();
            // Insertion callbacks fire only after the whole structure is restored, with the
            // deletions taken in reverse order.
            foreach (var cubbyDelete in allCubbyDeleReversed)
            {
                cubbyDelete.parent.OnCubbyInserted(this, cubbyDelete.removedCubby, cubbyDelete.parentChildIndex, true);
            }

            // Dependents are marked changed again once everything is back in place, so they
            // recompute against the restored structure.
            foreach (var thing in deletionInstructions.thingsToOnThingChanged)
            {
                OnThingChanged(thing, true, false);
            }

            return true;
        }

        public virtual List<Cubby> GetDeletionsTriggeredByDeletions(DeletionTracker tracker, List<Cubby> deletedCubbies)
        {
            var extraCubbiesToConsiderDeleting = new List<Cubby>();
            if (tracker.settings.deleteAllHoldersOfIComputableOutput)
            {
                foreach (var cubby in deletedCubbies)
                {
                    var computable = cubby.Parent as IComputable;
                    if (computable != null)
                    {
                        var outputs = computable.GetPrescribedOutputs();
                        if (outputs != null && outputs.Contains(cubby.ChildTag))
                        {
                            var removedToy = cubby.Data;
                            var holdersOfRemovedToy = tracker.GetRemainingHoldersOfToy(removedToy);
                            if (holdersOfRemovedToy != null)
                                extraCubbiesToConsiderDeleting.AddRange(holdersOfRemovedToy);
                        }
                    }
                }
            }

            if (extraCubbiesToConsiderDeleting.Count > 0)
            {
                logger.Debug(string.Format("GetDeletionsTriggeredByDeletions.  Added {0} cubbies", extraCubbiesToConsiderDeleting.Count));
            }

            return extraCubbiesToConsiderDeleting;
        }

        public class MoveCubbiesOptions
        {
            public bool AllowPrescribedChildrenToMove;
        }

        public MoveCubbiesTracker MoveCubbies(List<Cubby> cubbiesToMoveIn, Thing destinationParent, int destinationIndex = -1, MoveCubbiesOptions options = null)
        {
            bool needToUndoMove = false;
            var ret = new MoveCubbiesTracker() { destinationParent = destinationParent };

            // Cubbies whose direct parent, or the toy of that parent, is also in the list are
            // dropped, because they travel along with that parent.
            var cubbiesToMove = RemoveChildrenWithParentsInList(cubbiesToMoveIn);

            // The move is refused if any moved cubby lies on a path from the destination to the
            // root, because the destination would end up inside the item being moved.
            if (CheckSourceDescendentsForDestination(cubbiesToMove, destinationParent))
            {
                ret.exception = new AncestorMovedToDescendent() { destination = destinationParent };
                return ret;
            }

            if (CheckIfAnyToysAlreadyExistInDestination(cubbiesToMove, destinationParent))
            {
                ret.exception = new DuplicateToySibling();
                return ret;
            }

            // Prescribed children (non-zero ChildTag) are only checked when options are given. A
            // null options argument skips this check.
            if (options != null && !options.AllowPrescribedChildrenToMove && CheckItemsForPrescribedChildren(cubbiesToMove))
            {
                ret.exception = new PrescribedChildMoved();
                return ret;
            }

            var changes = new List<BuildingChangeNotification>();
            foreach (var cubby in cubbiesToMove)
            {
                if (!OnThingChanged(cubby))
                {
                    needToUndoMove = true;
                    ret.exception = new CircularDependencyException();
                    break;
                }

                var oldParent = cubby.GetParent();
                int oldIndex = oldParent.Children.IndexOf(cubby);

                //If we are moving within the same parent and the move is targeting and index after the current location
                //then the destination index as specified by caller needs to be decremented, since this item is being
                //removed from the location before index.
                if (destinationIndex > 0 && oldParent == destinationParent && destinationIndex > oldIndex)
                    destinationIndex--;
                
                oldParent.RemoveChild(cubby, false);

                var toy = cubby.GetToy();
                string currentName = toy?.Name ;

                int newIndex = destinationParent.InsertChildAugmentToyNameIfNeeded(destinationIndex, cubby, out bool toyWasRenamed, false);

                if (newIndex < 0)
                {
                    needToUndoMove = true;
                    //Something's wrong.  we tried to rename the toy to be the same and couldn't (were there more than 99 thousand items in parent and NO siblings?...WOW!!)
                    oldParent.InsertChild(oldIndex, cubby, false);  //Put it back, we're aborting
                    ret.exception = new DuplicateToySibling();
                    break;
                }

                //if new index = destination index, then we will end up incrementing the destinationIndex +1 and thus 
                //placing all the subsequent cubbies forward by one.  This has the undesired effect of reversing the 
                //order of our insertion.  So don't increment the index if we've been given one to start with (not -1)
                if (destinationIndex >= 0)
                    destinationIndex++;  //Add next one after this one

                // The old name is kept only when the insert renamed the toy, so an undo restores a
                // name only in that case.
                if (!toyWasRenamed)
                    currentName = null;

                // Each entry records (cubby, old parent, old index, name before rename or null).
                // UndoMoveCubbies uses these to reverse the moves.
                ret.moveActions.Add(Tuple.Create(cubby, oldParent, oldIndex, currentName));

                if (!OnThingChanged(cubby))
                {
                    needToUndoMove = true;
                    ret.exception = new CircularDependencyException();
                    break;
                }

                changes.Add(new BuildingCubbyParentChanged()
                {
                    cubbyBeingMoved = cubby,
                    toyBeingMoved = cubby.GetToy(),
                    oldParent = oldParent,
                    newParent = destinationParent,
                    indexInNewParent = newIndex,
                    newParentChildren = destinationParent.GetChildCubbies()
                });
            }

            if (needToUndoMove)
            {
                ret.success = false;
                // Passing false means the undo queues no notices, because the moves it reverses
                // were never queued.
                UndoMoveCubbies(ret, false);

                //Return a fresh tracker in case some odd partial info got in the other one.
                return new MoveCubbiesTracker() { destinationParent = destinationParent, success = ret.success, exception = ret.exception};
            }

            // Notices are queued only once every cubby has moved successfully, so a failed move
            // sends nothing to the queue.
            AddChangesToQueue(changes);
            ret.success = true;
            return ret;
        }

        public bool UndoMoveCubbies(MoveCubbiesTracker tracker, bool notify = true)
        {
            var changes = new List<BuildingChangeNotification>();
            var items = tracker.moveActions.MakeCopy();
            // The moves are undone in reverse order, so each cubby goes back to the index it had
            // before the later moves shifted its siblings.
            items.Reverse();

            foreach (var move in items)
            {
                Cubby cubbie = move.Item1;
                Thing parent = move.Item2;
                int parentIndex = move.Item3;
                string toyName = move.Item4;

                Toy toy = cubbie.GetToy();
                Thing preRenameNotificationParent = cubbie.GetParent();

                // OnThingChanged is only called when the move succeeded. A failed move is undone
                // without raising further change signals.
                if (tracker.success)
                {
                    OnThingChanged(cubbie);
                }

                tracker.destinationParent.RemoveChild(cubbie, false);
                parent.InsertChild(parentIndex, cubbie, false);

                if (toyName != null && toy != null)
                {
                    toy.Name = toyName;
                    OnToyRenamed(toy);
                }

                if (tracker.success)
                {
                    OnThingChanged(cubbie);
                }

                changes.Add(new BuildingCubbyParentChanged()
                {
                    cubbyBeingMoved = cubbie,
                    toyBeingMoved = toy,
                    oldParent = preRenameNotificationParent,
                    newParent = parent,
                    indexInNewParent = parentIndex,
                    newParentChildren = parent.GetChildCubbies()
                });
            }

            if (notify)
            {
                AddChangesToQueue(changes);
            }

            return true;
        }

        static List<Cubby> RemoveChildrenWithParentsInList(List<Cubby> items)
        {
            var ret = new List<Cubby>();

            for (int index = 0; index < items.Count; index++)
            {
                var cubby = items[index];
                // Only the direct Parent is compared, either with another listed cubby or with
                // that cubby's toy. A grandchild whose grandparent is listed is kept unless its
                // parent is listed too.
                if (!items.Where((t, j) => j != index).Select(c => new {item = c, itemToy = c.GetToy()}).Where(c => cubby.Parent == c.itemToy || cubby.Parent == c.item).Select(c => c.item).Any())
                {
                    ret.Add(cubby);
                }
            }

            return ret;
        }



        static bool CheckSourceDescendentsForDestination(IEnumerable<Cubby> source, Thing destination)
        {
            // A destination held in several places has several paths to the root. Every thing on
            // every path counts as an ancestor.
            var destAncestorPaths = destination.GetAllPathsToRoot();
            List<Thing> allItems = destAncestorPaths.SelectMany(t => t).ToList();

            return source.Intersect(allItems).Any();
        }

        static bool CheckItemsForPrescribedChildren(IEnumerable<Cubby> source)
        {
            return source.Any(cubby => cubby.ChildTag != 0);
        }

        static bool CheckIfAnyToysAlreadyExistInDestination(IEnumerable<Cubby> cubbiesToMove, Thing destination)
        {
            var prosepctiveSiblingToysInDest = destination.Children.Select(thing => thing.GetToy()).ToList();
            foreach (var cubbyToMove in cubbiesToMove)
            {
                // Cubbies already under the destination are skipped, because their own toy is
                // always among its children.
                if (cubbyToMove.GetParent() != destination)
                {
                    var toyToMove = cubbyToMove.GetToy();
                    if (prosepctiveSiblingToysInDest.Contains(toyToMove))
                        return true;
                }
            }

            return false;
        }
        

        //CONVIENCE METHOD
        public static List<Cubby> RemoveChildrenWithAncestorInList(List<Cubby> items)
        {

            var ret = new List<Cubby>();

            for (int index = 0; index < items.Count; index++)
            {
                bool anAncestorExists = false;
                var cubby = items[index];


                //get our list of Ancestors
                //Find out if any of our Parents are in the list...if so, bail and don't add...else add.
                var ancestors = cubby.GetAllPathsToRoot();
                var allItems = ancestors.SelectMany(t => t).ToList(); //Get all the Things on all paths

                //Get any of our items where an item in the ancestors lists exists in our item list.
                //Now put it into the ret list
                anAncestorExists = items.Where((t, j) => j != index).Any(allItems.Contains);

                if (!anAncestorExists)
                {
                    ret.Add(cubby);
                }
            }
            return ret;
        }


        //CONVIENCE METHOD - 
        //Takes a list of cubby/toy pairs and filters them so that we don't get any @redundant (pair with same Toy, one pair with child of parent) info.
        public static List<CubbyToyPair> RemoveChildrenWithAncestorInList(List<CubbyToyPair> pairs)
        {
            return RemoveChildrenWithAncestorInList(pairs.Select(cubbyToyPair => cubbyToyPair.cubby).ToList())            //Get list of cubbies
                         .Select(neededCubby => pairs.FirstOrDefault(cubbyToyPair => neededCubby == cubbyToyPair.cubby))   //Find corresponding pairs, null if fail, shouldn't happen
                         .Where(pair => pair != null).ToList();                                                            //Clean out failures.
        }


        //CONVIENCE METHOD - same filtering as above, working on Toys.
        public static List<Toy> RemoveChildToysWithAncestorInList(IList<Toy> toys)
        {

            var ret = new List<Toy>();

            for (int index = 0; index < toys.Count; index++)
            {
                bool anAncestorExists = false;
                var toy = toys[index];

                //get our list of Ancestors
                //Find out if any of our Parents are in the list...if so, bail and don't add...else add.
                var ancestors = toy.GetAllPathsToRoot();
                var allItems = ancestors.SelectMany(t => t).Select(x => x.GetToy()).ToList(); //Get the Toys of all the Things on all paths

                //Get any of our items where an item in the ancestors lists exists in our item list.
                //Now put it into the ret list
                anAncestorExists = toys.Where((t, j) => j != index).Any(allItems.Contains);


                if (!anAncestorExists)
                {
                    ret.Add(toy);
                }
            }
            return ret;
        }



        public CopyCubbiesTracker CopyCubbies(List<Cubby> cubbiesToCopyIn, Thing destinationParent, out List<Cubby> newCubbies, int destinationIndex = -1)
        {
            var cubbiesToCopy = RemoveChildrenWithParentsInList(cubbiesToCopyIn);

            var ret = new CopyCubbiesTracker() { destinationParent = destinationParent};

            int currentIndex = destinationIndex;
            bool needToUndoMove = false;
            foreach (var cubby in cubbiesToCopy)
            {
                var toy = cubby.GetToy();
                var newCub = new Cubby(toy);
                ret.newCubbies.Add(newCub);

                var currentName = toy.Name;

                int newIndex = destinationParent.InsertChildAugmentToyNameIfNeeded(currentIndex, newCub, out bool toyNameAugmented, true);
                
                if (toyNameAugmented)
                    ret.renamedToys.Add(new Tuple<Toy, string>(toy, currentName));

                if (newIndex < 0)
                {
                    needToUndoMove = true;
                    //Something's wrong.  we tried to rename the toy to be the same and couldn't (were there more than 99 thousand items in parent and NO siblings?...WOW!!)
                    ret.exception = new DuplicateToySibling();
                    break;
                }

                if (currentIndex >= 0)
                    currentIndex++;  //Add next one after this one


                if (!OnThingChanged(newCub))  //Run this early cause if we have to abort, we'll skip this cubby in the undo (since nothing has hooked to it yet)
                {
                    needToUndoMove = true;
                    ret.exception = new CircularDependencyException();
                    break;
                }
            }

            if (needToUndoMove)
            {
                ret.success = false;
                UndoCopyCubbies(ret);

                //Return a fresh tracker in case some odd partial info got in the other one.
                newCubbies = null;
                return new CopyCubbiesTracker() { destinationParent = destinationParent, success = ret.success, exception = ret.exception };
            }

            newCubbies = ret.newCubbies.MakeCopy();
            ret.success = true;
            return ret;
        }

        public bool UndoCopyCubbies(CopyCubbiesTracker tracker)
        {

            foreach (var cubby in tracker.newCubbies)
            {
                if (tracker.success)   //If not successful, we never did the OnThingChanged, so no need to undo this..
                    OnThingChanged(cubby);

                //Most everything that can go wrong with a move (missing data) won't hook these guys to a prent, so no worries there...
                //but possibly we dumped out of the routine before we began moving them?  If something goes wrong we need to make sure
                //we don't blow up here.  IF this cubby was just created by undo above, this Detach won't have any impact (no parent)
                cubby.DetachToy(true, null);
                tracker.destinationParent.RemoveChild(cubby, true);
            }

            foreach (var toyName in tracker.renamedToys)
            {
                toyName.Item1.Name = toyName.Item2;
                if (tracker.success)
                    OnThingChanged(toyName.Item1);
            }

            return true;
        }

        public virtual void RemoveCubby(Cubby cubbyToRemove, bool onThingChanged = true)
        {
            Toy toy = cubbyToRemove.GetToy();

            // When this cubby is the toy's only holder, the whole toy is removed. Otherwise only
            // this cubby is unlinked and the toy stays with its other holders.
            if (cubbyToRemove.AmIOnlyHolderOfToy() && toy != null)
            {
                RemoveToy(toy, true, onThingChanged);
            }
            else
            {
                var cubby = cubbyToRemove;
				// The parent is read before RemoveFromParent so it can still be passed to
				// DisconnectFromCubby.
				var parent = cubby.Parent;

                if (onThingChanged)
                    OnThingChanged(cubby, true, false);

                cubbyToRemove.RemoveFromParent();
                toy?.DisconnectFromCubby(cubbyToRemove, parent, this, true);

                List<Thing> allDeadThings = cubbyToRemove.GetAllDescendents(true, false);
                RemoveConnectionsToCubbies(allDeadThings);
            }
        }

        public virtual void RemoveToy(Toy toyToRemove, bool notifyQ = true, bool onThingChanged = true)
        {
            Toy toy = toyToRemove;

            if (onThingChanged)
                OnThingChanged(toy, true, false);

            // The toy is dropped from the pending accumulator before it is disposed.
            changeAccumulator.OnToyRemoved(toy);

            var computable = toy as IComputable;
            if (computable != null)
                computable.PrepareForRemoval();

            List<Thing> allDeadThings = toy.GetAllDescendents(false, true);

            RemoveConnectionsToCubbies(allDeadThings);
            toy.RemoveAllHoldersOfMe();
            toy.Dispose();

            if (notifyQ)
                AddChangeToQueue(new BuildingToysRemoved(toy));
        }

        public void RemoveToys(IEnumerable<Toy> toysToRemove, bool onThingChanged = true)
        {
            // The input is copied first so that removing toys cannot change the sequence being
            // enumerated. A single batched notice replaces the per-toy ones.
            var shadow = toysToRemove.ToList();
            foreach (var toy in shadow)
            {
                RemoveToy(toy, false, onThingChanged);
            }

            AddChangeToQueue(new BuildingToysRemoved(shadow));
        }

        public CubbyPlacement DetachCubby(Cubby cub)
        {
            Toy toy = cub.GetToy();

            OnThingChanged(cub);

            CubbyPlacement cubPlacement = cub.GetPlacement();
            cub.PrepareForDetachment();
            cub.RemoveFromParent();

            changeAccumulator.OnToyRemoved(toy);

            return cubPlacement;
        }

        public bool ReAttachCubby(Cubby cub, CubbyPlacement place)
        {
            cub.PrepareForReAttachment(this);

            if (!place.parent.InsertChild(place.index, cub))
            {
                logger.Error("ReAttachCubby - INSERTION FAILURE!!!");
                return false;
            }

            OnThingChanged(cub);

            return true;
        }

        public IList<Cubby> GetBuildingOrderedCubbies( List<Cubby> cubbies )
        {
            var all = Root.GetAllDescendents(false, false);
            var map = new Dictionary<Thing, int>();

            var index = 0;
            foreach( var t in all )
            {
                // Only the first position of a cubby in the walk is recorded. map[t] throws
                // KeyNotFoundException for a cubby that is not in this building.
                if( t is Cubby && !map.ContainsKey( t ) )
                    map[ t ] = index;

                index++;
            }

            var result = new List<int>();
            foreach( var t in cubbies )
                result.Add( map[ t ] );

            result.Sort();

            // The indexes are sorted, so the result follows building order no matter what order
            // the input was in.
            return result.Select( i => all[ i ] as Cubby ).ToList();
        }

        public bool RenameToy(Toy toyToRename, string newName)
        {
            var purifiedName = PurifyName(newName);

            //string preventing rename if the new name wasn't clean enough to save as the same name we asked for.
            if (purifiedName != newName)
                return false;

            if (!toyToRename.WillNameBeUniqueInFirstHolderLocation(purifiedName))
                return false;

            // Renaming a toy to its current name succeeds without queueing a rename notice.
            if( String.Compare( toyToRename.Name, purifiedName, StringComparison.Ordinal ) == 0 )
                return true;

            toyToRename.Name = purifiedName;
            OnToyRenamed(toyToRename);

            return true;
        }

        public bool RenameToyAugmentIfNeeded(Toy toyToRename, string suggestedNewName)
        {
            bool augmented = false;

            suggestedNewName = PurifyName(suggestedNewName);

            // The loop keeps adjusting the name until RenameToy accepts it. It first tries
            // StringHelper.IncrementName and appends '*' when that reports no change.
            while (!RenameToy(toyToRename, suggestedNewName))
            {
                //if no increment returns true, the name was basically already unique (not a number or otherwise) so just plan on using *'s
                if (!StringHelper.IncrementName(ref suggestedNewName))
                    suggestedNewName += "*";

                augmented = true;
            }

            return augmented;
        }

        void OnToyRenamed(Toy renamedToy)
        {
            AddChangeToQueue(
                new BuildingToyRenamed()
                    {
                        renamedToy = renamedToy
                    });
        }

        public bool ReplaceToyKeepingExistingHolders(Toy oldToy, Toy newToy)
        {
            if (oldToy == null || newToy == null)
                return false;

            if (oldToy == newToy)
                return true;

            // A copy is iterated because ReplaceToy changes the old toy's holder list.
            foreach (var cubby in oldToy.WhoHoldsMe.GetCopy())
                cubby.ReplaceToy(newToy, false);

            //Remove links from all descendents of this toy
            List<Thing> allDeadThings = oldToy.GetAllDescendents(false, true);
            RemoveConnectionsToCubbies(allDeadThings);

            var newHolders = newToy.WhoHoldsMe.GetCopy();
            // Any running sweep's list of affected things is updated to follow the new toy.
            AdjustAffectedThingsDuringSweepForToySwap(oldToy, newToy);
            AddChangeToQueue(new BuildingToySwappedKeepingCubbiesThatHoldIt()
                                 {
                                     oldToy = oldToy,
                                     newToy = newToy,
                                     newToyHolders = newHolders
                                 });

            return true;
        }

        public void MergeAnotherBuilding(Thing parentIn, Building incomingBuilding)
        {
            var parent = parentIn.GetToy();
            var children = incomingBuilding.Root.GetToy().Children.ToList();
            foreach (var child in children)
            {
                var cubby = child as Cubby;

                if (cubby != null)
                {
                    cubby.Parent.RemoveChild(cubby);
                    cubby.Parent = parent;
                    parent.AddChild(cubby);
                }
            }
        }

        public GarsaliaQueue SetChangedThingQueueDestination(GarsaliaQueue changeQ)
        {
            // The previous queue is returned so the caller can put it back later.
            var oldQ = buildingChangeQueue;
            buildingChangeQueue = changeQ;
            return oldQ;
        }

        public GarsaliaQueue SetNotificationQueueDestination(GarsaliaQueue notificationQ)
        {
            var oldQ = buildingNotificationQueue;
            buildingNotificationQueue = notificationQ;
            return oldQ;
        }

        public void SetAffectedThingsBeingSwept(GarsaliaThreadSafeList<Thing> thingsBeingSwept)
        {
            // The list is swapped under its own lock, so AdjustAffectedThingsDuringSweepForToySwap
            // never works on a list that is half replaced.
            lock (affectedThingsBeingSweptLock)
            {
                affectedThingsBeingSwept = thingsBeingSwept;
            }
        }

        /// <summary>
        /// Returns true only if a running sweep was cancelled because of this thing. Null returns
        /// false and changes nothing.
        /// </summary>
        public bool OnThingChangedAutoCancel(Thing thingThatChanged)
        {
            if (thingThatChanged == null)
                return false;

            // The cancel check runs before OnThingChanged marks dependents dirty, so it looks at
            // the dirty state as it was when this change arrived.
            var wasSweepCanceled = CancelSweepIfThingIsCurrentlyBeingSwept(thingThatChanged);

            OnThingChanged(thingThatChanged);

            return wasSweepCanceled;
        }

        public bool OnThingChanged(Thing thingThatChanged, bool swallowException = true, bool pushThingToChangeQ = true)
        {
            // A null thing counts as success and does nothing.
            if (thingThatChanged == null)
                return true;

            try
            {
                if (pushThingToChangeQ)
                    AddChangeToQueue(new BuildingOnThingChangedCalled() { thingInOnThingChanged = thingThatChanged });

                SetAffectedItemsDirtyAndAccumulate(thingThatChanged);
            }
            catch (CircularDependencyException e)
            {
                string data = "";
                if (e.CircularThing != null)
                    data = e.CircularThing.ToString();

                logger.Error("! ! ! Circular dependency caught in OnThingChanged on: " + data);
                // When swallowException is false, the circular dependency is rethrown after
                // logging. Otherwise it is reported by returning false.
                if (swallowException == false)
                    throw;

                return false;
            }

            return true;
        }

        public bool CancelSweepIfThingIsCurrentlyBeingSwept(Thing thingToCheck)
        {
            var cancelSweepTriggered = false;
            lock (cancelSweepVariableLock)
            {
                if (!SweepingDirt)
                    return false;

                var computable = thingToCheck as IComputable;
                if (computable != null)
                {
                    // A sweep is only cancelled when the thing is a computable that is already
                    // dirty and is in the list of things this sweep is working on. Other changes
                    // are left to be picked up by a later sweep.
                    if (computable.Dirty && affectedThingsBeingSwept.Contains(thingToCheck))
                    {
                        cancelSweepTriggered = true;
                    }
                }
            }

            // CancelSweep is called after the lock is released, since it may block until the
            // sweep's finally block has taken that lock.
            if (cancelSweepTriggered)
            {
                CancelSweep(true);
                return true;
            }

            return false;
        }

        public void OnToyCosmeticChange(Toy changedToy)
        {
            buildingChangeQueue?.Enqueue(
                                                 new BuildingToyCosmeticChange()
                                                     {
                                                         cosmeticallyChangedToy = changedToy
                                                     });
        }

        bool SweepingDirt
        {
            get { return sweepingDirt; }
            set { sweepingDirt = value; }
        }

        public void CancelSweep(bool waitForCancel = false)
        {
            bool wait = false;

            lock (cancelSweepVariableLock)
            {
                if (cancelSweep != null && SweepingDirt)
                {
                    logger.Info("CANCELLING DIRT SWEEP....");
                    // The waiter is created under the lock and before Cancel, so the sweep's
                    // finally block, which also takes this lock, always sees it and sets it.
                    if (waitForCancel)
                        sweepCancelWaiter = new ManualResetEventSlim();

                    cancelSweep.Cancel();

                    if (waitForCancel)
                        wait = true;
                }
            }

            // The wait happens outside the lock because the finally block in
            // SweepUpAccumulatedDirt needs cancelSweepVariableLock before it can set the waiter.
            // Waiting while holding the lock would block both threads.
            if (wait)
            {
                var sw = Stopwatch.StartNew();

                if (sweepCancelWaiter != null)
                    sweepCancelWaiter.Wait();

                lock (cancelSweepVariableLock)
                {
                    sweepCancelWaiter = null;
                }

                logger.Info($"Sweep cancel took {sw.Elapsed}");
            }
        }

        public void AdjustAffectedThingsDuringSweepForToySwap(Toy oldToy, Toy newToy)
        {
            lock (affectedThingsBeingSweptLock)
            {
                var tmp = affectedThingsBeingSwept;
                if ( tmp == null )
                    return;

                tmp.ReplaceAll(oldToy, newToy);
            }
        }

        public List<Thing> SweepUpAccumulatedDirt(bool swallowException = true)
        {
            //Objects for use in case of exception
            BuildingChangeAccumulator copyOfAccumulatorInTop = null;
            var ret = new List<Thing>();

            lock (sweepDirtLock)
            {
                BuildingChangeAccumulator accumulator;
                try
                {
                    // The live accumulator is emptied here. Changes made while the sweep runs then
                    // build up separately and are left for the next pass.
                    accumulator = GetChangeAccumulatorAndClear();
                    if (!accumulator.AffectedThings.Any())
                    {
                        logger.Trace("Building.SweepUpAccumulatedDirt called with nothing! * * * * * ");
                        return ret;
                    }

                    logger.Debug($"--Buidling.SweepUpAccumulatedDirt started for {accumulator.AffectedThings.Count} things.....");

                    copyOfAccumulatorInTop = accumulator.MakeCopy();

                    // The flag and the token source are set together under the cancel lock, so
                    // CancelSweep never sees the sweep flag set while the token from an earlier
                    // sweep is still in place.
                    lock (cancelSweepVariableLock)
                    {
                        SweepingDirt = true;
                        cancelSweep = new CancellationTokenSource();
                    }

                    AddNotificationToQueue(new NotificationSweeping() { sweeping = true });
                    var sweeper = new DirtSweeper(this, accumulator, cancelSweep);
                    ret = sweeper.SweepUpAccumulatedDirt(swallowException);
                }
                catch (OperationCanceledException)
                {
                    // After a cancel, the snapshot taken before the sweep goes back into the live
                    // accumulator, so the next sweep retries the same things along with any newer
                    // changes. Returning null rather than an empty list tells the caller that the
                    // sweep was cancelled and did not simply have nothing to do.
                    if (copyOfAccumulatorInTop != null)
                        changeAccumulator.Insert(copyOfAccumulatorInTop);

                    return null;
                }
                finally
                {
                    // This always runs, even after a cancel or another exception. It clears the
                    // flag and releases any thread blocked in CancelSweep(true). It must take the
                    // cancel lock and must not be skipped, or that thread would wait forever.
                    lock (cancelSweepVariableLock)
                    {
                        SweepingDirt = false;
                        if (sweepCancelWaiter != null)
                            sweepCancelWaiter.Set();
                    }

                    AddNotificationToQueue(new NotificationSweeping() { sweeping = false });
                }
            }

            return ret;
        }

        public void OnIComputableComputed(List<Thing> computedAndChangedThings, bool computed)
        {
            var changedDirty = computedAndChangedThings.OfType<IDirtManagement>().ToList();
            foreach (var t in changedDirty)
            {
                // Dirty is cleared for every computed or changed thing before any notice goes out.
                t.Dirty = false;
            }

            if (computed)
            {
                // Things listed in NotificationsToBlock still have their dirty flag cleared, but
                // they are left out of the notices.
                var allowedFinishComputeThings = computedAndChangedThings.Except(NotificationsToBlock);
                AddChangeToQueue(new BuildingComputationsFinished(allowedFinishComputeThings));  // Allow UI to know when compute has happened.
            }

            {
                var allowedNotificationThings = changedDirty.Except(NotificationsToBlock.OfType<IDirtManagement>());
                AddNotificationToQueue(new NotificationDirty(allowedNotificationThings, false));  // Signal that the item(s) changed their dirty flag.
            }
        }

        //IListThread Aggregation Methods...
        public void AddComputationToChangeQueue(BuildingChangeNotification pak)
        {
            AddChangeToQueue(pak);
        }

        public void AddComputationToNotificationQueue(BuildingChangeNotification pak)
        {
            AddNotificationToQueue(pak);
        }

        public void AddChangeToQueue(BuildingChangeNotification thing)
        {
            // With no queue set, notices are dropped without error.
            buildingChangeQueue?.Enqueue(thing);
        }

        public void AddChangesToQueue(IEnumerable<BuildingChangeNotification> changes)
        {
            buildingChangeQueue?.Enqueue(changes);
        }

        public void AddNotificationToQueue(BuildingChangeNotification pak)
        {
            buildingNotificationQueue?.Enqueue(pak);
        }

        public void ShieldChangeAndNotificationQueues()
        {
            buildingChangeQueue?.ActivateShield();

            buildingNotificationQueue?.ActivateShield();
        }

        public bool AreThereAffectedThings()
        {
            return changeAccumulator.AffectedThings.Any();
        }

        public IList<Thing> GetAffectedThings()
        {
            return changeAccumulator.AffectedThings.ToList();
        }

        public BuildingChangeAccumulator GetChangeAccumulatorAndClear()
        {
            return changeAccumulator.GetAndEmpty();
        }

        public void SetChangeAccumulator(BuildingChangeAccumulator accumulator)
        {
            changeAccumulator.Set(accumulator);
        }

        public void AddItemToChangeAccumulator(Thing item)
        {
            changeAccumulator.AffectedThings.Add(item);
            var dirtyItem = item as IDirtManagement;
            if (dirtyItem != null)
                changeAccumulator.ThingsMadeDirty.Add(dirtyItem);
        }

        void SetAffectedItemsDirtyAndAccumulate(Thing thingThatChanged)
        {
            var allPotentialAffected = new List<Thing>();
            // A changed toy counts as affected itself, as well as everything that might depend on
            // it.
            if (thingThatChanged is Toy)
                allPotentialAffected.Add(thingThatChanged.GetToy());

            thingThatChanged.GetEveryoneWhoMightDependOnMe(allPotentialAffected);

            var changes = new BuildingChangeAccumulator();
            changes.AffectedThings.AddRange(allPotentialAffected);

            SetAffectedItemsDirty(thingThatChanged, changes);

            changeAccumulator.Append(changes);
        }

        public void SetAffectedItemsDirty(Thing thingThatChanged, BuildingChangeAccumulator changes, IEnumerable<Thing> thingsToSkip = null)
        {
            if (!changes.AffectedThings.Any() )
                return;

            // A List argument is used as is. Any other sequence is copied once, so it is not
            // enumerated again for each thing.
            var skips =   thingsToSkip as List<Thing>  ?? thingsToSkip?.ToList();

            //Things holding IComputableOutputCubbies and their immediate parents.
            Thing lastParent = null;
            bool inRootBuilding = false; //If the thing we're holding is in a Build above this one we don't want to mark cubbies in THIS root building

            var changedParents = new List<IDirtManagement>();
            var toys = new List<Toy>();

            foreach (var thing in changes.AffectedThings )
            {
                // Reaching a skipped thing means the following things are in an enclosing
                // building, until the next root cubby or root toy resets this.
                if (skips?.Contains(thing) == true)
                    inRootBuilding = true;

                if (thing is RootCubby || thing is RootToy)
                {
                    inRootBuilding = false;
                    lastParent = null;
                }
                else if (inRootBuilding)
                    lastParent = null;
                else if (thing.GetParent() != null)
                {
                    Toy toy = thing as Toy;
                    if (toy != null)
                        toys.Add(toy);

                    var computable = thing as IComputable;
                    if (computable == null)
                        lastParent = thing;
                    else if (changes.ThingsMadeDirty.Contains(computable))
                        lastParent = thing;
                    else
                    {
                        if (computable.OnThingChanged(thingThatChanged, lastParent))
                        {
                            changedParents.Add(computable);

                            //always set the controlling computables of computables?  Need to go up the tree.
                            var outputMyPrescribedCubbiesDirty = computable.SetPrescribedOutputsDirtyFlag(true);
                            changedParents.AddRange(outputMyPrescribedCubbiesDirty);
                        }

                        lastParent = thing;
                    }
                }
            }

            if (changedParents.Any())
            {
                // A computable can be reached along several paths, so duplicates are removed
                // before it is recorded and notified.
                changedParents = changedParents.Distinct().ToList();
                changes.ThingsMadeDirty.AddRangeHalfThreadSafe(changedParents);
                var allowedNotificationThings = changedParents.Except(NotificationsToBlock.OfType<IDirtManagement>());

                AddNotificationToQueue(new NotificationDirty(allowedNotificationThings, true));  // Signal that the item(s) changed their dirty flag.
            }

            if (toys.Any())
            {
                var allowedNotificationThings = toys.Except(NotificationsToBlock.OfType<Toy>());
                AddNotificationToQueue(new NotificationAffectedToys() { affectedToys = allowedNotificationThings.ToList() });  // Pass out the affected toys if we need them
            }

        }

        // This function gives access to custom preprocessing of spawned
        // changes while inside thread-safe context. This is specifically used 
        // by the Agent Code to send some of the spawned changes to the computation
        // sweep thread.
        //
        // This method is intented to be overridden in subclasses of Building. The
        // default behavior here is to return an empty list.
        public virtual List<Thing> PreSweepSpawnedChanges( SpawnedChange spawn, IList<Thing> affectedBySpawn, IList<SpawnedChange> spawnedChanges)
        {
            return new List<Thing>();
        }

        internal void RemoveConnectionsToCubbies(List<Thing> thingsToCheckForCubbies)
        {
            foreach (var thing in thingsToCheckForCubbies)
            {
                var cubby = thing as Cubby;
                if (cubby != null)
                {
                    cubby.DetachToy(true, this);
                }


            }
        }

        /// <summary>
        /// Fields marked NonSerialized come back null after deserialization, so the locks and the
        /// accumulator are rebuilt here.
        /// </summary>
        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            InitializeNonSerializedMembers();
        }

        public virtual void PostDeserialize()
        {
            List<Thing> allItems = Root.GetAllDescendents(false, false);
            foreach (var thing in allItems.OfType<IPostDeserialize>())
            {
                thing.PostDeserialize();
            }

            // Toys are handled after cubbies, once each, even when several cubbies hold the same
            // toy.
            foreach (var toy in Thing.GetUniqueToysFromDescendents(allItems).OfType<IPostDeserialize>())
            {
                toy.PostDeserialize();
            }
        }

        public virtual bool PostLoadConsistencyCheck()
        {
            // Any thing accumulated during load means OnThingChanged ran while loading. This is
            // reported as a failed check.
            var accumulatedCount = changeAccumulator.AffectedThings.Count;
            if (accumulatedCount > 0)
            {
                logger.Warn(
                    $"* * * BUILDING Post Load PROBLEM!  There are {accumulatedCount} items in affectedThings.  Something OnThingChanged during load!");
                return false;
            }
            return true;
        }

        public void DebugStructure()
        {
            logger.Trace("BUILDING STRUCTURE ----------------------------------");
            foreach (var thing in Top.GetAllDescendents(false, false))
            {
                logger.Trace($"{thing}");
            }
            logger.Trace("-----------------------------------------------------");
        }

        public virtual void Dispose()
        {
            logger.Debug(" * * * * Building.Dispose called!");
            InnerDispose();

            GC.SuppressFinalize(this);
        }

        void InnerDispose()
        {
            // The queues are shielded first so that nothing torn down below reaches the user
            // interface. Then any running sweep is cancelled and waited for before toys are
            // disposed.
            ShieldChangeAndNotificationQueues();
            CancelSweep(true);

            List<Thing> allItems = Root.GetAllDescendents(false, false);

            foreach (var toy in Thing.GetUniqueToysFromDescendents(allItems))
                toy.Dispose();

            // Distinct makes sure a cubby reached along several paths is disposed only once.
            foreach (var cubby in allItems.OfType<Cubby>().Distinct())
                cubby.Dispose();

            changeAccumulator.Clear();
        }
    }
}
