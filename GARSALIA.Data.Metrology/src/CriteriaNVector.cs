/*
 * Holds a vector criterion as optional nominal, actual and delta vectors, with delta derived as
 * actual minus nominal. Besides the Scale, SetDataOnly and IsEqual chains, MapToFrame expresses it
 * in another frame. It can also split itself into scalar CriteriaLength and CriteriaAngle parts,
 * either Cartesian or cylindric. The InFrame variants map first and then split the mapped copy.
 */
using GARSALIA.Core;
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class CriteriaNVector : Criteria
    {
        private NVector nominal = null;
        private NVector actual = null;
        private NVector delta = null;

        public NVector Nominal
        {
            get { return nominal; }
            set { nominal = value; }
        }

        public NVector Actual
        {
            get { return actual; }
            set { actual = value; }
        }

        public NVector Delta
        {
            get { return delta; }
            set { delta = value; }
        }

        #region constructor

        public CriteriaNVector()
        {
        }

        /// <summary>
        /// Each vector is copied with MakeCopy, whereas SetDataOnly assigns the source's instances.
        /// </summary>
        public CriteriaNVector(CriteriaNVector source) : base(source)
        {
            Nominal = source.Nominal?.MakeCopy();
            Actual = source.Actual?.MakeCopy();
            Delta = source.Delta?.MakeCopy();
        }

        #endregion constructor

        /// <summary>
        /// Uses NVector's subtraction operator; a missing vector clears Delta and returns false.
        /// </summary>
        public override bool ComputeDelta()
        {
            if (Nominal == null || Actual == null)
            {
                Delta = null;
                return false;
            }
            Delta = Actual - Nominal;
            return true;
        }

        public override void Scale(double s)
        {
            base.Scale(s);
            Nominal?.Scale(s);
            Actual?.Scale(s);
            Delta?.Scale(s);
        }

        /// <summary>
        /// Assigns the source's vector references directly, so both criteria share the same NVector
        /// instances afterwards.
        /// </summary>
        public override void SetDataOnly(Criteria source)
        {
            base.SetDataOnly(source);

            if (!(source is CriteriaNVector src)) return;
            Nominal = src.Nominal;
            Actual = src.Actual;
            Delta = src.Delta;
        }

        public void GetComponentCriteriaInFrame(NTransform frameOfReference, out CriteriaLength x, out CriteriaLength y, out CriteriaLength z, out CriteriaLength mag)
        {
            var tmp = MapToFrame(frameOfReference);
            tmp.GetComponentCriteria(out x, out y, out z, out mag);
        }

        public void GetComponentCriteriaCylindricInFrame(NTransform frameOfReference, out CriteriaLength r, out CriteriaAngle theta, out CriteriaLength z, out CriteriaLength mag)
        {
            var tmp = MapToFrame(frameOfReference);
            tmp.GetComponentCriteriaCylindric(out r, out theta, out z, out mag);
        }

        /// <summary>
        /// Each component takes the matching x, y or z of the stored vectors, so Delta components
        /// are read from Delta as it stands and not recomputed. mag is the distance between actual
        /// and nominal, with nominal 0: Nominal (1,1,0) and Actual (4,5,0) give mag Actual 5 and
        /// Delta 5. The parts carry no Name or Tag.
        /// </summary>
        public void GetComponentCriteria(out CriteriaLength x, out CriteriaLength y, out
            CriteriaLength z, out CriteriaLength mag)
        {
            x = new CriteriaLength { Nominal = Nominal?.x, Actual = Actual?.x, Delta = Delta?.x };
            y = new CriteriaLength { Nominal = Nominal?.y, Actual = Actual?.y, Delta = Delta?.y };
            z = new CriteriaLength { Nominal = Nominal?.z, Actual = Actual?.z, Delta = Delta?.z };
            mag = new CriteriaLength();
            // Without both vectors, mag is left with all values null.
            if (Nominal == null || Actual == null) return;
            mag.Actual = (Actual - Nominal).Length();
            mag.Nominal = 0;
            mag.ComputeDelta();
        }

        /// <summary>
        /// Nominal and actual are converted to cylindric form first. Delta is the difference of
        /// those cylindric values, not a conversion of the stored Cartesian Delta. mag still uses
        /// the Cartesian distance, as in GetComponentCriteria.
        /// </summary>
        public void GetComponentCriteriaCylindric(out CriteriaLength r, out
            CriteriaAngle theta, out CriteriaLength z, out CriteriaLength mag)
        {
            var nominalCyl = Nominal == null ? null : new NVectorCylindric(Nominal);
            var actualCyl = Actual == null ? null : new NVectorCylindric(Actual);
            NVectorCylindric delta = null;
            if (nominalCyl != null && actualCyl != null)
            {
                delta = actualCyl - nominalCyl;
            }
            r = new CriteriaLength
            {
                Nominal = nominalCyl?.r,
                Actual = actualCyl?.r,
                Delta = delta?.r
            };
            theta = new CriteriaAngle
            {
                Nominal = nominalCyl?.theta,
                Actual = actualCyl?.theta,
                Delta = delta?.theta
            };
            z = new CriteriaLength
            {
                Nominal = nominalCyl?.z,
                Actual = actualCyl?.z,
                Delta = delta?.z
            };

            mag = new CriteriaLength();
            if (Nominal == null || Actual == null) return;
            mag.Actual = (Actual - Nominal).Length();
            mag.Nominal = 0;
            mag.ComputeDelta();
        }

        /// <summary>
        /// Returns a new criteria without Name or Tag. Nominal and Actual are multiplied by the
        /// transform obtained with the ! operator, and Delta is recomputed from the mapped vectors
        /// instead of being transformed itself.
        /// </summary>
        public CriteriaNVector MapToFrame(NTransform frameOfReference)
        {
            NTransform invFrame = !frameOfReference;
            var newCriteria = new CriteriaNVector();
            if (Nominal != null)
            {
                newCriteria.Nominal = (invFrame * Nominal);
            }
            if (Actual != null)
            {
                newCriteria.Actual = (invFrame * Actual);
            }
            newCriteria.ComputeDelta();
            return newCriteria;
        }

        protected override bool IsEqual(Criteria obj)
        {
            if (!(obj is CriteriaNVector nvectorEntry))
            {
                return false;
            }
            if (!base.IsEqual(obj))
            {
                return false;
            }

            return ((nvectorEntry.Actual.IsEqualWithinTolerance(Actual)) &&
                    (nvectorEntry.Nominal.IsEqualWithinTolerance(Nominal)) &&
                    (nvectorEntry.Delta.IsEqualWithinTolerance(Delta)));
        }
    }
}
