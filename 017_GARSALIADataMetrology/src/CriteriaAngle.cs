using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class CriteriaAngle : CriteriaDouble
    {
        public CriteriaAngle()
        {
        }

        public CriteriaAngle(CriteriaAngle source) : base(source)
        {
        }

        /// <summary>
        /// Unwrap the angle crit values so that delta isn't > 180. typically used after GUI changes. If calling this you *MUST* recompute the delta!
        /// </summary>
        public void UnwrapAngles(bool angleRepresentation360=false)
        {
            Nominal?.UnwrapAngle(angleRepresentation360);
            Actual?.UnwrapAngle(angleRepresentation360);
            Delta?.UnwrapAngle(angleRepresentation360);
        }
    }
}
