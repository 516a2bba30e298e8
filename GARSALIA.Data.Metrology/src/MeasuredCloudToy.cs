/*
 * A cloud toy that keeps an Instrument in prescribed child cubby 4 and takes its placement from
 * that instrument. Compute copies the instrument's InstTrans into CloudBaseToWorld, or clears it
 * when there is no instrument. Direct transforms are refused;
 * AdjustCloudsWedgedCloudToCloudBaseTransforms instead folds a world-space change into
 * WedgedCloudToCloudBase, conjugated by the instrument transform. The explicit IComputable members
 * forward to the base implementations, and the cloud can be copied down to a plain CloudToy.
 */
using GARSALIA.Core;
using GARSALIA.Data.Framework;
using GARSALIA.Geometry;
using System;
using System.Collections.Generic;
using System.Threading;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class MeasuredCloudToy : CloudToy, IComputable, IDirtManagement
    {

        #region REGION Required Fields

        /// <summary>
        /// State reported through IComputable; Compute clears it first and sets it again once it
        /// finishes.
        /// </summary>
        private bool computationValid;
        private string reasonComputationIsInvalid;



        public override string DescriptiveName => Strings.Measured_Cloud;

        #endregion REGION Required Fields

        #region REGION Constructors

        public MeasuredCloudToy()
            : base()
        {
        }

        public MeasuredCloudToy(MeasuredCloudToy source)
        {
            Set(source);
        }

        public MeasuredCloudToy(CloudDataBase sourceCloud)
            : base(sourceCloud)
        {
        }

        public override void SetPhysicalProperties(PhysicalToy source)
        {
            base.SetPhysicalProperties(source);
        }

        #endregion REGION Constructors

        #region REGION Instrument Holder

        public void SetInstrument(Instrument inst)
        {
            // Passing null detaches any current instrument instead of attaching nothing.
            if (inst == null)
            {
                RemoveInstrument();
                return;
            }
            // Attaches into the id-4 cubby, which MakePrescribedChild below builds as an empty
            // Cubby.
            GetPrescribedChildOrAdd(4).AttachToy(inst, true);
        }

        public Instrument GetInstrument()
        {
            var childCubby = GetPrescribedChild(4);
            // Null when the cubby is absent or holds no toy; a toy that is not an Instrument also
            // gives null.
            var childToy = childCubby?.GetToy();
            return childToy as Instrument;
        }

        public void RemoveInstrument()
        {
            var childCubby = GetPrescribedChild(4);
            childCubby?.DetachToy(true, null);
        }

        public override Instrument GetSoleInstrument()
        {
            return GetInstrument();
        }

        #endregion REGION Instrument Holder

        #region REGION Child Cubby Handling

        public override Cubby MakePrescribedChild(int id)
        {
            Cubby result = null;
            switch (id)
            {
                // Only id 4 is handled here and added without a toy; every other id is left to the
                // base class.
                case 4:
                    result = new Cubby(id);
                    break;
            }

            if (result != null)
            {
                AddChildWithoutToy(result, true);
            }
            else
            {
                result = base.MakePrescribedChild(id);
            }

            return result;
        }

        #endregion REGION Child Cubby Handling

        #region REGION IComputable

        public bool ComputationValid
        {
            get { return computationValid; }
            set { computationValid = value; }
        }

        public String ReasonComputationIsInvalid
        {
            get { return reasonComputationIsInvalid; }
            set { reasonComputationIsInvalid = value; }
        }

        public bool Compute(List<SpawnedChange> spawnedChanges, CancellationTokenSource cancelToken = null)
        {
            // Marked invalid before the transform is replaced and valid again after, so a run that
            // stops partway leaves it invalid.
            ComputationValid = false;

            var inst = GetPrescribedChildsToy(4) as Instrument;
            // With no instrument, CloudBaseToWorld is set to null rather than kept from an earlier
            // run.
            CloudBaseToWorld = (inst != null) ? inst.InstTrans.MakeCopy() : null;

            ComputationValid = true;
            return true;
        }

        /// <summary>
        /// returns the prescribed input ids
        /// </summary>
        public List<int> GetPrescribedInputs()
        {
            // Cubby 4 (the instrument) is the only input; there are no prescribed outputs.
            return new List<int> { 4 };
        }

        /// <summary>
        /// returns the prescribed output ids
        /// </summary>
        public List<int> GetPrescribedOutputs()
        {
            return null;
        }

        Toy IComputable.GetPrescribedChildsToy(int id)
        {
            return base.GetPrescribedChildsToy(id);
        }


        /// <summary>
        /// get the prescribed cubbies for a given id
        /// </summary>
        Cubby IComputable.GetPrescribedChild(int id)
        {
            return base.GetPrescribedChild(id);
        }

        /// <summary>
        /// get the child cubbies for this IComputable.
        /// </summary>
        List<Cubby> IComputable.GetChildCubbies()
        {
            return base.GetChildCubbies();
        }

        #endregion REGION IComputable

        public override bool TransformToy(NScalingTransform deltaTransInWorld)
        {
            return false;   //Make sure that the WORLD transform belongs to the instrument. 
        }


        /// <summary>
        /// Uses the identity when no instrument is attached, otherwise a copy of InstTrans.
        /// </summary>
        public override void AdjustCloudsWedgedCloudToCloudBaseTransforms(NScalingTransform trans)
        {
            NScalingTransform worldToBaseTrans = new NScalingTransform();

            var inst = GetInstrument();
            if (inst == null)
            {
                worldToBaseTrans.SetIdentity();
            }
            else
            {
                worldToBaseTrans = inst.InstTrans.MakeCopy();
            }

            // The change trans is applied as !worldToBaseTrans * !trans * worldToBaseTrans, to the
            // left of the existing wedged transform (or the identity if none).
            WedgedCloudToCloudBase =  (!worldToBaseTrans) * (!trans) * (worldToBaseTrans) * (GetWedgedCloudToCloudBaseOrIdentity());

        }


        //Does exactly what it appears to say, downgrades a measured cloud toy to a cloud toy.  
        //Obviously this is destructive to Instrument and Offset information which only a MeasuredCloudToy can track
        public CloudToy DowngradeMeasuredCloudToyToCloudToy()
        {
            // The CloudToy is filled through Set from this toy.
            CloudToy result = new CloudToy();
            result.Set(this);
            return result;
        }
    }
}
