/*
 * Play step that stores a measurement target as its MetrologyBuildingToy data and reads it back as
 * IMeasurementTarget.
 */
using System;

namespace GARSALIA.Data.Metrology
{
    [Serializable]
    public class PlayMeasurementTarget : PlayToyWithData<MetrologyBuildingToy>
    {
        public IMeasurementTarget GetMeasurementTarget()
        {
            return GetData() as IMeasurementTarget;
        }

        public void SetMeasurementTarget( IMeasurementTarget tgt )
        {
            // A target that is not a MetrologyBuildingToy is stored as null data.
            SetData( tgt as MetrologyBuildingToy );
        }

        public PlayMeasurementTarget()
        {
        }
    }
}
