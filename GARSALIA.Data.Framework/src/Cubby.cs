/*
 * A cubby is a slot in the thing tree that holds at most one toy and has at most one parent. A toy
 * can sit in several cubbies at once, and the toy's whoHoldsMe list records which ones. Attach,
 * detach and replace calls keep that list and the cubby's data field in step. When a building is
 * reachable, these calls also queue change notifications. Before removal, PrepareForDetachment
 * walks the subtree and replaces each shared toy with a placeholder that stores another holder's
 * path. PrepareForReAttachment later resolves those paths in a building to restore the real toys.
 * Toy and parent fields are guarded by lock(this) or Interlocked, and Monitor locks are
 * re-entrant, so nested calls such as ReplaceToy do not deadlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using JetBrains.Annotations;
using GARSALIA.Core;
using GARSALIA.Logging;

namespace GARSALIA.Data.Framework {
	[Serializable]
	public class Cubby : Thing {
		private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("Cubby");
		
		/// <summary>
		/// The backing field used directly inside lock(this) blocks; outside code reads it through
		/// the Data property.
		/// </summary>
		private Toy data;

		[CanBeNull]
		public Toy Data {
			get { lock(this) { return data; } }
			set { lock(this) { data = value; } }
		}

		private Thing parent;

		[CanBeNull]
		public Thing Parent {
			get => parent;
			set => Interlocked.Exchange(ref parent, value);
		}

		private int childTag;

		public int ChildTag {
			get => childTag;
			set => Interlocked.Exchange(ref childTag, value);
		}

		/// <summary>
		/// Attaches the toy with notify left at its default of true.
		/// </summary>
		public Cubby(Toy data, int childTag = 0) {
			ChildTag = childTag;
			AttachToy(data);
		}

		public Cubby(int childTag = 0) {
			ChildTag = childTag;
		}

		/// <summary>
		/// Overwrites data without removing this cubby from the previous toy's holder list;
		/// ReplaceToy detaches first for that reason.
		/// </summary>
		[UsedImplicitly]
		public void AttachToy(Toy dataIn, bool notify = true) {
			lock (this) {
				data = dataIn;
				data.whoHoldsMe.Add(this);
			}
			// With a null building, the ?. operator skips evaluating the notification argument, so
			// GetParent is only called when a building is found.
			if(notify) {
				GetBuilding()?.AddChangeToQueue(new BuildingToyAttachedToCubby {cubby = this, attachedToy = dataIn, indexInNewParent = GetParent().GetChildren().IndexOf(this)});
			}
		}

		/// <summary>
		/// Returns at once when the cubby is empty; otherwise the toy disconnects itself from this
		/// cubby and the cubby's data is cleared.
		/// </summary>
		[UsedImplicitly]
		public void DetachToy(bool notify = true,Building bld = null) {
			// The parent is captured before taking the lock and passed on, so the toy's disconnect
			// logic knows which parent to inform.
			Thing parent2Inform = Parent;
			lock(this) {
				if (data == null) {
					return;
				}
				data.DisconnectFromCubby(this,parent2Inform,bld, notify);
				data = null;
			}
		}

		[UsedImplicitly]
		public void ReplaceToy(Toy dataIn, bool notify = true) {
			lock (this) {
				DetachToy(notify);
				AttachToy(dataIn, notify);
			}
		}

		/// <summary>
		/// Swaps in the new toy through the building, which keeps every cubby that held the old toy
		/// as a holder of the new one. The call does nothing if the same toy is passed. When there
		/// is no building, nothing changes either.
		/// </summary>
		public void ReplaceToyKeepingExistingHolders(Toy newToy) {
			lock(this) {
				if(ReferenceEquals(newToy, data)) {
					return;
				}

				Toy oldToy = data;

				// An empty cubby has no holder set to carry over, so the new toy is simply
				// attached here.
				if(oldToy == null) {
					// There's no way to know where we should go.
					AttachToy(newToy);
					return;
				}
				
				Building b = GetBuilding();
				if(b != null) {
					b.ReplaceToyKeepingExistingHolders(oldToy,newToy);
				}
			}
		}

		/// <summary>
		/// Returns the current toy only when its type matches exactly; otherwise it swaps in a
		/// fresh instance and returns that instance.
		/// </summary>
		public Toy GetToyOfTypeOrMakeNew(System.Type requiredType) {
			Toy t = GetToy();
			if(t != null && t.GetType() == requiredType) {
				return t;
			}
			// requiredType needs a public parameterless constructor, and the result is cast with
			// as Toy.
			Toy newT = Activator.CreateInstance(requiredType) as Toy;
			ReplaceToyKeepingExistingHolders(newT);
			return newT;
		}

		[UsedImplicitly]
		public bool AmIFirstHolderOfToy()   { lock(this) {return this == data?.GetFirstHolderOfMe(); } }

		[UsedImplicitly]
		public bool AmIOnlyHolderOfToy()    { lock(this) {return data?.whoHoldsMe.FirstAndOnly() == this; } }

		/// <summary>
		/// The parent field is cleared before the parent removes the child. The return value is the
		/// parent's RemoveChild result, or false if there was no parent.
		/// </summary>
		[UsedImplicitly]
		public bool RemoveFromParent() {
			lock (this) {
				Thing parent = GetParent();
				if (parent == null) {
					return false;
				}
				this.parent = null;
				return parent.RemoveChild(this);
			}
		}

		/// <summary>
		/// Returns null when the cubby has no parent, or when the parent's children list does not
		/// contain it (IndexOf returns -1).
		/// </summary>
		[CanBeNull]
		public CubbyPlacement GetPlacement() {
			lock (this) {
				if(parent == null) {
					return null;
				}
				CubbyPlacement result = new CubbyPlacement {
					parent = parent,
					index  = parent?.children.IndexOf(this) ?? 0
				};
				return result.index < 0 ? null : result; 
			}
		}

		/// <summary>
		/// Records what is needed to rebuild this cubby on undo: parent, index and a way to get its
		/// toy back.
		/// </summary>
		public DeletedCubbyInfo GetDeletionInfo() {
			lock(this) {
				DeletedCubbyInfo info = new DeletedCubbyInfo {
					parent = parent,
					parentChildIndex = parent?.Children.IndexOf(this) ?? 0,
					removedCubby = this,
				};

				// If a computable's output cubby also holds this toy, the toy is later fetched
				// again from that output slot by parent and ChildTag instead of being stored
				// directly.
				Cubby otherCubbyToGetToyFrom = GetCubbyThatOutputsMyToy();
				
				if ( otherCubbyToGetToyFrom == null || otherCubbyToGetToyFrom == this) {
					info.removedCubbiesToyGetter.removedCubbiesToy = data;
				} else {
					info.removedCubbiesToyGetter.getToyFromAnotherCubby  = true;
					info.removedCubbiesToyGetter.toySourceParent         = otherCubbyToGetToyFrom.Parent;			
					info.removedCubbiesToyGetter.toySourceParentPrescribedChild = otherCubbyToGetToyFrom.ChildTag;	
				}

				// Null when IsValid fails, for example when there is no parent, the cubby is not
				// in its parent's children, or no toy can be resolved.
				return !info.IsValid() ? null : info;
			}
		}

		public bool IsOutputFromIComputable() {
			int myTag = ChildTag;
			// A ChildTag of 0 means the cubby is not a prescribed slot, so it cannot be a
			// computable's output.
			if (myTag == 0) {
				return false;
			}
			// True only when the parent is an IComputable and its prescribed outputs list this
			// tag; a null outputs list counts as false.
			if (Parent is IComputable computable) {
				return computable.GetPrescribedOutputs()?.Contains(myTag) ?? false;
			}
			return false;
		}

		public bool IsInputFromIComputable() {
			int myTag = ChildTag;
			if (myTag == 0) {
				return false;
			}
			if (Parent is IComputable computable) {
				return computable.GetPrescribedInputs()?.Contains(myTag) ?? false;
			}
			return false;
		}

		/// <summary>
		/// gets the toy from another cubby if this cubby is one of multiple outputs of the computable parent
		/// as the remaining cubbies need to be populated in order to avoid the computable being removed
		/// </summary>
		/// <returns></returns>
		[CanBeNull]
		public Cubby GetCubbyThatOutputsMyToy() {
			var holders = Data?.WhoHoldsMe;
			if (holders == null) {
				return null;
			}
			foreach (var holder in holders) {
				if (holder.IsOutputFromIComputable()) {
					return holder;
				}
			}
			return null;
		}

		/// <summary>
		/// Walks the subtree depth-first. A computable toy gets PrepareForRemoval, and shared toys
		/// are turned into placeholders. The children of a toy that was replaced are not walked,
		/// because they belong to the copy that stays with another holder.
		/// </summary>
		public void PrepareForDetachment() {
			List<Thing> thingsToPrepare = new List<Thing>();
			var toy = GetToy();
			if (toy != null) {
				if (toy is IComputable c) {
					c.PrepareForRemoval();
				}

				if (!DetachToyAndMakePlaceholderIfNeeded()) {
					thingsToPrepare.AddRangeHalfThreadSafe(toy.children);
				}
			}

			// The cubby's own children are always visited, whether or not a placeholder was made.
			thingsToPrepare.AddRangeHalfThreadSafe(children);
			foreach (Thing child in thingsToPrepare) {
				(child as Cubby)?.PrepareForDetachment();
			}
		}

		/// <summary>
		/// Mirrors PrepareForDetachment. When a placeholder is resolved back to its real toy, that
		/// toy's children are skipped. Otherwise the current toy's children and the cubby's own
		/// children are visited.
		/// </summary>
		public void PrepareForReAttachment(Building bld) {
			List<Thing> thingsToPrepare = new List<Thing>();

			if (!ReconstituteToyFromPlaceholderIfNeeded(bld)) {
				var toy = GetToy();
				if (toy != null) {
					thingsToPrepare.AddRangeHalfThreadSafe(toy.children);
				}
			}

			thingsToPrepare.AddRangeHalfThreadSafe(children);
			foreach (Thing child in thingsToPrepare) {
				(child as Cubby)?.PrepareForReAttachment(bld);
			}
		}

		/// <summary>
		/// Returns true only after the cubby's toy has been replaced with a placeholder. That needs
		/// at least two holders and another holder whose GetPath is not null.
		/// </summary>
		private bool DetachToyAndMakePlaceholderIfNeeded() {
			lock (this) {
				if (data == null) {
					return false;
				}

				if (data.whoHoldsMe.Count < 2) {
					return false;
				}

				// Example: with holders [this, X], X is chosen and X's path is stored in the
				// placeholder.
				Cubby otherCubby = data.whoHoldsMe.FirstOrDefault(holder => !ReferenceEquals(holder, this));
				if (otherCubby == null) {
					return false;
				}

				string path = otherCubby.GetPath();
				if (path == null) {
					return false;
				}

				// This cubby is taken out of the real toy's holder list before the placeholder is
				// attached, so the toy stays with its other holders.
				data.whoHoldsMe.Remove(this);
				PlaceholderToy placeholderToy = new PlaceholderToy {
					name           = data.name,
					originalToyPath = path
				};
				AttachToy(placeholderToy, notify: true);
				return true;
			}
		}

		private bool ReconstituteToyFromPlaceholderIfNeeded(Building bld) {
			PlaceholderToy placeholder = GetToy() as PlaceholderToy;
			if (placeholder == null) {
				return false;
			}

			// Resolves the stored path against the given building. If nothing is found, an error
			// is logged and the placeholder stays.
			var toy = bld.FindToy(placeholder.originalToyPath);
			if (toy == null) {
				logger.Error($"PROBLEM!!!  Placeholder Toy path can't find toy!: {placeholder.originalToyPath}");
				return false;
			}

			AttachToy(toy, notify: true);
			return true;
		}

		public override Toy GetToy() {
			return Data;
		}

		public override Thing GetParent() {
			return Parent;
		}

		/// <summary>
		/// An empty cubby returns its own children list. Otherwise it returns a new list with the
		/// toy's children first, then the cubby's children. Example: toy children [a, b] and cubby
		/// children [c] give [a, b, c].
		/// </summary>
		public override IList<Thing> GetChildren() {
			lock(this) {
				System.Collections.Generic.List<Thing> kids = new System.Collections.Generic.List<Thing>();
				if (data == null) {
					return children;
				}
				kids.AddRangeHalfThreadSafe(data.children);
				kids.AddRangeHalfThreadSafe(children);
				return kids;
			}
		}

		/// <summary>
		/// Looks in the cubby's own children first, then in the toy's children.
		/// </summary>
		public override bool RemoveChild(Cubby child, bool notify = true) {
			if (base.RemoveChild(child, notify)) {
				return true;
			}

			return Data?.children.Remove(child) ?? false;
		}

		/// <summary>
		/// A cubby has only its parent as a holder, so the result has zero or one entry.
		/// </summary>
		public override IList<Thing> GetWhoHoldsMe() {
			Thing parent = Parent;
			if (parent != null) {
				return new List<Thing>{parent};
			}
			return new List<Thing>();
		}

		public override Thing GetNextThingUpTree() {
			return Parent;
		}

		/// <summary>
		/// The toy's children are searched first, so a match there takes precedence over one among
		/// the cubby's own children.
		/// </summary>
		public override Cubby FindChild(string name) {
			Cubby foundChild = null;
			var toy = Data;
			if (toy != null) {
				foundChild = toy.FindChild(name);
			}

			if (foundChild == null) {
				foundChild = base.FindChild(name); 
			}
			return foundChild;
		}

		/// <summary>
		/// Brackets the last path segment. For example, "a/b/2" becomes "Cubby:a/b[ 2 ]", and "x"
		/// becomes "Cubby:[ x ]".
		/// </summary>
		public override string GetPathDescription() {
			string desc = base.GetPathDescription();
			// Get the last part of the path that coresponds to the cubby's place in it's parent's childlist.
			int lastSlashIndex = desc.LastIndexOf('/');
			if(lastSlashIndex >= 0) {
				string lastPart = desc.Substring(lastSlashIndex + 1);
				desc = desc.Substring(0, lastSlashIndex) + "[ " + lastPart + " ]";
			} else {
				desc = "[ " + desc + " ]";
			}
			return "Cubby:" + desc;
		}
	}
}
