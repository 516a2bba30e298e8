/*
 * Gives a callout its data source and the minimal IComputable and dirt-tracking state. GetData
 * reads the local Data slot first and otherwise walks toward the root for the first
 * ICalloutTarget, so setting local data overrides position without touching the tree above.
 * SetDataLocal and RemoveDataLocal manage that slot, which MakePrescribedChild creates empty when
 * asked. Any change sets Dirty, Compute only marks the result valid, and the Data slot is declared
 * as the single input. CalloutRegionalValueToy overrides Compute and GetPrescribedInputs to add
 * its location and its cached statistics.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using System.Drawing;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class CalloutToy : MetrologyBuildingToy, IComputable, IDirtManagement, IObjectColor
    {
        /// <summary>
        /// The color is stored only. The field is never assigned here, so until set it holds
        /// default(Color), which is Color.Empty.
        /// </summary>
        public Color ObjectColor { get => objectColor; set => objectColor = value; }

        //===================================================================================
        public MetrologyBuildingToy GetData()
        {   //--------------------------------------------
            // Data stored locally takes precedence; otherwise the nearest callout target on the
            // path to the root is used.
            return this.GetDataLocal() ?? GetDataFromPosition();
        }   //--------------------------------------------
        //===================================================================================
        public Cubby SetDataLocal(MetrologyBuildingToy data)
        {   //-------------------------------------------
            // Passing null removes the local data slot.
            if (data == null)
            {
                // The result of RemoveDataLocal is dropped, so passing null returns null whether
                // or not a slot existed.
                this.RemoveDataLocal();
                return null;
            }
            //-------------------------------------------
            Cubby referenceCubby = GetPrescribedChildOrAdd((int)StockChildIds.Data);
            // Attaches into an existing or newly made data cubby.
            referenceCubby.AttachToy(data);
            // The returned cubby is the Data slot itself, the same one GetDataLocal reads on the
            // next call.
            return referenceCubby;
        }   //-------------------------------------------
        //===================================================================================
        public MetrologyBuildingToy GetDataLocal()
        {   //-------------------------------------------
            // Yields null when the slot was never made, holds no toy, or holds a toy that is not a
            // MetrologyBuildingToy. Each of these cases lets GetData fall back to the ancestor
            // search.
            return GetPrescribedChild((int)StockChildIds.Data)?.GetToy() as MetrologyBuildingToy;
        }   //-------------------------------------------
        //===================================================================================
        public bool RemoveDataLocal()
        {   //-----------------------------------------
            // Returns false when there is no local data cubby.
            var dataCubby = GetPrescribedChild((int)StockChildIds.Data);
            // A callout that never had a Data slot ends here with false and no change to its
            // children.
            if (dataCubby == null)
                return false;
            //--------------------------------------
            var lBuilding = this.GetBuilding();
            // The cubby is removed from the building as a whole rather than just emptied. When
            // there is no building the removal is skipped, yet true is still returned.
            lBuilding?.RemoveCubby(dataCubby, onThingChanged: true);
            //--------------------------------------
            return true;
        }   //-----------------------------------------
        //===================================================================================
        private MetrologyBuildingToy GetDataFromPosition()
        {   //-------------------------------------------
            // Null when no ancestor is a callout target or it is not a metrology toy.
            return GetFirstTypeInPathsToRoot<ICalloutTarget>() as MetrologyBuildingToy;
        }   //-------------------------------------------
        //===================================================================================
        public override Cubby MakePrescribedChild(int id)
        {   //----------------------------------------
            // Only the Data id is built here. Every other id is passed to the base class, and that
            // result is returned.
            Cubby newChild = null;
            switch (id)
            {   //----------------------------------------
                case (int)StockChildIds.Data:
                {
                    // The slot is made without a toy, so GetDataLocal keeps returning null until
                    // SetDataLocal attaches data to it.
                    newChild = new Cubby(id);
                }
                break;
            }   //----------------------------------------
            if (newChild != null)
                AddChildWithoutToy(newChild, true);
            else
                newChild = base.MakePrescribedChild(id);

            return newChild;
        }   //----------------------------------------

        //===================================================================================
        public override bool OnThingChangedEx(Thing changedItem, Thing prevThing)
        {
            // Any change to the callout or its children marks it dirty, which always reports
            // handled.
            this.Dirty = true;
            return true;
        }

        #region IComputable

        //===================================================================================
        public bool ComputationValid
        {   //--------------------------------------------
            get
            {
                // Starts false from the field. Only Compute in this class sets it, to true, and
                // nothing here sets it back.
                return this.computationValid;
            }
            set
            {
                this.computationValid = value;
            }
        }   //--------------------------------------------
        //===================================================================================
        public string ReasonComputationIsInvalid
        {   //--------------------------------------------
            get
            {
                // Stored as given. This class never writes it, so it stays null unless a caller
                // sets it.
                return this.reasonComputationIsInvalid;
            }
            set
            {
                this.reasonComputationIsInvalid = value;
            }
        }   //--------------------------------------------
        //===================================================================================
        public bool Dirty
        {   //--------------------------------------------
            get
            {
                // OnThingChangedEx sets this to true on every change, and this class never sets it
                // back to false.
                return this.dirty;
            }
            set
            {
                this.dirty = value;
            }
        }   //--------------------------------------------
        //===================================================================================
        public virtual bool Compute(List<SpawnedChange> spawnedChanges, CancellationTokenSource cancelToken = null)
        {   //-------------------------------------------------------
            // The base callout has nothing to compute and just marks itself valid; derived
            // callouts add their own work.
            ComputationValid = true;
            return true;
        }
        //===================================================================================
        public virtual List<int> GetPrescribedInputs()
        {   //--------------------------------------------
            // Local data is the input, so replacing it triggers recomputation.
            return new List<int> { (int)StockChildIds.Data };
        }   //--------------------------------------------
        //===================================================================================
        public List<int> GetPrescribedOutputs()
        {   //--------------------------------------------
            // Null declares that the callout has no output slots.
            return null;
        }   //--------------------------------------------

        #endregion

        //=========================================================================================
        private bool computationValid = false;
        private string reasonComputationIsInvalid = null;
        private bool dirty = false;
        private Color objectColor;
    }
}
