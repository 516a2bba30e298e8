using System;
using GARSALIA.Core;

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
            Nominal = angleRepresentation360 ? Nominal?.UnwrapAngle360() : Nominal?.UnwrapAngle180();
            Actual = angleRepresentation360 ? Actual?.UnwrapAngle360() : Actual?.UnwrapAngle180();
            Delta = angleRepresentation360 ? Delta?.UnwrapAngle360() : Delta?.UnwrapAngle180();
        }
    }
}
