/*
 * Holds best-fit alignment settings: the base settings plus an auto-correspondence match
 * tolerance, which Set copies and SetDefaults initializes.
 */
using System.Runtime.Serialization;

namespace GARSALIA.Data.Metrology
{
    [System.Serializable]
    public class AlignmentBestFitSettings : AlignmentSettingsBase
    {
        public double AutoCorrespondMatchTolerance;

        public AlignmentBestFitSettings()
        {
            SetDefaults();
        }
        public AlignmentBestFitSettings(AlignmentBestFitSettings source)
        {
            Set(source);
        }
        public void Set(AlignmentBestFitSettings source)
        {
            base.Set(source);
            AutoCorrespondMatchTolerance = source.AutoCorrespondMatchTolerance;
        }

        [OnDeserializing]
        protected void SetDefaults(StreamingContext c = new StreamingContext())
        {
            base.SetDefaults(c);
            // Because SetDefaults runs on deserializing, a stream that lacks this field keeps
            // 0.25.
            AutoCorrespondMatchTolerance = 0.25;
        }
    }
}
