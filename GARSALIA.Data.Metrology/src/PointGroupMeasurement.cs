/*
 * Measures a group of points over repeated cycles. A reference bucket holds the touchstone points,
 * a check bucket holds the measurement cycles, and an instrument slot can hold the instrument.
 * Compute reads the reference points and the cycles under a lock, asks each cycle to compute
 * against them, and runs the ComputeCycleEx hook only for cycles that succeeded. Prescribed
 * children are created on demand through MakePrescribedChild, and GetMeasurementTarget, which
 * subclasses override, chooses where new measurements go.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GARSALIA.CAD;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using System.Linq;
using GARSALIA.Logging;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class PointGroupMeasurement : MetrologyBuildingToy, IComputable, IDirtManagement, IMeasurementTarget
    {
        private bool dirty;

        private bool computationValid;

        private string reasonComputationIsInvalid;

        /// <summary>
        /// Does this thing need recomputation?
        /// </summary>
        public bool Dirty
        {
            get { return dirty; }
            set { dirty = value; }
        }

        /// <summary>
        /// Has this thing got a valid computation model?
        /// </summary>
        public bool ComputationValid
        {
            get { return computationValid; }
            set { computationValid = value; }
        }

        /// <summary>
        /// There's not more information that is helpful
        /// </summary>
        public string ReasonComputationIsInvalid
        {
            get { return reasonComputationIsInvalid; }
            set { reasonComputationIsInvalid = value; }
        }

        public bool Compute(List<SpawnedChange> spawnedChanges, CancellationTokenSource cancelToken = null)
        {
            //No computations succeeded yet
            ComputationValid = false;
            
            List<PointToy> points;
            List<PointGroupMeasurementCycle> cycles;

            // Only the reads of the child structure are locked; the cycle computations run outside
            // the lock.
            lock (this)
            {
                // points is null when there is no reference bucket, and that null is passed on to
                // each cycle.
                points = GetTouchstoneBucket()
                    ?.GetSpecificChildToysAndDrillContainers<PointToy>();
                cycles = GetMeasurementCycles() ?? new List<PointGroupMeasurementCycle>();
            }

            //points are on the CMM coordinate system - since we don't want
            //to computationally modify the underlying data, we'll shadow them
            
            bool computationsSucceeded = false;
            foreach (PointGroupMeasurementCycle cycle in cycles)
            {
                // A failing cycle is skipped and does not stop later cycles; the result of
                // ComputeCycleEx is ignored.
                if (!cycle.ComputeCycle(points)) continue;
                computationsSucceeded = true;
                ComputeCycleEx(cycle);
            }
            if (computationsSucceeded)
            {
                ComputationValid = true;
            }

            // Returns true even when no cycle succeeded; ComputationValid carries the outcome.
            return true;
        }

        /// <summary>
        /// Hook for subclasses, run after a cycle computed successfully; DriftCheck fills its
        /// best-fit results here.
        /// </summary>
        public virtual bool ComputeCycleEx(PointGroupMeasurementCycle cycle)
        {
            return true;
        }

        public List<int> GetPrescribedInputs()
        {
            // Reference bucket, check bucket and instrument, in that order.
            return new List<int>() {AgentData.referenceBucket, AgentData.checkBucket, AgentData.instrument};
        }

        public List<int> GetPrescribedOutputs()
        {
            return null;
        }

        public void SetInstrument(Instrument instrumentToAlign)
        {
            GetPrescribedChildOrAdd(AgentData.instrument).AttachToy(instrumentToAlign);
        }

        public Instrument GetInstrument()
        {
            return GetPrescribedChildsToy(AgentData.instrument) as Instrument;
        }


        /// <summary>
        /// Creates both buckets; the instrument slot is created only when SetInstrument asks for
        /// it.
        /// </summary>
        public override void MakeRequiredChildren()
        {
            GetPrescribedChildsToyOrAdd(AgentData.referenceBucket);
            GetPrescribedChildsToyOrAdd(AgentData.checkBucket);
        }
        
        public InputBucket GetTouchstoneBucket()
        {
            // Does not create the bucket; returns null when it is absent or not an InputBucket.
            return GetPrescribedChildsToy(AgentData.referenceBucket) as InputBucket;
        }

        public InputBucket GetCycleBucket()
        {
            return GetPrescribedChildsToy(AgentData.checkBucket) as InputBucket;
        }

        public Cubby AddMeasurementCycle(string desiredName)
        {
	        // The cycle is wrapped in a cubby tagged CycleBucket.kCycle, which
	        // GetMeasurementCycles filters on. It is then added to the check bucket, which is
	        // created if missing, with its name adjusted if needed, and the building, if any, is
	        // told of the change.
	        Cubby allEyesCubby = new Cubby(new PointGroupMeasurementCycle()
            {
                Name = desiredName
            }, CycleBucket.kCycle);
            GetPrescribedChildsToyOrAdd(AgentData.checkBucket).AddChildAugmentToyNameIfNeeded(allEyesCubby);
            GetBuilding()?.OnThingChanged(this, true);
            return allEyesCubby;
        }

        public List<PointGroupMeasurementCycle> GetMeasurementCycles()
        {
            // Null when there is no check bucket or it reports no cycle children; otherwise only
            // PointGroupMeasurementCycle toys, in bucket order.
            IList<Toy> localChildToys = GetCycleBucket()?.GetPrescribedChildrensToys(CycleBucket.kCycle);
            if (localChildToys == null) return null;
            return localChildToys.OfType<PointGroupMeasurementCycle>().ToList();
        }

        public PointGroupMeasurementCycle GetLastMeasurementCycle()
        {
            List<PointGroupMeasurementCycle> cycles = GetMeasurementCycles();
            if (cycles == null) return null;
            // Null when the bucket holds no cycles.
            return cycles.LastOrDefault();
        }

        /// <summary>
        /// Makes sure that an alignment contains all necessary data structures
        /// </summary>
        public override Cubby MakePrescribedChild(int id)
        {
            Cubby newCubby = null;
            
            // Each branch adds the new cubby itself before returning it; unknown ids fall through
            // to the base class.
            if (id == AgentData.referenceBucket)
            {
                newCubby = new Cubby(new InputBucket() {Name = Strings.Reference}, id);
                AddChild(newCubby);
            }
            else if (id == AgentData.checkBucket)
            {
                newCubby = new Cubby(new InputBucket() {Name = Strings.Checks}, id);
                AddChild(newCubby);
            }
            else if (id == AgentData.instrument)
            {
                // The instrument slot starts empty; SetInstrument attaches the toy later.
                newCubby = new Cubby(id);
                AddChildWithoutToy(newCubby);
            }
            if (newCubby == null)
            {
                newCubby = base.MakePrescribedChild(id);
            }
            return newCubby;
        }

        public virtual MetrologyBuildingToy GetMeasurementTarget()
        {
            //we aren't returning a bucket
            return GetLastMeasurementCycle();
        }

        public bool CanUseTargets
        {
            get { return true; }
        }

        public bool CanUseClouds
        {
            get {
                return false;
            }
        }

        public bool SinglePointMeasurement
        {
            get { return false; }
        }

        public int GetMeasurementCount()
        {
            // Counts the TargetToy items under the current target, or 0 when there is no target.
            return GetMeasurementTarget()?.GetSpecificChildToysAndDrillContainers<TargetToy>().Count() ?? 0;
        }

        /// <summary>
        /// These explicit IComputable members forward to the inherited methods of the same name.
        /// </summary>
        Toy IComputable.GetPrescribedChildsToy(int id)
        {
            return GetPrescribedChildsToy(id);
        }

        Cubby IComputable.GetPrescribedChild(int id)
        {
            return GetPrescribedChild(id);
        }

        List<Cubby> IComputable.GetChildCubbies()
        {
            return GetChildCubbies();
        }
    }
}
