using System;
using System.Collections.Generic;
using GARSALIA.Core;
using GARSALIA.Fitting;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// Livens an instrument with a set of variables to facilatate solving it to match measurements.
    /// </summary>
    public class InstrumentVariableCoupler : IVariables
    {
        
        /// <summary>
        /// Step sizes the solver uses for each variable: three for translation, three for rotation,
        /// and one for scale when VaryScale is set.
        /// </summary>
        public double PerturbLength { get; set; } = 0.0001;
        public double PerturbAngle { get; set; } = 0.0001;
        public double PerturbScale { get; set; } = 0.0001;

        public NScalingTransform DeltaTrans { get; set; } = new NScalingTransform();

        /// <summary>
        /// The constructor
        /// </summary>
        /// <param name="inst">the instrumemt to be coupled</param>
        public InstrumentVariableCoupler(Instrument inst)
        {
            this.inst = inst;
            // Taken once at construction. Every later SetFromXVariables composes its delta onto
            // this snapshot, not onto the current pose, so setting the same x twice gives the same
            // pose.
            OriginalInstrumentTransform = inst.InstTrans.MakeCopy();
            InstrumentDeltaTransInWorldFromLastPosition = new NScalingTransform();    // initialize to identity
        }
        

        /// <summary>
        /// Gets or sets if the scale should be varied as part of the solution
        /// </summary>
        public bool VaryScale { get; set; }

        /// <summary>
        /// Gets the instrument coupled to this object
        /// </summary>
        public Instrument InstrumentCoupled { get => inst; }

        /// <summary>
        /// This is to support scaling when relative to the measured value
        /// </summary>
        /// <returns></returns>
        public double[] GetXVariablePerturbationValues()
        {
            // The order must match GetXVariables and SetFromXVariables: x, y, z, rX, rY, rZ, then
            // scale.
            List<double> result = new List<double>() { PerturbLength, PerturbLength, PerturbLength, PerturbAngle, PerturbAngle, PerturbAngle };
            if (VaryScale)
                result.Add(PerturbScale);
            return result.ToArray();
        }

        public double[] GetXVariables()
        {
            // Reports the last delta set, so a solver restart resumes from the current solution
            // and not from identity.
            return GetXVariables(DeltaTrans);
        }

        public double[] GetXVariables(NScalingTransform delta)
        {
            // Works on a copy because RemoveScale changes the transform it is called on.
            var deltaCopy = delta.MakeCopy();
            var scale = deltaCopy.RemoveScale();
            var pos = deltaCopy.GetTranslation();
            var rot = deltaCopy.GetRotation();
            // The array has 6 entries, or 7 with scale. The length must agree with
            // GetXVariableCount.
            List<double> result = new List<double>() { pos.x, pos.y, pos.z, rot.rX, rot.rY, rot.rZ };
            if (VaryScale)
                result.Add(scale);
            return result.ToArray();
        }

        /// <summary>
        /// The single-argument form always records the step taken from the previous pose.
        /// </summary>
        public void SetFromXVariables(double[] x)
        {
            SetFromXVariables(x, true);
        }

        public void SetFromXVariables(double[] x, bool storeDelta)
        {
            // Snapshot taken before the pose changes, so the step between calls can be derived
            // afterwards.
            var lastInstPos = inst.InstTrans.MakeCopy();
            NScalingTransform delta = new NScalingTransform();
            delta.SetTranslation(new NVector(x[0], x[1], x[2]));
            delta.SetRotation(new NAngleVector(x[3], x[4], x[5]));
            // x[6] is read only when VaryScale is set. A 6-element array is enough otherwise.
            if (VaryScale)
                delta.InsertScale(x[6]);

            this.DeltaTrans = delta;
            // The delta is applied on the left, in world coordinates, to the original pose.
            // Accumulated deltas are never chained.
            inst.InstTrans = this.DeltaTrans * OriginalInstrumentTransform;
            inst.InstTrans.Normalize();

            if (storeDelta)
            {
                // Step from the previous pose to the new one: new * inverse(old). With storeDelta
                // false the last recorded step is kept.
                InstrumentDeltaTransInWorldFromLastPosition = inst.InstTrans * !lastInstPos;
                InstrumentDeltaTransInWorldFromLastPosition.Normalize();
            }
        }

        /// <summary>
        /// Must stay consistent with the lengths of the perturbation and variable arrays.
        /// </summary>
        public int GetXVariableCount()
        {
            if (!VaryScale)
                return 6;
            return 7;
        }

        /// <summary>
        /// Only valid if SetFromXVariables(..) has been called to update the parameters of the instrument. 
        /// This function obtains the transformation that has been applied to the instrument, which moves the
        /// instrument left when the instrument is stationary.
        /// </summary>
        /// <returns></returns>
        public NScalingTransform GetInstrumentDeltaTransInWorldFromLastPosition()
        {
            return InstrumentDeltaTransInWorldFromLastPosition;
        }


        private Instrument inst { get; set; }
        private NScalingTransform OriginalInstrumentTransform { get; set; }

        /// <summary>
        /// this represents a change in the location of the instrument when the instrument is stationary. The solution to the equations
        /// are unknown to us at first, so we setup these xVarables and change the instument accordingly. This object gives us
        /// access to what the instruments RELATIVE position is.  Since instrument is thought to be stationary, the relative
        /// movement consists of an appartent movement of everything down stream, and everyting else in the world.
        /// </summary>
        private NScalingTransform InstrumentDeltaTransInWorldFromLastPosition { get; set; }

    }
}
