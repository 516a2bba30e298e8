using GARSALIA.Core;
using System.Runtime.Serialization;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// This class contains additional alignment settings for relationship alignments.
    /// </summary>
    [System.Serializable]
    public class AlignmentRelationshipSettings : AlignmentSettingsBase
    {
        /// <inheritdoc cref="RigidTransformOptimizer.UseDirectSearch"/>
        public bool UseDirectSearch;

        /// <summary>
        /// Removed AngularTolerance from <see cref="AlignmentSettingsBase"/> and put it here.
        /// </summary>
        public ToleranceDouble AngularTolerance;

        /// <summary>
        /// pre-AngularTolerance settings have a valid tolerance here.
        /// </summary>
        private double AngularErrorTolerance = double.MinValue;

        /// <summary>
        /// Empty constructor calls SetDefaults()
        /// </summary>
        public AlignmentRelationshipSettings()
        {
            // The base constructor calls only the base SetDefaults because these methods are not
            // virtual, so this call is what creates AngularTolerance. Without it, AngularTolerance
            // stays null.
            SetDefaults();
        }

        /// <summary>
        /// Copies <paramref name="source"/>.
        /// </summary>
        /// <param name="source"></param>
        public AlignmentRelationshipSettings(AlignmentRelationshipSettings source)
        {
            // Defaults come first because Set copies into the existing AngularTolerance and
            // Tolerance objects rather than creating them.
            SetDefaults();
            Set(source);
        }

        /// <summary>
        /// Copies <paramref name="source"/>.
        /// </summary>
        /// <param name="source"></param>
        public void Set(AlignmentRelationshipSettings source)
        {
            base.Set(source);
            UseDirectSearch = source.UseDirectSearch;
            AngularTolerance.Set(source.AngularTolerance);
        }

        /// <summary>
        /// Set default values on these settings.
        /// </summary>
        [OnDeserializing]
        protected void SetDefaults(StreamingContext c = default)
        {
            base.SetDefaults(c);
            UseDirectSearch = false;
            AngularTolerance = new ToleranceDouble(1.0);
            // double.MinValue marks "no legacy value". Only a stream written before
            // AngularTolerance existed overwrites it.
            AngularErrorTolerance = double.MinValue;
        }

        /// <summary>
        /// Puts back the AngularTolerance value into AngularTolerance if it's from a pre-AngularTolerance tolerance setting.
        /// </summary>
        protected override void OnDeserialized()
        {
            // The base runs first so the legacy Tolerance value is also moved before this class
            // does its own fixup.
            base.OnDeserialized();
            if (AngularErrorTolerance.IsEqualWithinTolerance(double.MinValue) == false)
            {
                AngularTolerance.SetHigh(AngularErrorTolerance);
                // The sentinel is restored so that a second call cannot apply the legacy value
                // twice.
                AngularErrorTolerance = double.MinValue;
            }
        }
    }
}
