/*
 * Thing is the abstract base for nodes in a graph of holders and held items, where one item can
 * have several holders. It walks upward through GetWhoHoldsMe and GetNextThingUpTree to find the
 * Building, paths, the owning IComputable and everything that must hear about a change. It walks
 * downward through the children list to search and collect descendants. It inserts and removes
 * child cubbies and queues change records on the Building. Every recursive walk threads one
 * RecursionSafety object through its calls, pushing the current thing before visiting neighbours
 * and popping it afterwards, so cycles in the graph end the walk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Data.Framework 
{
    [Serializable]
    public abstract class Thing : IDisposable
    {
		/// <summary>
		/// One static logger is shared by all instances; it records circular-dependency and
		/// recursion-guard errors.
		/// </summary>
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("Thing");

        /// <summary>
        /// Raw child storage. Several members read this field directly and not the virtual
        /// GetChildren, so a derived type that overrides GetChildren still gets the field's
        /// contents from GetDirectChildToys, FindChild, the prescribed-child helpers and the
        /// onlyDirectChildren path of GetAllDescendents.
        /// </summary>
        internal GarsaliaThreadSafeList<Thing> children = new GarsaliaThreadSafeList<Thing>();

        /// <summary>
        /// The setter swaps in the whole list. It does not set Parent on the contained cubbies and
        /// queues no Building change records, unlike InsertChild.
        /// </summary>
        public GarsaliaThreadSafeList<Thing> Children 
        {
            get 
            { 
                return children;
            }
            set 
            { 
                children = value;
            }
        }

        /// <summary>
        /// Each instance gets a fresh Guid when it is constructed; FindCubby compares against this
        /// field, and the protected setter lets derived types assign a different one.
        /// </summary>
        private Guid serialNumber = Guid.NewGuid();
	    public Guid SerialNumber
	    {
	      get
	      {
	        return this.serialNumber;
	      }
	      protected set
	      {
	        this.serialNumber = value;
	      }
	    }

        public abstract Toy GetToy();

        /// <summary>
        /// GetEveryoneWhoMightDependOnMe may call RemoveAt(0) on the returned list, so the list
        /// handed back here must accept that removal.
        /// </summary>
        public abstract IList<Thing> GetWhoHoldsMe();

        /// <summary>
        /// A single step upward; GetPathAsCubbies and GetBuilding loop on it until they reach a
        /// root or null.
        /// </summary>
        public abstract Thing GetNextThingUpTree();

        public List<Thing> GetEveryoneWhoMightDependOnMe()
        {
            List<Thing> returnVal = new List<Thing>();
            GetEveryoneWhoMightDependOnMe(returnVal);
            return returnVal;
        } 

        /// <summary>
        /// Collects, with duplicates allowed, every thing that should be told when this one
        /// changes. A frozen IFreezable stops the walk and reports only the building root.
        /// Otherwise computed dependents are gathered first, then each holder is classified: roots
        /// are added and end that branch, frozen holders add the root, and cubbies whose parent
        /// IComputable does not list them as a prescribed input add the root and stop. Other
        /// cubbies are walked but not added; non-cubby holders are added and walked. Callers pass
        /// the same dependents list and guard down the recursion.
        /// </summary>
        public void GetEveryoneWhoMightDependOnMe(List<Thing> dependents, RecursionSafety circularSafety = null)
        {
            // Adds the building's Root when this thing is attached to a building; it adds nothing
            // when GetBuilding finds no root.
            void AddRootToDependents()
            {
                Building building = GetBuilding();
                if (building != null)
                {
                    dependents.Add(building.Root);
                }
            }

            // A freezable that is not actively computed does not propagate further, so only the
            // building root is reported and the recursion guard is never created or pushed.
            if (this is IFreezable thisFreezable && !thisFreezable.ActivelyComputed)
            {
                AddRootToDependents();
                return;
            }

            if (circularSafety == null)
            {
                circularSafety = new RecursionSafety();
            }

            // Reaching a thing a second time is only an error when an IComputable lies on the
            // guard's path. Otherwise the repeat visit is skipped silently, so a holder reachable
            // by two routes is not walked twice.
            if (circularSafety.HaveBeenHereBefore(this))
            {
                if (circularSafety.PathContainsType<IComputable>())
                {
                    logger.Error("");
                    logger.Error($"* * * * THROWING Circular Dependency Exception.3 on: {this} * * * *");
                    logger.Error("");
                    throw new CircularDependencyException {CircularThing = this};
                }
            }
            else
            {
                circularSafety.Push(this);

                // Computed dependents are collected before holders, so they appear earlier in the
                // dependents list.
                CheckComputedDependentsForEveryoneWhoMightDependOnMe(dependents, circularSafety);

                IList<Thing> whoHoldsMyChildrenChildren = GetWhoHoldsMe();
                // When this thing is one of its parent IComputable's computed dependents, the
                // first entry of the holder list is dropped before the loop.
                if (IsComputedDependent() && whoHoldsMyChildrenChildren.Count > 0)
                {
                    whoHoldsMyChildrenChildren.RemoveAt(0);
                }

                foreach (Thing thing in whoHoldsMyChildrenChildren)
                {
                    // Roots end the upward walk: they are recorded but not recursed into.
                    if (thing is RootCubby || thing is RootToy)
                    {
                        dependents.Add(thing);
                    }
                    else if (thing is IFreezable child && !child.ActivelyComputed)
                    {
                        AddRootToDependents();
                    }
                    else
                    {
                        if (thing is Cubby cubby)
                        {
                            // A cubby its parent computation does not take as a prescribed input
                            // stops here: only the building root is reported, and continue skips
                            // the recursive call below.
                            if (cubby.GetParent() is IComputable parentComputable && !parentComputable.IsPrescribedInput(cubby))
                            {
                                AddRootToDependents();
                                continue;
                            }
                        }
                        else
                        {
                            dependents.Add(thing);
                        }
                        // The shared guard is passed on, so a cycle through holders trips the
                        // HaveBeenHereBefore check on a later level.
                        thing.GetEveryoneWhoMightDependOnMe(dependents, circularSafety);
                    }
                }
                circularSafety.Pop();
            }
        }

        /// <summary>
        /// Depth-first, pre-order collection of descendants that take part in computation. When
        /// this thing's toy is an IComputable, child cubbies it does not list as prescribed inputs
        /// are left out together with their whole subtree. A revisit during the walk is logged and
        /// the call returns without adding anything more.
        /// </summary>
        public void GetAllComputationalDescendents(List<Thing> descendents, RecursionSafety circularSafety = null)
        {
            var children = GetChildren();
            if (children == null)
                return;

            if (circularSafety == null)
                circularSafety = new RecursionSafety();

            if (circularSafety.HaveBeenHereBefore(this))
            {
                logger.Error("Computational descendents - recursion safety tripped!  Should never happen!!!");
                return;
            }

            circularSafety.Push(this);

            // This is read once per call and applied to the direct children only; each child
            // applies its own toy's rule when it recurses.
            var toy = GetToy() as IComputable;

            foreach (Thing child in children)
            {
                if (child != null)
                {
                    if (toy != null && child is Cubby cubby)
                    {
                        // don't include things like update flags on descendents
                        if (!toy.IsPrescribedInput(cubby))
                            continue;
                    }

                    descendents.Add(child);

                    child.GetAllComputationalDescendents(descendents, circularSafety);
                }
            }
            
            circularSafety.Pop();
        }

        public List<Thing> GetAllComputationalDescendents()
        {
            List<Thing> descendents = new List<Thing>();

            GetAllComputationalDescendents(descendents);

            return descendents;
        }

        public bool OnThingChanged()
        {
            // With no building, the change counts as accepted (true). Otherwise the building
            // decides, given this thing and two true flags.
            return GetBuilding()?.OnThingChanged(this, true, true) ?? true;
        }

        public bool OnThingChangedAutoCancel()
        {
            // With no building this returns false; otherwise the building's auto-cancel handler
            // decides.
            return GetBuilding()?.OnThingChangedAutoCancel(this) ?? false;
        }

        public IComputable GetIComputableThatOutputsMe()
        {
            // Only prescribed outputs are considered, so a computation that merely takes this
            // thing as an input is not returned.
            return GetMyIComputable(false, true);
        }

        /// <summary>
        /// Finds the computation that owns this thing through a prescribed input or output tag. It
        /// first checks the direct parent's prescribed outputs. Then it checks each root-first
        /// cubby path from GetAllPathsToRoot, reversed so that index 0 is the cubby nearest this
        /// thing. At index i, the toy held at i is tested against the ChildTag of the cubby at i-1.
        /// Example: root-first path [A, B, C] becomes [C, B, A]; i=1 checks B's toy against C's
        /// tag, and i=2 checks A's toy against B's tag. The first match wins, outputs before
        /// inputs; the result is null when nothing matches.
        /// </summary>
        public IComputable GetMyIComputable(bool checkInputs = true, bool checkOutputs = true)
        {
            var pathsToRoot = GetAllPathsToRoot();
            // take a look at my parent if the two are related as a prescribed child
            // it is important to support nested calls to get here, so we don't want 
            // to assume there is only one Cubby at the end of the path
            if (this is Cubby selfCubby)
            {
                if (selfCubby.GetParent() is IComputable parentsToy)
                {
                    // need to check prescribed outputs because backing relationships don't
                    // fit the prescribed IODefinitionID paradigm.  Long term they probably
                    // ought to
                    if (parentsToy.GetPrescribedOutputs()?.Contains(selfCubby.ChildTag) ?? false)
                    {
                        return parentsToy;
                    }
                }
            }

            foreach (var currentPathFromRoot in pathsToRoot)
            {
                var pathToRootAsList = currentPathFromRoot.ToList();
                pathToRootAsList.Reverse();
                // Starting at 1 means the cubby nearest this thing is only used as the tagged
                // child and its own toy is never the candidate computation.
                for (int i = 1; i < pathToRootAsList.Count; i++)
                {
                    if (pathToRootAsList[i].GetToy() is IComputable iComputable) 
                    {
                        if (pathToRootAsList[i - 1] is Cubby cubby)
                        {
                            if (checkOutputs)
                            {
                                var prescribedOutputs = iComputable.GetPrescribedOutputs();
                                if (prescribedOutputs != null && prescribedOutputs.Contains(cubby.ChildTag))
                                {
                                    return iComputable;
                                }
                            }

                            if (checkInputs)
                            {
                                var prescribedInputs = iComputable.GetPrescribedInputs();
                                if (prescribedInputs != null && prescribedInputs.Contains(cubby.ChildTag))
                                {
                                    return iComputable;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        public string GetPath()
        {
            // A null path means the upward walk never reached a root; GetPathDescription
            // substitutes a readable placeholder in that case.
            List<Cubby> path = GetPathAsCubbies();
            if (path == null)
                return null;
            return ConvertCubbyListToPath(path);
        }

        /// <summary>
        /// Follows GetNextThingUpTree, collecting only Cubby links, and stops at the first
        /// RootCubby or RootToy, which is not included. Example: cubby C under B under A under a
        /// root gives [C, B, A], reversed to [A, B, C]. A root itself yields an empty list; running
        /// off the top without meeting a root yields null.
        /// </summary>
        public List<Cubby> GetPathAsCubbies()
        {
            Thing parentThing = this;
            List<Cubby> cubbyPathToRoot = new List<Cubby>();
            while (parentThing != null)
            {
                if (parentThing is RootCubby || parentThing is RootToy)
                    break;
                if (parentThing is Cubby cubby)
                    cubbyPathToRoot.Add(cubby);
                parentThing = parentThing.GetNextThingUpTree();
            }
            if (parentThing == null)
                return null;
            // have to reverse path, error is from needing insert before the while otherwise
            cubbyPathToRoot.Reverse();

            return cubbyPathToRoot;
        }

        /// <summary>
        /// Joins cubby data names with '/' and no trailing separator, so names "a", "b", "c" give
        /// "a/b/c". The result is null for a null list, and "" for an empty one. It is also null
        /// when the first cubby's Parent is not a RootToy with a ParentBuilding. Cubbies whose Data
        /// or Name is null contribute nothing.
        /// </summary>
        public static string ConvertCubbyListToPath(List<Cubby> cubbies)
        {
            if (cubbies == null)
                return null;

            int numCubbies = cubbies.Count;
            if (numCubbies == 0)
                return "";

            if ((cubbies[0].Parent as RootToy)?.ParentBuilding == null)
                return null;

            var builder = new System.Text.StringBuilder();
            for (int i = 0; i < numCubbies; ++i)
            {
                var name = cubbies[i]?.Data?.Name;
                if (name != null)
                {
                    builder.Append(name);
                    // only sep, no end seperator
                    if (i < numCubbies - 1)
                    {
                        builder.Append('/');
                    }
                }
            }

            return builder.ToString();
        }

        public virtual string GetPathDescription()
        {
            string path = GetPath();
            if (path == null)
            {
                // Disconnected things still produce text naming the toy, if any, and the runtime
                // type, so ToString never returns null from here.
                path = $"[Disconnected Thing: {GetToy()?.Name}, Type: {GetType()}]";
            }
            return path;
        }

        public override string ToString()
        {
            return GetPathDescription();
        }

        public abstract Thing GetParent();

        public virtual void Dispose()
        {
            // The base class has no finalizer work or unmanaged state; derived types override this
            // virtual method to add their own cleanup.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Follows the single upward chain from GetNextThingUpTree. It returns the ParentBuilding
        /// of the first root met, or null if the chain ends first.
        /// </summary>
        public Building GetBuilding()
        {
            Thing parentThing = this;
            while (parentThing != null)
            {
                if (parentThing is RootToy rootToy)
                    return rootToy.ParentBuilding;
                if (parentThing is RootCubby rootCubby)
                    return rootCubby.ParentBuilding;
                parentThing = parentThing.GetNextThingUpTree();
            }

            return null;
        }

        public IEnumerable<Toy> GetDirectChildToys()
        {
            // This is lazy and unfiltered, so it yields null for children that hold no toy.
            return children.Select((child) => child.GetToy());
        }

        public bool AddChild(Cubby child, bool enforceUniqueSiblingNames = true)
        {
            // An index of -1 tells InsertChild to append and report the index the list assigned.
            return InsertChild(-1, child, enforceUniqueSiblingNames);
        }

        /// <summary>
        /// Returns false for a null child or a sibling name clash; otherwise it attaches the child
        /// and returns true. The toy name is purified only when this thing already belongs to a
        /// building. The clash test goes through FindChild, so it ignores case. A cubby without a
        /// toy skips both steps and leaves building null, so OnCubbyInserted then queues no change
        /// records.
        /// </summary>
        public bool InsertChild(int idx, Cubby child, bool enforceUniqueSiblingNames = true)
        {
            if (child == null)
                return false;

            var toy = child.GetToy();
            Building building = null;
            if (toy != null)
            {
                building = GetBuilding();
                if (building != null)
                {
                    toy.name = Building.PurifyName(toy.name);
                }

                if (enforceUniqueSiblingNames && FindChild(toy.name) != null)
                    return false;
            }

            // Parent is set before the child enters the list, so anything reading the list sees an
            // already re-parented cubby.
            child.Parent = this;
            if (idx < 0)
                idx = children.AddAndGetIndex(child);
            else
                children.Insert(idx, child);

            OnCubbyInserted(building, child, idx);

            return true;
        }

        /// <summary>
        /// Removal matches via the list's Remove. The child's Parent is left as it was, and a
        /// change record is queued only when something was actually removed and notify is true.
        /// </summary>
        public virtual bool RemoveChild(Cubby child, bool notify=true)
        {
            if (child == null)
                return false;

            bool success = children.Remove(child);
            if (success && notify)
            {
                OnCubbyRemoved(GetBuilding(), child);
            }
            return success;
        }

        /// <summary>
        /// Wrapper that appends and discards the name-augmented flag; it returns the new index or
        /// -1.
        /// </summary>
        public int AddChildAugmentToyNameIfNeeded(Cubby child)
        {
            bool nameAugmented;
            return InsertChildAugmentToyNameIfNeeded(-1, child, out nameAugmented);
        }

        /// <summary>
        /// Returns the index of the inserted cubby, or -1 when the child has no toy, this thing has
        /// no building, or a sibling already holds the very same toy instance. Name clashes are not
        /// refused here: the purified original name is captured first, the child is inserted, and
        /// then the building may rename the toy, which is reported through nameAugmented. The
        /// purified name is passed to the building but not written back to the toy here.
        /// </summary>
        public int InsertChildAugmentToyNameIfNeeded(int idx, Cubby child, out bool nameAugmented, bool notify = true)
        {
            nameAugmented = false;
            var toy = child?.GetToy();
            if (toy == null)
            {
                return -1;
            }

            var building = GetBuilding();
            if (building == null)
            {
                return -1;
            }

            string originalToyName = Building.PurifyName(toy.name);
            // Compares toy references, not names, so two different toys with equal names both get
            // in and are left to the rename step.
            if (children.Any(thing => thing.GetToy() == child.GetToy()))
            {
                logger.Error("Blocked adding a duplicate toy child list for " + GetPath());
                return -1;
            }


            child.Parent = this;
            if (idx < 0)
                idx = children.AddAndGetIndex(child);
            else
                children.Insert(idx, child);

            if (notify)
            {
                OnCubbyInserted(building, child, idx);
            }

            if (building.RenameToyAugmentIfNeeded(toy, originalToyName))
            {
                nameAugmented = true;
            }

            return idx;
        }

        // this is the silly overload for serialization issues
        public void AddChildWithoutToy(Cubby child, bool notify = true)
        {
            if (child == null)
                return;

            child.Parent = this;
            int returnedIdx = children.AddAndGetIndex(child);
            OnCubbyInserted(GetBuilding(), child, returnedIdx, notify);
        }

        public bool SwapChildToIndex(Cubby child, int desiredIndex)
        {
            // Reordering is left entirely to the list; no change record is queued.
            return children.SwapItemToIndex(child, desiredIndex);
        }

        /// <summary>
        /// Moves the elements of the other parent's list into this one, then points every Cubby
        /// among them at this parent. No Building change records are queued.
        /// </summary>
        public void TransferChildren(Thing currentParent)
        {
            Children.TransferElements(currentParent.Children);
            foreach (var cubby in Children.OfType<Cubby>())
            {
                cubby.Parent = this;
            }
        }

        /// <summary>
        /// Each entry is one route up to a root, listed root-first, holding only Cubby holders. It
        /// excludes both this thing and the root.
        /// </summary>
        public IList<List<Thing>> GetAllPathsToRoot()
        {
            List<List<Thing>> pathsToRoot = new List<List<Thing>>();
            
            GetPathsToRoot(pathsToRoot);

            return pathsToRoot;
        }

        /// <summary>
        /// Returns null when not attached to a building. Each path becomes the toy names of its
        /// cubbies joined by '/', so these strings leave out this thing's own name.
        /// </summary>
        public IList<string> GetAllStringPathsToRoot()
        {
            var building = GetBuilding();
            if (building == null)
                return null;

            var pathsToRoot = GetAllPathsToRoot();
            var stringPathsToRoot = new List<string>();

            foreach (var path in pathsToRoot)
            {
                var stringPath = new System.Text.StringBuilder();
                for (int i = 0; i < path.Count; ++i)
                {
                    if (i > 0)
                    {
                        stringPath.Append('/');
                    }
                    var currentThing = path[i];
                    stringPath.Append(currentThing.GetToy().Name);
                }
                stringPathsToRoot.Add(stringPath.ToString());
            }

            return stringPathsToRoot;
        }

        /// <summary>
        /// Builds paths bottom-up. Each holder that is a root closes the current path, which is
        /// copied and reversed to root-first order. Any other holder is followed with its own copy
        /// of the path, so sibling branches never share a list. Non-cubby holders are walked but
        /// not recorded. Example: this held by cubby B, B held by toy T, T held by cubby A, A held
        /// by a root gives [B], then [B] again through T, then [B, A], recorded as [A, B].
        /// </summary>
        private void GetPathsToRoot(IList<List<Thing>> accumulatedPaths, IList<Thing> currentPath = null, RecursionSafety circularSafety = null)
        {
            if (circularSafety == null)
                circularSafety = new RecursionSafety();

            // When the guard reports this thing as already visited, this branch contributes no
            // path.
            if (circularSafety.HaveBeenHereBefore(this))
                return;

            circularSafety.Push(this);

            if (currentPath == null)
            {
                currentPath = new List<Thing>();
            }

            foreach (var thing in GetWhoHoldsMe())
            {
                if (thing is RootToy || thing is RootCubby)
                {
                    var fullPath = currentPath.ToList();
                    fullPath.Reverse();
                    accumulatedPaths.Add(fullPath);
                }
                else
                {
                    var futurePath = currentPath.ToList();
                    if (thing is Cubby)
                    {
                        futurePath.Add(thing);
                    }

                    thing.GetPathsToRoot(accumulatedPaths, futurePath, circularSafety);
                }
            }

            circularSafety.Pop();
        }

        /// <summary>
        /// Depth-first search over holders, returning the first holder that is itself a T; toys
        /// held by the path are not tested, unlike GetTypesInPathsToRoot.
        /// </summary>
        public T GetFirstTypeInPathsToRoot<T>(RecursionSafety circularSafety = null) where T : class
        {
            if (circularSafety == null)
                circularSafety = new RecursionSafety();

            if (circularSafety.HaveBeenHereBefore(this))
            {
                return null;
            }

            circularSafety.Push(this);

            foreach (var whoHoldsMe in GetWhoHoldsMe())
            {
                if (whoHoldsMe is T retval)
                {
                    return retval;
                }

                var sub = whoHoldsMe.GetFirstTypeInPathsToRoot<T>(circularSafety);
                if (sub != null)
                {
                    return sub;
                }
            }

            circularSafety.Pop();
            return null;
        }

        public List<T> GetTypesInPathsToRoot<T>() where T : class
        {
            var pathsToRoot = GetAllPathsToRoot();
            // Tests the toys held by each path cubby rather than the cubbies, in path order across
            // all paths; a toy on several paths appears several times.
            var nestedList = pathsToRoot.Select((path) => { return path.Select((thing) => thing.GetToy()); });
            return nestedList.SelectMany(p => p).OfType<T>().ToList();
        }

        public bool IsThingInPathsToRoot(Thing thing)
        {
            var pathsToRoot = GetAllPathsToRoot();
            var nestedList = pathsToRoot.Select((path) => { return path.Select((t) => t); });
            // Matches by reference against either a path cubby or the toy it holds.
            return nestedList.SelectMany(p => p).Any((t) => { return t == thing || t.GetToy() == thing; });
        }

        public bool IsTypeInPathsToRoot<T>() where T : class
        {
            // This uses the holder-type search, so it answers for holders being T, not toys being
            // T.
            return GetFirstTypeInPathsToRoot<T>() != null;
        }

        public virtual Cubby FindChild(string name)
        {
            // Returns the first child in list order whose toy name matches ignoring case; children
            // without a toy are skipped.
            return children.Select((child) => new
            {
                child = child,
                toy = child.GetToy()
            }).Where((c) => c.toy != null).Where((c) => String.Compare(c.toy.name, name, true) == 0).Select((c) => (Cubby)c.child).FirstOrDefault();
        }

        /// <summary>
        /// Depth-first search through GetChildren, testing this thing before the recursion guard.
        /// The lazy Select with FirstOrDefault stops descending after the first hit. A matching
        /// Guid on a thing that is not a Cubby returns null.
        /// </summary>
        public Cubby FindCubby(Guid serialNumber, RecursionSafety circularSafety = null)
        {
            if (this.serialNumber == serialNumber)
                return this as Cubby;

            if (circularSafety == null)
                circularSafety = new RecursionSafety();
            if (circularSafety.HaveBeenHereBefore(this))
                return null;

            circularSafety.Push(this);

            Cubby hit = GetChildren().Select((thing) => thing.FindCubby(serialNumber, circularSafety)).Where((cub) => cub != null).FirstOrDefault();

            circularSafety.Pop();

            return hit;
        }

        public Toy FindToy(Guid serialNumber, RecursionSafety circularSafety = null)
        {
            var toy = GetToy();
            // Compares against the toy's own serialNumber field, not the Thing's, so cubbies and
            // toys are matched by separate Guids.
            if (toy != null && toy.serialNumber == serialNumber)
                return toy;

            if (circularSafety == null)
                circularSafety = new RecursionSafety();
            if (circularSafety.HaveBeenHereBefore(this))
                return null;

            circularSafety.Push(this);

            Toy hit = GetChildren().Select((thing) => thing.FindToy(serialNumber, circularSafety)).Where((hitToy) => hitToy != null).FirstOrDefault();

            circularSafety.Pop();

            return hit;
        }

        /// <summary>
        /// Pre-order collection of descendants without duplicates; Contains scans the accumulated
        /// list for each child. onlyDirectChildren only picks the source list at this level,
        /// because the recursive call passes false, so deeper levels read GetChildren. With
        /// ignoreMultiHeldToyBranches, a child whose toy has more than one holder is still added,
        /// but its subtree is not walked.
        /// </summary>
        public void GetAllDescendents(List<Thing> descendents, bool onlyDirectChildren = false, bool ignoreMultiHeldToyBranches = false, RecursionSafety circularSafety = null)
        {
            IList<Thing> children = onlyDirectChildren ? this.children : GetChildren();
            if (children == null)
                return;

            if (circularSafety == null)
                circularSafety = new RecursionSafety();
            if (circularSafety.HaveBeenHereBefore(this))
                return;

            circularSafety.Push(this);
            foreach (Thing child in children)
            {
                if (child != null && (!descendents.Contains(child)))
                {
                    descendents.Add(child);
                    if (ignoreMultiHeldToyBranches)
                    {
                        var t = child.GetToy();
                        if (t != null && t.GetWhoHoldsMe().Count > 1)
                        {
                            logger.Trace("GetAllDescendents - SKIPPING: " + t.Name);
                            continue; // do not recurse down the rest of this branch
                        }
                    }
                    child.GetAllDescendents(descendents, false, ignoreMultiHeldToyBranches, circularSafety);
                }
            }
            circularSafety.Pop();
        }

        public List<Thing> GetAllDescendents(bool onlyDirectChildren = false, bool ignoreMultiHeldToyBranches = false)
        {
            var descendents = new List<Thing>();

            GetAllDescendents(descendents, onlyDirectChildren, ignoreMultiHeldToyBranches);

            return descendents;
        }

        public IList<Cubby> GetUniqueDescendentCubbies()
        {
            // Distinct keeps the first occurrence of each cubby, in walk order.
            return GetAllDescendents().OfType<Cubby>().Distinct().ToList();
        }

        public static List<Toy> GetUniqueToysFromDescendents(List<Thing> descendentCubbies)
        {
            // Maps to toys, drops nulls and keeps the first occurrence of each toy, so a toy held
            // by several cubbies appears once.
            return descendentCubbies.Select((cubby) => cubby.GetToy()).Where((t) => t != null).Distinct().ToList();
        }

        /// <summary>
        /// Keeps one pair per toy, taking the first cubby met for it. Pairs rejected by HasNull are
        /// skipped and do not claim their toy in the set.
        /// </summary>
        private static List<CubbyToyPair> GetUniqueCubbyToyPairsFromDescendents(IList<Thing> descendentCubbies)
        {
            var result = new List<CubbyToyPair>();
            var descendentToySet = new HashSet<Toy>();

            foreach (Thing thing in descendentCubbies)
            {
                CubbyToyPair pair = new CubbyToyPair() { cubby = thing as Cubby, toy = thing.GetToy() };

                if (!pair.HasNull() && !descendentToySet.Contains(pair.toy))
                {
                    result.Add(pair);
                    descendentToySet.Add(pair.toy);
                }
            }

            return result;
        }

        public List<Toy> GetUniqueDescendentToys()
        {
            return GetUniqueToysFromDescendents(GetAllDescendents());
        }

        public List<T> GetSpecificDescendentToys<T>()
        {
            return GetUniqueToysFromDescendents(GetAllDescendents()).GetSpecificToys<T>();
        }

        public List<CubbyToyPair> GetSpecificDescendentCubbyToyPairs<T>()
        {
            return GetUniqueCubbyToyPairsFromDescendents(GetAllDescendents()).GetSpecificCubbyToyPairs<T>();
        }

        /// <summary>
        /// Adds every non-null child and walks further only into children whose toy is an
        /// IDrillableContainer. Unlike GetAllDescendents, it has no duplicate check, so a thing
        /// reached twice is listed twice.
        /// </summary>
        public void GetChildrenAndDrillContainers(List<Thing> descendents, RecursionSafety circularSafety = null)
        {
            IList<Thing> children = GetChildren();

            if (children == null)
                return;

            if (circularSafety == null)
                circularSafety = new RecursionSafety();
            if (circularSafety.HaveBeenHereBefore(this))
                return;

            circularSafety.Push(this);
            foreach (Thing child in children)
            {
                if (child != null)
                {
                    descendents.Add(child);
                    if (child.GetToy() is IDrillableContainer)
                    {
                        child.GetChildrenAndDrillContainers(descendents, circularSafety);
                    }
                }
            }
            circularSafety.Pop();
        }

        public List<Thing> GetChildrenAndDrillContainers()
        {
            var descendents = new List<Thing>();

            GetChildrenAndDrillContainers(descendents);

            return descendents;
        }

        public List<Toy> GetChildToysAndDrillContainers()
        {
            // Removes null and repeated toys, keeping first-seen order.
            return GetChildrenAndDrillContainers().Select((cubby) =>
            {
                if (cubby == null)
                    return null;
                return cubby.GetToy();
            }).Where((t) => t != null).Distinct().ToList();
        }
        public List<T> GetSpecificChildToysAndDrillContainers<T>()
        {
            return GetChildToysAndDrillContainers().GetSpecificToys<T>();
        }

        public List<CubbyToyPair> GetSpecificChildToysAndDrillContainersForCubbyToyPairs<T>()
        {
            return GetUniqueCubbyToyPairsFromDescendents(GetChildrenAndDrillContainers()).GetSpecificCubbyToyPairs<T>();
        }

        /// <summary>
        /// The base version returns the raw field; searches and descendant walks go through this
        /// virtual call.
        /// </summary>
        public virtual IList<Thing> GetChildren()
        {
            return children;
        }

        public virtual bool EnforceUniqueSiblingNames
        {
            get
            {
                return true;
            }
        }

        public virtual bool BlockChangePropagation 
        {
            get 
            {
                return false;
            }
        }

        /// <summary>
        /// Queues nothing when notify is false or there is no building. When the child is the sole
        /// holder of its toy, a toy-added record is queued before the cubby-inserted record. The
        /// cubby-inserted record carries this parent, the cubby, its index and its data.
        /// </summary>
        public void OnCubbyInserted(Building bld, Cubby child, int childIndex, bool notify = true)
        {
            if (notify && bld != null)
            {
                if (child.AmIOnlyHolderOfToy())
                {
                    bld.AddChangeToQueue(new BuildingToyAdded() { newToy = child.GetToy() });
                }
                bld.AddChangeToQueue(new BuildingCubbyInserted
                {
                    parent = this,
                    insertedCubby = child,
                    insertedCubbyIndex = childIndex,
                    insertedCubbiesToy = child.Data
                });
            }
        }

        public void OnCubbyRemoved(Building bld, Cubby cubby)
        {
            // With no building this does nothing; the record captures this parent's toy at the
            // moment of removal.
            bld?.AddChangeToQueue(new BuildingCubbyRemoved
            {
                parent = this,
                parentsToy = GetToy(),
                removedCubby = cubby,
            }
            );
        }

        private bool IsComputedDependent()
        {
            // Returns true only when the parent is an IComputable whose computed dependents
            // include this exact instance.
            Thing check = this.GetParent();
            if (check == null)
            {
                return false;
            }
            if (!(check is IComputable))
            {
                return false;
            }
            return ((IComputable)check).GetComputedDependents().Any((dependent) => dependent == this);
        }

        private void CheckComputedDependentsForEveryoneWhoMightDependOnMe(List<Thing> dependents, RecursionSafety circularSafety)
        {
            //This section checks the Computed Dependents on every circuit
            // as it works its way backwards from the original change.  It will check
            // GetWhoHoldsMe with the included circularSafety.

            // Straight and simple: if I hold an IComputable (the Toy I hold - my parent)
            // then anything with a ComputationNotified item is depending on me and MUST
            // be notified

            // Note that with Toys it is technically poss!ible that the toy I hold could
            // have multiple reference in its set of ComputationNotified items to one cubby...
            // so we need to check for that and allow dups.

            if (this is IComputable myIComputable)
            {
                foreach (var computableDependent in myIComputable.GetComputedDependents())
                {
                    // cubbies are getting added as computed-dependents ... but really, I believe its more of a feature that 
                    // their parent toy is being added... that's what people generally want, right?  to know that a toy has changed
                    if (!(computableDependent is Cubby))
                    {
                        dependents.Add(computableDependent);
                    }
                    computableDependent.GetEveryoneWhoMightDependOnMe(dependents, circularSafety);
                }
            }
        }

        // for interacting with children held as prescribed IDs by a description toy
        public Cubby GetPrescribedChild(int id)
        {
            // Returns the first Cubby child, in list order, whose ChildTag equals id; non-cubby
            // children are ignored.
            var c = children;
            if (c == null)
            {
                return null;
            }

            return c.OfType<Cubby>().FirstOrDefault((cub) => 
            {
                return cub.ChildTag == id;
            });
        }

        /// <summary>
        /// Returns a new list snapshot, so later changes to the children do not affect it.
        /// </summary>
        public List<Cubby> GetChildCubbies()
        {
            var c = children;
            if (c == null)
            {
                return null;
            }

            return c.OfType<Cubby>().ToList();
        }

        /// <summary>
        /// Returns null rather than an empty list when no Cubby child carries the tag.
        /// </summary>
        public IList<Cubby> GetPrescribedChildren(int id)
        {
            if (children == null)
                return null;

            var retval = children.OfType<Cubby>().Where((cub) =>
            {
                return cub.ChildTag == id;
            }).ToList();

            return retval.Count < 1 ? null : retval;
        }

        public Toy GetPrescribedChildsToy(int id)
        {
            var pChild = GetPrescribedChild(id);
            return pChild?.GetToy();
        }

        /// <summary>
        /// Returns null when no cubby carries the tag, or when none of those cubbies holds a toy.
        /// </summary>
        public IList<Toy> GetPrescribedChildrensToys(int id)
        {
            var pChildren = GetPrescribedChildren(id);

            if (pChildren == null)
                return null;

            var retval = pChildren.Select(cubby =>
            {
                return cubby.GetToy();
            }).Where(toy =>
            {
                return toy != null;
            }).ToList();

            return retval.Count < 1 ? null : retval;
        }

        /// <summary>
        /// In the base class MakePrescribedChild returns null, so this returns null for a missing
        /// tag unless a derived type builds the child.
        /// </summary>
        public Cubby GetPrescribedChildOrAdd(int id)
        {
            return GetPrescribedChild(id) ?? MakePrescribedChild(id);
        }


        public Toy GetPrescribedChildsToyOrAdd(int id)
        {
            var pChild = GetPrescribedChildOrAdd(id);
            return pChild?.GetToy();
        }

        /// <summary>
        /// A null toy removes the tagged child and returns it. Otherwise an existing tagged cubby
        /// keeps its position and tag and has its toy replaced, and a missing one is created with
        /// the tag and appended through AddChild.
        /// </summary>
        public Cubby SetPrescribedChild(int id, Toy newChildToy)
        {
            if (newChildToy == null)
            {
                return RemovePrescribedChild(id);
            }

            Cubby retval = GetPrescribedChild(id);
            // node doesn't exist so create it
            if (retval == null)
            {
                retval = new Cubby(newChildToy, id);
                AddChild(retval);
            }
            else
            {
                retval.ReplaceToy(newChildToy);
            }
            return retval;
        }

        /// <summary>
        /// Returns the detached cubby, or null when no child carries the tag.
        /// </summary>
        public Cubby RemovePrescribedChild(int id)
        {
            Cubby pChild = GetPrescribedChild(id);
            if (pChild == null)
            {
                return null;
            }

            pChild.RemoveFromParent();
            return pChild;
        }

        public virtual Cubby MakePrescribedChild(int id)
        {
            return null;
        }

        // these are almost orthogonal to the prescribed child concepts but we use the same base methods
        public T GetSpecificSingleChild<T>() where T : Toy
        {
            // The toy is type-tested and then cast separately, returning the first child toy that
            // is a T.
            return children.Where((child) => child.GetToy() is T).Select((child) => (child.GetToy() as T)).FirstOrDefault();
        }

        // lazy create like prescribed id but don't want to make them share
        Cubby GetSpecificSingleChildsCubby<T>() where T : Toy
        {
            // The as-cast means a matching child that is not a Cubby yields null.
            return children.Where((child) => child.GetToy() is T).Select((child) => child as Cubby).FirstOrDefault();
        }

        /// <summary>
        /// Creates a default T and appends it in a new untagged cubby only when no child toy is
        /// already a T.
        /// </summary>
        public T GetSpecificSingleChildOrAdd<T>() where T : Toy, new()
        {
            var toy = GetSpecificSingleChild<T>();
            if (toy != null)
                return toy;

            toy = new T();
            AddChild(new Cubby(toy));
            return toy;
        }

        public void SetSpecificSingleChild<T>(T toy) where T : Toy
        {
            // An existing cubby holding a T keeps its position and gets the new toy; otherwise a
            // new untagged cubby is appended.
            var retval = GetSpecificSingleChildsCubby<T>();
            if (retval == null)
            {
                AddChild(new Cubby(toy));
            }
            else
            {
                retval.ReplaceToy(toy);
            }
        }

        public bool RemoveSpecificSingleChild<T>() where T : Toy
        {
            // The result only reports whether a matching cubby was found. Removal goes through the
            // cubby's building, so nothing is removed when GetBuilding returns null.
            var cub = GetSpecificSingleChildsCubby<T>();
            cub?.GetBuilding()?.RemoveCubby(cub);
            return cub != null;
        }
    }
}
