using GARSALIA.Core;
using System.Runtime.Serialization;

namespace GARSALIA.Data.Metrology
{
    /// <summary>
    /// This is the underlying class for holding the alignment settings in <see cref="Internal.ShapeAlignmentLogic"/>
    /// and <see cref="Internal.NetworkAlignmentLogic"/>.
    /// </summary>
    [System.Serializable]
    public class AlignmentSettingsBase
    {
        /// <summary>
        /// The <see cref="ToleranceDouble"/> used for error limits on the produced alignment.
        /// This member variable is named poorly.  It should be ErrorTolerance.
        /// </summary>
        public ToleranceDouble Tolerance;

        /// <summary>
        /// created with original serialization would be AngularErrorTolerance used to be in meters in radians
        /// when I changed them to use ToleranceDouble value that is not available until after construction
        /// so I'm saving off the value and converting it after all the object construction is done.
        /// </summary>
        private double ErrorTolerance = double.MinValue;
        /// <summary>
        /// If true, the best-fit alignment will vary scales.
        /// </summary>
        public bool VaryScale;
        /// <summary>
        /// AlignmentGridXYZ must make ?GridToy_Vector? instead of ?GridToy_XYZ?
        /// </summary>
        public bool MakeVectorGroup;

        /// <summary>
        /// Empty constructor calls SetDefaults().
        /// </summary>
        public AlignmentSettingsBase()
        {
            // GetDefaultTolerance is virtual and runs here, before any derived constructor body.
            // This is how NetworkAlignmentSettings gets a ToleranceDoubleHighOnly.
            SetDefaults();
        }

        /// <summary>
        /// Copies <paramref name="source"/>.
        /// </summary>
        /// <param name="source"></param>
        public AlignmentSettingsBase(AlignmentSettingsBase source) : this()
        {
            // this() must run first so Tolerance exists before Set copies into it.
            Set(source);
        }

        /// <summary>
        /// Set tolerance.
        /// </summary>
        /// <param name="tolerance"></param>
        public void SetTolerance(double tolerance)
        {
            Tolerance.SetHigh(tolerance);
        }

        /// <summary>
        /// Copies <paramref name="source"/>.
        /// </summary>
        /// <param name="source"></param>
        public void Set(AlignmentSettingsBase source)
        {
            MakeVectorGroup = source.MakeVectorGroup;
            VaryScale = source.VaryScale;
            // This copies into the existing Tolerance object, so the field keeps the instance that
            // GetDefaultTolerance created for this class.
            Tolerance.Set(source.Tolerance);
        }

        /// <summary>
        /// Set default values.
        /// </summary>
        [OnDeserializing]
        protected void SetDefaults(StreamingContext c = default)
        {
            // As [OnDeserializing] this runs before fields are read back. Fields missing from an
            // older stream keep these defaults, and ErrorTolerance keeps its sentinel.
            MakeVectorGroup = false;
            VaryScale = false;
            Tolerance = GetDefaultTolerance(0.005); // same for angular and translation tolerance.
            ErrorTolerance = double.MinValue;
        }

        /// <summary>
        /// Puts back old values from the serializer.
        /// </summary>
        /// <param name="ctxt"></param>
        [OnDeserialized]
        protected void OnDeserialized(StreamingContext ctxt)
        {
            // The attribute-bound method is not virtual. Forwarding to the virtual overload lets
            // derived classes add their own fixups after load.
            OnDeserialized();
        }

        /// <summary>
        /// for children to override.
        /// </summary>
        protected virtual void OnDeserialized()
        {
            // A value other than double.MinValue can only come from an older stream. It becomes
            // the high limit, and the sentinel is reset so repeating the call does nothing.
            if (ErrorTolerance.IsEqualWithinTolerance(double.MinValue) == false)
            {
                Tolerance.SetHigh(ErrorTolerance);
                ErrorTolerance = double.MinValue;
            }
        }

        /// <summary>
        /// This is overridden to be a high only tolerance for some inheritors.
        /// </summary>
        /// <param name="defaultTol"></param>
        /// <returns></returns>
        protected virtual ToleranceDouble GetDefaultTolerance(double defaultTol)
        {
            return new ToleranceDouble(defaultTol);
        }
    }

    /// <summary>
    /// This class is a holder for the alignment settings of an <see cref="Internal.NetworkAlignmentLogic"/>.
    /// </summary>
    [System.Serializable]
    public class NetworkAlignmentSettings : AlignmentSettingsBase
    {
        /// <summary>
        /// Overridden to simply return a ToleranceDoubleHighOnly
        /// </summary>
        /// <param name="defaultTol"></param>
        /// <returns></returns>
        protected override ToleranceDouble GetDefaultTolerance(double defaultTol)
        {
            // This runs from the base constructor and during deserialization, before this class's
            // constructor body, so it must not depend on instance state.
            return new ToleranceDoubleHighOnly(defaultTol);
        }

        /// <summary>
        /// Empty constructor.
        /// </summary>
        public NetworkAlignmentSettings()
        {
        }


        /// <summary>
        /// Copy a source.
        /// </summary>
        /// <param name="settingsBase"></param>
        public NetworkAlignmentSettings(AlignmentSettingsBase settingsBase) // 6/30/2022 added, because it doesn't have ToleranceDoubleHighOnly .
        {
            // Set copies into the high-only tolerance made by GetDefaultTolerance. The next line
            // then rebuilds Tolerance from the copied HighTol alone.
            Set(settingsBase);

            // this converts it to ToleranceDoubleHighOnly
            Tolerance = new ToleranceDoubleHighOnly(Tolerance.HighTol);
        }
    }
}
