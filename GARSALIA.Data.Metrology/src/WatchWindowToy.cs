/*
 * Keeps a watch window's reference bucket and optional frame of reference, and turns the bucket's
 * contents into the projection targets to sample. MakeRequiredChildren and MakePrescribedChild
 * make sure the Inputs slot holds a named InputBucket. The FrameOfRef slot starts empty and is
 * filled or removed through SetFrameOfReference. GetProjectionTargets gathers targets from the
 * bucket, and FilterValidProjectionTargets can then narrow that list to valid physical toys. The
 * IComputable members are stored flags: Compute does no work beyond marking itself valid, and only
 * the Inputs slot is declared as an input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Fitting;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
        /// <summary>
        /// This Toy will hold a "nugget" labled Reference &amp; other nuggets containing things you want to see sampled in the watchwindow 
        /// </summary>
        [Serializable]
    public class WatchWindowToy : MetrologyBuildingToy, IComputable, IDirtManagement
    {   //===================================================================================
        /// <summary>
        /// Returns the projection targets in the reference bucket with duplicates and nested
        /// targets removed, so a target whose ancestor is already listed is not sampled twice.
        /// Returns null when there is no reference bucket.
        /// </summary>
        public List<IProjectionTarget> GetProjectionTargets()
        {   //--------------------------------------------
            // Only the lookup of the bucket runs under the lock on this object. The scan of its
            // children below runs after the lock is released.
            InputBucket lReferenceBin;
            lock (this)
                lReferenceBin = GetReferenceBucket();
            //--------------------------------------------
            List<Toy> lProjectionTargets = lReferenceBin?.GetSpecificChildToysAndDrillContainers<IProjectionTarget>()
                                                        .Distinct()
                                                        .OfType<Toy>()
                                                        .ToList();
            //--------------------------------------------
            var lNoSubProTargets = lProjectionTargets == null? null : Building.RemoveChildToysWithAncestorInList(lProjectionTargets);
            //--------------------------------------------
            return lNoSubProTargets?.OfType<IProjectionTarget>().ToList();
        }   //--------------------------------------------
        /// <summary>
        /// Where throws ArgumentNullException on a null list. GetProjectionTargets returns null
        /// when there is no reference bucket, so its result needs a null check before it is passed
        /// here. An empty list gives an empty list.
        /// </summary>
        public List<IProjectionTarget> FilterValidProjectionTargets(IList<IProjectionTarget> allTargets)
        {  //----------------------------------------------------------
            // Only physical toys can be valid; any other target type is dropped.
            return allTargets.Where((IProjectionTarget p) => (p as PhysicalToy)?.Valid ?? false).ToList();
        }   //----------------------------------------------------------
        public InputBucket GetReferenceBucketOrAdd()
        {   //-----------------------------------------------------
            // If the Inputs slot holds a toy that is not an InputBucket, the as-cast returns null
            // rather than throwing.
            return GetPrescribedChildsToyOrAdd((int)StockChildIds.Inputs) as InputBucket;
        }   //-----------------------------------------------------
        public InputBucket GetReferenceBucket()
        {   //-----------------------------------------------------
            // Returns null when the Inputs slot's toy is not an InputBucket. GetProjectionTargets
            // passes such a null on as its own null result.
            return GetPrescribedChildsToy((int)StockChildIds.Inputs) as InputBucket;
        }   //-----------------------------------------------------

        /// <summary>
        /// A null frame removes the frame-of-reference child instead of storing null.
        /// </summary>
        public void SetFrameOfReference(FrameToy frameOfRef)
        {
            if (frameOfRef == null)
            {
                RemoveFrameOfReference();
                // Returning here means null is never stored in the slot; clearing the frame always
                // goes through removing the cubby.
                return;
            }
            //--------------------------------------
            var lRefBin = GetPrescribedChildOrAdd((int)StockChildIds.FrameOfRef);
            // Change is published from the cubby so watchers of the frame slot react.
            lRefBin.ReplaceToy(frameOfRef, true);
            lRefBin.OnThingChanged();
        }

        public FrameToy GetFrameOfReference()
        {   //--------------------------------------------
            // Null whenever the slot's toy is missing or is not a FrameToy, so callers must treat
            // the frame as optional.
            return GetPrescribedChildsToy((int)StockChildIds.FrameOfRef) as FrameToy;
        }   //--------------------------------------------
        /// <summary>
        /// Returns false when no frame cubby exists; the cubby itself is removed, not just its toy.
        /// </summary>
        public bool RemoveFrameOfReference()
        {   //-----------------------------------------
            var lRefBin = GetPrescribedChild((int)StockChildIds.FrameOfRef);
            // A missing slot ends here with false and no change to the tree.
            if (lRefBin == null) return false;
            //--------------------------------------
            var lBuilding = GetBuilding();
            // The whole cubby is removed with change notification requested. When GetBuilding
            // returns null nothing is removed, but true is still returned.
            lBuilding?.RemoveCubby(lRefBin, true);
            //--------------------------------------
            return true;
        }   //-----------------------------------------

        //===================================================================================
        public override Cubby MakePrescribedChild(int id)
        {   //----------------------------------------
            // Only Inputs and FrameOfRef are built here; any other id returns the base class
            // result directly.
            Cubby newChild = null;
            switch (id)
            {   //----------------------------------------
                case (int)StockChildIds.Inputs:
                {   //----------------------------------------
                    // The reference bucket is created together with its toy, while the frame slot
                    // below starts empty until a frame is set.
                    newChild = new Cubby(new InputBucket() { Name = Strings.Reference },id);
                    // AddChild is used here because the cubby already carries its toy, unlike the
                    // empty frame slot, which is added with AddChildWithoutToy.
                    AddChild(newChild, true);
                }
                    break;
                    //----------------------------------------
                case (int)StockChildIds.FrameOfRef:
                {
                    newChild = new Cubby(id);
                    AddChildWithoutToy(newChild, true);                    
                }
                    break;
                    //----------------------------------------
            }
            //----------------------------------------
            if (newChild == null)
                return base.MakePrescribedChild(id);

            return newChild;
        }   //----------------------------------------
        //===================================================================================
        public override void MakeRequiredChildren()
        {   //---------------------------------------------------
            // Makes sure the reference bucket exists before the base class builds its own required
            // children.
            var lInputBin = GetReferenceBucketOrAdd();
            //---------------------------------------------------
            base.MakeRequiredChildren();
            //---------------------------------------------------
        }   //------------------------------------------------

        #region IComputable

        //===================================================================================
        public bool Dirty
        {   //--------------------------------------------
            get
            {
                // This is a stored flag only. Nothing in this class sets it, since there is no
                // change handler here.
                return this.dirty;
            }
            set
            {
                this.dirty = value;
            }
        }   //--------------------------------------------
        //===================================================================================
        public bool ComputationValid
        {   //--------------------------------------------
            get
            {   //--------------------------------------------
                // Starts false and becomes true only through Compute or an outside setter.
                return this.computationValid;
            }   //--------------------------------------------
            set
            {   //--------------------------------------------
                this.computationValid = value;
            }   //--------------------------------------------
        }   //-------------------------
        //===================================================================================
        public string ReasonComputationIsInvalid
        {   //--------------------------------------------
            get { return this.reasonComputationIsInvalid; }
            // Stored as given and never written by this class, so it stays null unless set from
            // outside.
            set { this.reasonComputationIsInvalid = value; }
        }	//--------------------------------------------
        //===================================================================================
        public bool Compute(List<SpawnedChange> spawnedChanges, CancellationTokenSource cancelToken = null)
        {
            // Nothing is computed here; the window only marks itself valid.
            ComputationValid = true;

            // Always returns true. The cancel token and spawned-change list are not used.
            return true;
        }
        //===================================================================================
        public List<int> GetPrescribedInputs()
        {   //--------------------------------------------
            // Only the reference bucket is declared as input. The FrameOfRef slot is not listed,
            // so replacing the frame is not declared as an input change.
            return new List<int> { (int)StockChildIds.Inputs };
        }   //--------------------------------------------
        //===================================================================================
        public List<int> GetPrescribedOutputs()
        {   //--------------------------------------------
            // Null declares that the window has no output slots.
            return null;
        }   //--------------------------------------------

        #endregion

        /// <summary>
        /// The fields start false, false and null, so a new window reads as clean, not yet
        /// computed, and with no reason given.
        /// </summary>
        private bool dirty = false;
        private bool computationValid = false;
        private string reasonComputationIsInvalid = null;
    }
}
