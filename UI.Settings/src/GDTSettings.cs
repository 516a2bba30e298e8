/*
 * Application-level GD&T options: whether extraction is enabled, the evaluation method and a
 * cross-section tolerance. The values persist through ISerializable under fixed entry names. Both
 * constructors start from RestoreDefaults, so a new instance and a loaded one begin from the same
 * defaults. Changing either of the first two options publishes ApplicationOptionChanged, while the
 * tolerance only goes through SetProperty. Two static helpers reach a check toy's
 * CrossSectionCriteria by reflection.
 */
using GARSALIA.CAD;
using GARSALIA.Data.Metrology;
using GARSALIA.GDT;
using Newtonsoft.Json;
using System;
using System.Reflection;
using System.Runtime.Serialization;
using UI.Interfaces.Data;
using UI.Settings.Base;

namespace UI.Settings
{
    [Serializable]
    [Setting(SettingType.Application)]
    public class GDTSettings : OverwriteSettingsProfile<GDTSettings>, ISerializable, IGDTProfile
    {
        bool _enableGDTExtract;
        GDTEvaluationMethods _gdtEvaluationMethod;
        double _crossSectionCriteriaTolerance = 0.0394; //1 mm

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These entry names must match the names read back in the protected constructor.
            info.AddValue("EnableGDTExtract", _enableGDTExtract);
            info.AddValue("GDTEvaluationMethod", _gdtEvaluationMethod);
            info.AddValue("CrossSectionCriteriaTolerance", _crossSectionCriteriaTolerance);
        }

        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        protected GDTSettings(SerializationInfo info, StreamingContext context)
        {
            // Defaults are set first, and the stored values are then read over them.
            RestoreDefaults();
            info.GetValue("EnableGDTExtract", ref _enableGDTExtract);
            info.GetValue("GDTEvaluationMethod", ref _gdtEvaluationMethod);
            info.GetValue("CrossSectionCriteriaTolerance", ref _crossSectionCriteriaTolerance);
        }

        public GDTSettings()
        {
            RestoreDefaults();
        }
        public bool EnableGDTExtract
        {
            get { return _enableGDTExtract; }
            set
            {
                // Publishes only when SetProperty returns true, and listeners receive a null
                // payload.
                if (SetProperty(ref _enableGDTExtract, value))
                {
                    Aggregator.GetEvent<ApplicationOptionChanged>().Publish(null);
                }
            }
        }

        public GDTEvaluationMethods GDTEvaluationMethod
        {
            get { return _gdtEvaluationMethod; }
            set
            {
                if (SetProperty(ref _gdtEvaluationMethod, value))
                {
                    Aggregator.GetEvent<ApplicationOptionChanged>().Publish(null);
                }
            }
        }

        public double CrossSectionCriteriaTolerance
        {
            get { return _crossSectionCriteriaTolerance; }
            set { SetProperty(ref _crossSectionCriteriaTolerance, value); }
        }

        public static void SetCrossSectionCriteriaValue(GDTCheckToy checkToy, double? newValue)
        {
            // The property is looked up by name on the runtime type, so any check toy type that
            // declares CrossSectionCriteria works. When no such property is found, the call throws
            // instead of silently doing nothing.
            var prop = checkToy.GetType().GetProperty("CrossSectionCriteria");
            if (prop == null)
            {
                throw new System.InvalidOperationException("Could not find matching property...");
            }

            prop.SetValue(checkToy, newValue);
        }

        public static double? GetCrossSectionCriteriaValue(GDTCheckToy checkToy)
        {
            var prop = checkToy.GetType().GetProperty("CrossSectionCriteria");
            // Returns null both when the property is missing and when its value is not a double.
            return prop?.GetValue(checkToy) as double?;
        }
        #region Settings Profile
        public override ulong FileSchema { get; protected set; }
        protected override ulong CodeSchema
        {
            get { return _codeSchema; }
        }
        const int _codeSchema = 0;

        [OnDeserialized]
        void OnDeserialized(StreamingContext context)
        {
            // FileSchema is not among the serialized entries, so each loaded instance is stamped
            // with the code schema, 0.
            FileSchema = _codeSchema;
        }
        public void RestoreDefaults()
        {
            _enableGDTExtract = true;
            _gdtEvaluationMethod = GDTEvaluationMethods.MaximumMaterialCondition;
            // 0.0394 × 25.4 ≈ 1.0, so the tolerance is held in inches.
            _crossSectionCriteriaTolerance = 0.0394; //1 mm
        }
        #endregion
    }
}
