/*
 * Defines the message types a building queues or raises as its tree of things, cubbies and toys
 * changes. Every message derives from the empty BuildingChangeNotification marker, so one queue
 * can hold them all. Each one carries only the objects that describe one event. The groups are
 * structural cubby and toy edits, batches of changed or computed things, immediate cosmetic or
 * swap events, and queue-state flags for dirt and sweeping. The batch messages take either a
 * single item, which they wrap in a new one-element list, or an enumerable.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace GARSALIA.Data.Framework {
	/// <summary>
	/// Has no members of its own; subclasses are told apart by their runtime type.
	/// </summary>
	public class BuildingChangeNotification {}

	// Things that effect toys
	    
	[DebuggerDisplay("INSERTED CUBBY FOR {insertedCubbiesToy}")]
	public class BuildingCubbyInserted : BuildingChangeNotification {
		public Thing parent;
		public Cubby insertedCubby;
		/// <summary>
		/// Position of the new cubby within the parent's children.
		/// </summary>
		public int insertedCubbyIndex;
		public Toy insertedCubbiesToy;
	}

	[DebuggerDisplay("REMOVED CUBBY FOR {removedCubby}")]
	public class BuildingCubbyRemoved : BuildingChangeNotification {
		public Thing parent;
		public Toy parentsToy;
		public Cubby removedCubby;
	}

	public class BuildingCubbyParentChanged : BuildingChangeNotification {
		public Cubby        cubbyBeingMoved;
		public Toy          toyBeingMoved;
		public Thing        oldParent;
		public Thing        newParent;
		public int          indexInNewParent;
		/// <summary>
		/// Child list of the destination parent, carried with the move event.
		/// </summary>
		public List<Cubby>  newParentChildren;
	}

	[DebuggerDisplay("TOY ADDED {newToy}")]
	public class BuildingToyAdded : BuildingChangeNotification {
		public Toy newToy;
	}

	[DebuggerDisplay("ATTACHED TOY {attachedToy}")]
	public class BuildingToyAttachedToCubby : BuildingChangeNotification {
		public Cubby cubby;
		public Toy attachedToy;
		/// <summary>
		/// Filled by Cubby.AttachToy from the cubby's index in its parent's GetChildren list.
		/// </summary>
		public int indexInNewParent;
	}
	    
	[DebuggerDisplay("DETACHED TOY {detachedToy}")]
	public class BuildingToyDetachedFromCubby : BuildingChangeNotification {
		public Cubby        cubby;
		public Thing        parentOfCubby;
		public Toy          detachedToy;
		/// <summary>
		/// Cubbies that still hold the toy after this detach; empty means no cubby holds it any
		/// more.
		/// </summary>
		public IList<Cubby> remainingHoldersOfDetachedToy;
	}

	public class BuildingToysRemoved : BuildingChangeNotification {
		public List<Toy> removedToys;

		public BuildingToysRemoved() { }

		public BuildingToysRemoved(Toy removedToy) {
			removedToys = new List<Toy> {removedToy};
		}

		/// <summary>
		/// Stores the caller's list itself, unlike the IEnumerable constructors elsewhere in this
		/// file, which call ToList and so build a new list.
		/// </summary>
		public BuildingToysRemoved(List<Toy> removedToyList) {
			removedToys = removedToyList;
		}
	}

	[DebuggerDisplay("RENAMED {renamedToy}")]
	public class BuildingToyRenamed : BuildingChangeNotification {
		public Toy renamedToy;
	}
        
	public class BuildingOnThingChangedCalled : BuildingChangeNotification {
		public Thing thingInOnThingChanged;
	}

	// Things that happened
	public class BuildingThingsChanged : BuildingChangeNotification {
		/// <summary>
		/// The IEnumerable constructor fills this with ToList, so later changes to the source
		/// sequence do not show up here.
		/// </summary>
		public List<Thing> thingsThatChanged;

		public BuildingThingsChanged() {}
		public BuildingThingsChanged(Thing thingChanged) {
			thingsThatChanged = new List<Thing> {thingChanged};
		}
		public BuildingThingsChanged(IEnumerable<Thing> thingsChanged) {
			thingsThatChanged = thingsChanged.ToList();
		}
	}
	     
	public class BuildingComputationsFinished : BuildingChangeNotification {
		public List<Thing> thingsThatComputed;

		public BuildingComputationsFinished() { }

		public BuildingComputationsFinished(Thing thingComputed) {
			thingsThatComputed = new List<Thing> {thingComputed};
		}

		/// <summary>
		/// Takes a ToList snapshot of the computed things at construction time.
		/// </summary>
		public BuildingComputationsFinished(IEnumerable<Thing> thingsComputed) {
			thingsThatComputed = thingsComputed.ToList();
		}
	}

	// Things that change immediately without toy changes

	[DebuggerDisplay("COSMETIC {cosmeticallyChangedToy}")]
	public class BuildingToyCosmeticChange : BuildingChangeNotification {
		public Toy cosmeticallyChangedToy;
	}

	[DebuggerDisplay("SWAPPED {oldToy} FOR {newToy}")]
	public class BuildingToySwappedKeepingCubbiesThatHoldIt : BuildingChangeNotification
	{
		public Toy        oldToy;
		public Toy        newToy;
		/// <summary>
		/// Cubbies that hold the new toy after the swap, carried with the event.
		/// </summary>
		public IList<Cubby> newToyHolders;
	}
	    
	// Queue things
	    
	public class NotificationDirty : BuildingChangeNotification {
		/// <summary>
		/// True when the items are being marked dirty, false when they are being cleared.
		/// </summary>
		public bool         dirty;
		public List<IDirtManagement> items;

		public NotificationDirty() {}
		public NotificationDirty(IDirtManagement item, bool dirty) {
			this.dirty = dirty;
			items      = new List<IDirtManagement> {item};
		}
		/// <summary>
		/// Copies the items into a new list and stores the dirty flag for all of them at once.
		/// </summary>
		public NotificationDirty(IEnumerable<IDirtManagement> items, bool dirty) {
			this.dirty = dirty;
			this.items      = items.ToList();
		}
	}
	     
	public class NotificationSweeping : BuildingChangeNotification {
		/// <summary>
		/// Carries the building's sweeping state as a flag.
		/// </summary>
		public bool sweeping;
	}
	     
	public class NotificationAffectedToys : BuildingChangeNotification {
		public List<Toy> affectedToys ;
	}
}
