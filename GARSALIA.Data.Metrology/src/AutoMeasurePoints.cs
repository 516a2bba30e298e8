/*
 * Decides where new automatic point measurements go: into the last measurement cycle when one
 * exists, otherwise into the reference bucket, which is created if it is missing.
 */
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class AutoMeasurePoints : PointGroupMeasurement
    {
        public override string DescriptiveName => Strings.Automeasure;

        public override MetrologyBuildingToy GetMeasurementTarget()
        {
            PointGroupMeasurementCycle lastCycle = GetLastMeasurementCycle();
            if (lastCycle != null) return lastCycle;
            return GetReferenceBucketOrAdd();
        }

        public InputBucket GetReferenceBucketOrAdd()
        {
            return GetPrescribedChildsToyOrAdd(AgentData.referenceBucket) as InputBucket;
        }
    }
}
