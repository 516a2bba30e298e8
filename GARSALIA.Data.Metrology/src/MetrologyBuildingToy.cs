/*
 * Supplies the shared behaviour of the measurement-building toys. It gives typed access to the
 * owning building and its units, finds the construction that makes or holds this toy, and searches
 * the tree for clipping clouds, observations and measured toys. It also manages the two prescribed
 * child slots used for callouts. Slots are created lazily by MakePrescribedChild. Each derived
 * class handles its own ids, then falls back to this class and finally to Toy, so ids 42 and 53
 * exist on every subclass.
 */
using System;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class MetrologyBuildingToy : Toy
    {
        /// <summary>
        /// Null when the building is missing or is another building type, because the cast uses as.
        /// </summary>
        public MetrologyBuilding GetMetrologyBuilding()
        {
            return GetBuilding() as MetrologyBuilding;
        }

        public UnitsProfile GetBuildingUnits()
        {
            return GetMetrologyBuilding()?.Converter?.BuildingUnits;
        }

        public override void Set(Toy source)
        {
            base.Set(source);
        }

        /// <summary>
        /// Empty here; PatternToy and ReportItemToy override it to create the children they need.
        /// </summary>
        public virtual void MakeRequiredChildren()
        {
        }

        /// <summary>
        /// Compares this toy by reference against the nominal, actual and computed nominal, in that
        /// order; any other relation, or no construction, gives null.
        /// </summary>
        public Construction GetConstructionForWhichIAmTheNominalOrActual()
        {
            var con = GetMyConstruction();
            if (con == null)
                return null;

            if (con.GetNominal() == this)
                return con;
            if (con.GetActual() == this)
                return con;
            if (con.GetComputedNominal() == this)
                return con;
            return null;
        }

        /// <summary>
        /// Passes checkInputs false and keeps checkOutputs at its default of true, so the input
        /// side is left out of the search.
        /// </summary>
        public Construction GetConstructionWhoMakesMe()
        {
            return GetMyConstruction(false);
        }

        public Construction GetMyConstruction(bool checkInputs = true, bool checkOutputs = true)
        {
            return GetMyIComputable(checkInputs, checkOutputs) as Construction;
        }

        /// <summary>
        /// Returns the first CloudBundle on the paths to the root whose clipping-plane bucket holds
        /// this toy among its unique descendants, or null if none does.
        /// </summary>
        public CloudBundle GetCloudWeClip()
        {
            foreach (var c in GetTypesInPathsToRoot<CloudBundle>())
            {
                var clipBucket = c.GetClippingPlaneBucket();
                if (clipBucket != null &&
                    clipBucket.GetUniqueDescendentToys().Contains(this))
                    return c;
            }
            return null;
        }

        public List<Observation> GetAllDescendentObservations()
        {
            return GetSpecificDescendentToys<Observation>();
        }

        /// <summary>
        /// Uses one pass; strict comparisons keep the first observation seen on a timestamp tie,
        /// and an empty list yields (null, null).
        /// </summary>
        public (Observation earliest, Observation latest) GetEarliestAndLatestDescendentObservation()
        {
            var obsList = GetAllDescendentObservations();
            Observation RetEarliest = null;
            Observation RetLatest = null;
            foreach (var o in obsList)
            {
                if ((RetEarliest == null) || (o.TimeStamp < RetEarliest.TimeStamp))
                    RetEarliest = o;
                if ((RetLatest == null) || (o.TimeStamp > RetLatest.TimeStamp))
                    RetLatest = o;
            }
            return (RetEarliest, RetLatest);
        }

        public virtual Instrument GetSoleInstrument()
        {
            return GetConstructionWhoMakesMe()?.SoleInputInstrument;
        }

        /// <summary>
        /// Returns an instrument only when every input reports one and all report the same
        /// instance: if A and B both give X, the result is X; if B gives Y, or any toy is null or
        /// has no instrument, the result is null. A null or empty sequence also gives null.
        /// </summary>
        public static Instrument GetSoleInstrument(IEnumerable<PhysicalToy> inputs)
        {
            Instrument retVal = null;
            if (inputs == null)
                return null;
            bool First = true;
            foreach (var toy in inputs)
            {
                Instrument soleInst = toy?.GetSoleInstrument();
                if (soleInst == null)
                {
                    return null;
                }
                if (First)
                {
                    retVal = soleInst;
                    First = false;
                }
                else if (retVal != soleInst)
                {
                    return null;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Computable toys recurse into the toy of each input cubby, so a chain of constructions
        /// resolves to the measured data at its leaves. Other toys add their child targets and
        /// measured clouds. A toy already recorded in the RecursionSafety returns an empty list,
        /// which ends cycles among inputs.
        /// </summary>
        public virtual IList<MetrologyBuildingToy> GetMeasuredToys(RecursionSafety circularSafety = null)
        {
            var retVal = new List<MetrologyBuildingToy>();

            if (circularSafety == null)
                circularSafety = new RecursionSafety();

            if (circularSafety.HaveBeenHereBefore(this))
                return retVal;
            // Pushed before the recursion and popped after it, so the record follows the current
            // call chain.
            circularSafety.Push(this);

            var comp = this as IComputable;
            if (comp != null)
            {
                foreach (var inputCubby in comp.GetInputCubbies())
                {
                    var toys = (inputCubby.GetToy() as MetrologyBuildingToy)?.GetMeasuredToys(circularSafety);
                    if (toys != null)
                        retVal.AddRange(toys);
                }
            }
            else
            {
                //collect all descendent measured toys
                retVal.AddRange(GetMeasuredDescendentToys());
            }

            circularSafety.Pop();
            return retVal;
        }

        private IList<MetrologyBuildingToy> GetMeasuredDescendentToys()
        {
            var childToys = GetChildToysAndDrillContainers();
            // Targets are added before clouds, so the returned list keeps that order.
            var childTargets = childToys.GetSpecificToys<TargetToy>();
            var childClouds = childToys.GetSpecificToys<MeasuredCloudToy>();
            var retVal = new List<MetrologyBuildingToy>();
            retVal.AddRange(childTargets);
            retVal.AddRange(childClouds);

            return retVal;
        }

        /// <summary>
        /// Some Toys can be translated/rotated/scaled.
        /// Other Toys can only have the IComputable inputs translated.
        /// </summary>
        /// <returns>True if the Toy was transformed.</returns>
        public virtual bool TransformToy(NScalingTransform deltaTransInWorld)
        {
            return false;
        }

        //this is only here because we need to call ourselves from derived classes
        public override Cubby MakePrescribedChild(int id)
        {
            Cubby retval = null;
            // Slot 42 is created holding a new Node named from Strings.Callouts; GetCalloutNode
            // reads this slot.
            if (id == 42)
            {
                retval = new Cubby(new Node { Name = Strings.Callouts }, id);
                AddChild(retval);
            }
            else if (id == 53)
            {
                // Slot 53 starts empty; SetCallout attaches the CalloutToy to it later.
                retval = new Cubby(id);
                AddChildWithoutToy(retval);
            }

            // Ids not handled here go to Toy's implementation, which ends the chain of overrides.
            if (retval == null)
                retval = base.MakePrescribedChild(id);

            return retval;
        }

        public CalloutToy GetCallout()
        {
            return GetPrescribedChildsToy(53) as CalloutToy;
        }

        public Cubby SetCallout(CalloutToy callout)
        {
            // A null callout removes the slot instead of leaving an empty one.
            if (callout == null)
            {
                RemoveCallout();
                return null;
            }
            var c = GetPrescribedChildOrAdd(53);
            c.AttachToy(callout);
            return c;
        }

        /// <summary>
        /// False when the slot was never made; otherwise true. The removal goes through the owning
        /// building and is skipped if GetBuilding returns null.
        /// </summary>
        public bool RemoveCallout()
        {
            var c = GetPrescribedChild(53);
            if (c == null)
                return false;
            GetBuilding()?.RemoveCubby(c);
            return true;
        }

        public Node GetCalloutNode()
        {
            return GetPrescribedChildsToy(42) as Node;
        }

        public Node GetCalloutNodeOrAdd()
        {
            return GetPrescribedChildsToyOrAdd(42) as Node;
        }
        public bool RemoveCalloutNode()
        {
            var c = GetPrescribedChild(42);
            if (c == null)
                return false;
            GetBuilding()?.RemoveCubby(c);
            return true;
        }
    }

    #region Node
    /// <summary>
    /// Has no members of its own but also acts as a drillable container; MakePrescribedChild places
    /// one in the callout-node slot.
    /// </summary>
    [Serializable]
    public class Node : MetrologyBuildingToy, IDrillableContainer
    {
    }
    #endregion Node
}
