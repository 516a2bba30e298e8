/*
 * Simulates a deletion before it happens. Starting from one cubby, it records every cubby and toy
 * that would go, in order, and lists the things that need change callbacks. Holder lists for each
 * toy come from the toy the first time it is met, and the simulation then shrinks these lists
 * instead of the live tree. The settings decide whether removing a toy's first holder takes all of
 * its holders with it. The building is asked after each step for further deletions that the
 * current ones trigger.
 */
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Data.Framework
{
	public class DeletionTracker {
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("DeletionTracker");
		private Building bld;

		public bool IsAnythingToBeDeleted() {
			return deletedItems.Any();
		}

		/// <summary>
		/// Ordered list of cubby and toy deletion records.
		/// </summary>
		public readonly List<DeletedThingInfo>	deletedItems		= new List<DeletedThingInfo>();
		/// <summary>
		/// Every cubby visited, including extra holders pulled in by the first-holder rule.
		/// </summary>
		public readonly List<Thing>             thingsToOnThingChanged    = new List<Thing>();
		public readonly List<Cubby>				cubbiesWhereDeletionWasBlocked = new List<Cubby>();
		public readonly DeletionTrackerSettings settings            = new DeletionTrackerSettings();

		/// <summary>
		/// Snapshot of each toy's holders, built the first time the toy is seen and shrunk as
		/// cubbies are broken.
		/// </summary>
		Dictionary<Toy,DeletionSimulatorToyHolders> toyHolders = new Dictionary<Toy,DeletionSimulatorToyHolders>();
		/// <summary>
		/// Used as a set of cubbies and toys already recorded, so no thing is recorded twice.
		/// </summary>
		Dictionary<Thing,object> deletedItemsHash = new Dictionary<Thing,object>();

		public DeletionTracker(Building building,DeletionTrackerSettings inputSettings) {
			settings = GARSALIA.Core.CloningExtensions.MakeCopy(inputSettings);
			bld = building;
		}

		public void MapDeletion(Cubby cubToDelete) {
			MapDeletionRecursor(cubToDelete);
		}

		/// <summary>
		/// Gives the first holder as it was when the toy was first seen, even after later removals.
		/// </summary>
		public Cubby GetOriginalFirstHolderOfToy(Toy toy) {
			var toyHolders = GetDeletionSimulatorToyHolder(toy);
			return toyHolders.originalFistHolderOfToy;
		}

		public List<Cubby> GetRemainingHoldersOfToy(Toy toy) {
			var toyHolders = GetDeletionSimulatorToyHolder(toy);
			return toyHolders.holdersOfToy;
		}

		public void Debug() {
			logger.Debug("DeletedItems list:");
			for(int t = 0; t < deletedItems.Count; t++) {
				logger.Debug($"{t} -> {deletedItems[t]}");
			}
		}

		/// <summary>
		/// A cubby's children, which include its toy's children, are visited only when BreakCubby
		/// reports that the toy itself is deleted.
		/// </summary>
		void MapDeletionRecursor(Cubby cubToDelete) {
			thingsToOnThingChanged.Add(cubToDelete);

			if(!BreakCubby(cubToDelete)) {
				return;
			}

			IList<Thing> kids = cubToDelete.GetChildren();
			if(kids == null) {
				return;
			}

			foreach(Thing t in kids) {
				Cubby cub = t as Cubby;
				if(cub != null)
					MapDeletionRecursor(cub);
			}
		}

		DeletionSimulatorToyHolders GetDeletionSimulatorToyHolder(Toy toy) {
			DeletionSimulatorToyHolders th;
			if(!toyHolders.ContainsKey(toy)) {
				th = new DeletionSimulatorToyHolders(toy);
				toyHolders.Add(toy,th);
			} else {
				th = toyHolders[toy];
			}
			return th;
		}

		//  returns false if deletion should stop after this cubby
		bool BreakCubby(Cubby cub) {
			// An empty cubby records nothing and stops the descent.
			Toy toy = cub.GetToy();
			if(toy == null) {
				return false;
			}

			DeletionSimulatorToyHolders toyHolders = GetDeletionSimulatorToyHolder(toy);

			List<Cubby> cubsToBreak = new List<Cubby>();
			// Example: a toy held by A (first), B and C. Deleting A breaks all three and adds B
			// and C for callbacks. The toy then has no holders left, so it is deleted and true is
			// returned. Deleting B breaks only B, A and C remain, and false is returned, so B's
			// children are skipped.
			if(settings.deleteAllHoldersIfFirstCubbyRemoved 
			   && toyHolders.originalFistHolderOfToy == cub) {
				var toBreak = toyHolders.holdersOfToy.ToList();
				cubsToBreak = toBreak;
				thingsToOnThingChanged.AddRange(toBreak.Except(cub.Yield()));
			} else {
				cubsToBreak.Add(cub);
			}
			
			// Entries already recorded are removed from cubsToBreak, so the building's trigger
			// query gets only the new ones.
			for(int cubIndex = 0; cubIndex < cubsToBreak.Count; cubIndex++) {
				Cubby c = cubsToBreak[cubIndex];
				if(deletedItemsHash.ContainsKey(c)) {
					//  This is ok.  Because the dependency check (in building.GetDeletionsTriggeredByDeletions)
					//  will be asked about the same thing. So it'll happen - the remove is cool
					//  we just can't do it twice
					cubsToBreak.RemoveAt(cubIndex--);
					continue;
				}
				DeletedCubbyInfo info = c.GetDeletionInfo();
				// An invalid cubby ends this step at once: entries recorded earlier stay, the
				// triggered-deletion query is skipped, and the descent stops.
				if(info == null) {
					return false;
				}
				deletedItems.Add(info);
				deletedItemsHash.Add(c,null);
				toyHolders.holdersOfToy.Remove(c);
			}
			bool removeHolder = false;
			// The toy is recorded once, after its last simulated holder is gone.
			if(toyHolders.holdersOfToy.Count < 1 && !deletedItemsHash.ContainsKey(toy)) {
				deletedItems.Add(new DeletedToyInfo {removedToy = toy});
				deletedItemsHash.Add(toy,null);
				removeHolder = true;
			}

			// Each triggered cubby is mapped by the same recursion, so chains of deletions are
			// followed.
			var deletionsTriggeredByDeletions = bld.GetDeletionsTriggeredByDeletions(this,cubsToBreak);

			foreach(Cubby deletion in deletionsTriggeredByDeletions) {
				MapDeletionRecursor(deletion);
			}

			return removeHolder;
		}

	}

	/// <summary>
	/// Holds the holder snapshot of one toy; the field spelling originalFistHolderOfToy is used as
	/// it stands.
	/// </summary>
	class DeletionSimulatorToyHolders {
		public List<Cubby>	holdersOfToy;
		public Cubby			originalFistHolderOfToy;

		public DeletionSimulatorToyHolders(Toy toy) {
			holdersOfToy = (List<Cubby>)toy.GetCubbiesWhoHoldMe();
			originalFistHolderOfToy = toy.GetFirstHolderOfMe();
		}
	}

	public class DeletedThingInfo {
		public virtual void PrepForUndo() { }
	}

	// Pass by reference to our cubby to avoid any chance of misunderstanding.
	public class DeletedCubbyInfo : DeletedThingInfo {
		public Thing parent;
		public int			parentChildIndex;		//  The cubbies index in it's parent's children list.
		public Cubby		removedCubby;
		/// <summary>
		/// Not set anywhere in this file.
		/// </summary>
		public int			parentChildIndexAtTimeOfActualDeletion;

		public readonly DeletedCubbyToyAccessor removedCubbiesToyGetter = new DeletedCubbyToyAccessor();

		public bool IsValid() {
			if(parent == null)						return false;
			if(parentChildIndex < 0)				return false;			
			if(removedCubby	== null)				return false;			
			if(removedCubbiesToyGetter.GetToyForDeletedCubby() == null)	return false;			 
			return true;
		}

		public override void PrepForUndo() {
			base.PrepForUndo();
			removedCubbiesToyGetter.PrepForUndo();
		}

		public override string ToString() {
			return $"DeletedCubbyInfo: {removedCubby}";
		}
	}

	/// <summary>
	/// Either holds the deleted cubby's toy directly or finds it again from a computable's
	/// prescribed output slot.
	/// </summary>
	public class DeletedCubbyToyAccessor {
		public bool			getToyFromAnotherCubby;
		public Thing		toySourceParent;
		public int			toySourceParentPrescribedChild;
		public Toy			removedCubbiesToy;				//  Direct from the cubby
		public bool			toyPopulatedInCubby;

		public Toy GetToyForDeletedCubby() {
			if(!getToyFromAnotherCubby) {
				return removedCubbiesToy;
			}
			// Asks the source parent for the toy in the prescribed child slot identified by the
			// stored tag.
			return toySourceParent.GetPrescribedChildsToy(toySourceParentPrescribedChild);
		}
		
		/// <summary>
		/// Only clears the populated flag.
		/// </summary>
		public void PrepForUndo() {
			toyPopulatedInCubby = false;
		}
	}

		
	public class DeletedToyInfo : DeletedThingInfo {
		public Toy 		removedToy;

		public bool IsValid() {
			if(removedToy == null)             return false;
			return true;
		}
		public override string ToString() {
			return $"DeletedToyInfo: {removedToy}";
		}
	}
	
	public class SwappedToyInfo : DeletedThingInfo {
		public Toy originalToy;
		public Toy replacementToy;
	}

	/// <summary>
	/// Flags read when deletion is simulated; only deleteAllHoldersIfFirstCubbyRemoved is read in
	/// this file.
	/// </summary>
	public class DeletionTrackerSettings
	{
		public bool deleteAllHoldersIfAnyCubbyRemoved = false;
		public bool deleteAllHoldersIfFirstCubbyRemoved = true;
		public bool deleteAllHoldersOfIComputableOutput = true;
		public bool blockDeletionOfIComputableOutputsInInputList = true;

		public DeletionTrackerSettings() {
		}

		public DeletionTrackerSettings(DeletionTrackerSettings source) {
			Set(source);
		}

		/// <summary>
		/// Copies all four flags from the source.
		/// </summary>
		public virtual void Set(DeletionTrackerSettings source) {
			deleteAllHoldersIfFirstCubbyRemoved = source.deleteAllHoldersIfFirstCubbyRemoved;
			deleteAllHoldersIfAnyCubbyRemoved = source.deleteAllHoldersIfAnyCubbyRemoved;
			deleteAllHoldersOfIComputableOutput = source.deleteAllHoldersOfIComputableOutput;
			blockDeletionOfIComputableOutputsInInputList = source.blockDeletionOfIComputableOutputsInInputList;
		}
	}
}
