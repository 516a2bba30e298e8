/*
 * A serializable Thing that carries a name and a thread-safe list of the cubbies holding it.
 * Parent, next thing up the tree and first holder are all taken from the first cubby in that list.
 * Detaching from a cubby removes it from the list and, when notifying, queues a
 * BuildingToyDetachedFromCubby change on a building along with the holders that remain. Name
 * checks compare case-insensitively against sibling toys under holder parents that enforce unique
 * sibling names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GARSALIA.Logging;
using GARSALIA.Core;

namespace GARSALIA.Data.Framework
{
    [Serializable]
    public class Toy : Thing
    {
        #region Public Persisted Properties

        internal string name;
        public string Name { get { return name; } set { name = value; } }

        #endregion

        #region Public Runtime Properties

        internal GarsaliaThreadSafeList<Cubby> whoHoldsMe = new GarsaliaThreadSafeList<Cubby>();
        public GarsaliaThreadSafeList<Cubby> WhoHoldsMe { get { return whoHoldsMe; } set { whoHoldsMe = value; } }

        #endregion

        #region Virtual Methods

        public virtual string DescriptiveName { get => this.GetType().Name; }

        #endregion

        #region Private Fields

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("Toy");

        #endregion

        #region Constructors and Setters

        public Toy() : base() { }
        public Toy(Toy source) { Set(source); }
        public virtual void Set(Toy source)
        {
            this.name = source.name;

            // Don't copy cubby list, toy can't belong to more
            // than one place when you copy the toy.
        }

        #endregion

        #region Public Methods

        public void RemoveAllHoldersOfMe()
        {
            // Loops over a ToList snapshot because DisconnectFromCubby removes entries from
            // whoHoldsMe during the loop.
            foreach (Cubby cubby in whoHoldsMe.ToList())
            {
                var parent = cubby.GetParent();

                // A holder without a parent is still disconnected; only the RemoveChild call is
                // skipped.
                if (parent != null)
                    parent.RemoveChild(cubby);

                DisconnectFromCubby(cubby, parent);
            }
        }

        public void DisconnectFromCubby(Cubby cubbyHoldingMe, Thing cubbyParent, Building bld = null, bool notify = true)
        {
            // The holder is removed even when notify is false; notify only controls whether a
            // change is queued.
            List<Cubby> remainingHolders = whoHoldsMe.RemoveAndGetCopy(cubbyHoldingMe);

            if (notify)
            {
                // An explicitly passed building is used first; otherwise it comes from the cubby,
                // and a null cubby or building means nothing is queued.
                if (bld == null)
                    bld = cubbyHoldingMe?.GetBuilding();

                bld?.AddChangeToQueue(new BuildingToyDetachedFromCubby()
                {
                    cubby = cubbyHoldingMe,
                    parentOfCubby = cubbyParent,
                    detachedToy = this,
                    remainingHoldersOfDetachedToy = remainingHolders
                });
            }
        }

        public bool AmIOrMyComputationalDescendentsDirty()
        {
            // The cast gives null when this toy doesn't implement IDirtManagement, which then
            // counts as not dirty.
            if ((this as IDirtManagement)?.Dirty ?? false) return true;

            // Not strictly speaking descendents, this toy could be
            // in multiple cubbies inside the same toy.
            var toys = Thing.GetUniqueToysFromDescendents(GetAllComputationalDescendents());

            // Only descendant toys that implement IDirtManagement are checked, and a single dirty
            // one makes the result true.
            return toys.GetSpecificToys<IDirtManagement>().Any(dirtManagement => dirtManagement.Dirty);
        }

        /// <summary>
        /// Holders with no parent, or whose parent doesn't enforce unique names, add no constraint,
        /// and with no holders All returns true. For example, a sibling named "Pump" makes "pump"
        /// fail.
        /// </summary>
        public bool WillNameBeUniqueEverywhere(string proposedName)
        {
            // Check all sibling names within all holders of this toy.

            return whoHoldsMe
                .Select((Cubby cubby) => { return cubby.GetParent(); })
                .Where(parent => parent != null)
                .Where(parent => parent.EnforceUniqueSiblingNames)
                .SelectMany(parent => parent.GetChildren(), (parent, sibling) => sibling.GetToy())
                .Where(t => t != null)
                .Where(t => t != this)
                .All(t => string.Compare(t.name, proposedName, StringComparison.OrdinalIgnoreCase) != 0);
        }

        /// <summary>
        /// Only the first holder's parent is consulted here, so names under other holders are not
        /// checked.
        /// </summary>
        public bool WillNameBeUniqueInFirstHolderLocation(string proposedName)
        {
            // Check sibling names within the first holder of this toy.

            var firstHolderParent = this.GetFirstHolderOfMe()?.GetParent();

            if (firstHolderParent == null) return true;

            if (!firstHolderParent.EnforceUniqueSiblingNames) return true;

            return firstHolderParent
                .GetChildren()
                .Select(sibling => sibling.GetToy())
                .Where(t => t != null)
                .Where(t => t != this)
                .All(t => string.Compare(t.name, proposedName, StringComparison.OrdinalIgnoreCase) != 0);
        }

        /// <summary>
        /// Gives null when there are no holders or the list itself is null.
        /// </summary>
        public Cubby GetFirstHolderOfMe() { return whoHoldsMe?.FirstOrDefault(); }

        public IList<Cubby> GetCubbiesWhoHoldMe() { return whoHoldsMe.ToList(); }

        /// <summary>
        /// The base version does nothing and reports false for any change.
        /// </summary>
        public virtual bool OnThingChangedEx(Thing changedItem, Thing prevItemInAffectedList)
        {
            return false;
        }

        #endregion

        #region Thing API Methods

        public override Toy GetToy() { return this; }
        public override Thing GetParent() { return whoHoldsMe.FirstOrDefault()?.GetParent(); }
        /// <summary>
        /// Returns a new list, so changing it leaves whoHoldsMe untouched.
        /// </summary>
        public override IList<Thing> GetWhoHoldsMe() { return new List<Thing>(whoHoldsMe); }
        public override Thing GetNextThingUpTree() { return whoHoldsMe.FirstOrDefault(); }

        #endregion
    }
}
