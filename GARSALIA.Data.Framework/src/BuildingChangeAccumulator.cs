/*
 * Collects two thread-safe lists during building edits: the things a change touched, and the items
 * it marked dirty. Callers can copy, merge or drain one accumulator into another. When a toy
 * leaves the building, its entries are dropped from both lists.
 */
using GARSALIA.Core;

namespace GARSALIA.Data.Framework {
	public class BuildingChangeAccumulator {
		public GarsaliaThreadSafeList<Thing>      AffectedThings    = new GarsaliaThreadSafeList<Thing>();
		public GarsaliaThreadSafeList<IDirtManagement> ThingsMadeDirty = new GarsaliaThreadSafeList<IDirtManagement>();

		public BuildingChangeAccumulator() {
		}

		public BuildingChangeAccumulator(BuildingChangeAccumulator source) {
			Set(source);
		}

		public void Clear() {
			AffectedThings.Clear();
			ThingsMadeDirty.Clear();
		}

		/// <summary>
		/// Returns a new accumulator filled through TransferElements from this one's two lists, so
		/// a caller can take the pending changes as one batch.
		/// </summary>
		public BuildingChangeAccumulator GetAndEmpty() {
			BuildingChangeAccumulator copy = new BuildingChangeAccumulator();
			copy.AffectedThings.TransferElements(AffectedThings);
			copy.ThingsMadeDirty.TransferElements(ThingsMadeDirty);
			return copy;
		}

		/// <summary>
		/// Replaces this accumulator's contents with the source's: each list is cleared, then
		/// refilled from the matching source list.
		/// </summary>
		public void Set(BuildingChangeAccumulator source) {
			AffectedThings.Clear();
			AffectedThings.AddRangeFullySafe(source.AffectedThings);
			ThingsMadeDirty.Clear();
			ThingsMadeDirty.AddRangeFullySafe(source.ThingsMadeDirty);
		}

		/// <summary>
		/// Adds the source's entries after the existing ones.
		/// </summary>
		public void Append(BuildingChangeAccumulator sourceToAdd) {
			AffectedThings.AddRangeFullySafe(sourceToAdd.AffectedThings);
			ThingsMadeDirty.AddRangeFullySafe(sourceToAdd.ThingsMadeDirty);
		}

		/// <summary>
		/// Puts the source's entries ahead of the existing ones. Both lists insert at index 0, so
		/// the inserted items keep their own order in front.
		/// </summary>
		public void Insert(BuildingChangeAccumulator sourceToInsert) {
			AffectedThings.InsertRangeFullySafe(0,sourceToInsert.AffectedThings);
			ThingsMadeDirty.InsertRangeFullySafe(0, sourceToInsert.ThingsMadeDirty);
		}

		/// <summary>
		/// The toy is removed from the affected list. The dirty list is searched with the toy cast
		/// to IComputable, which is null when the toy does not implement that interface.
		/// </summary>
		public void OnToyRemoved(Toy removedToy) {
			AffectedThings.RemoveAll(removedToy);
			//if it's a computable, don't use it to call onthingchanged anymore since it's no longer part of a building
			ThingsMadeDirty.RemoveAll(removedToy as IComputable);
		}
	}
}
