/*
 * One behaviour's measurement count limit: a display name, a limit, an enabled flag, and the limit
 * it started with so SetDefaults can restore it. The values live in the base class's Get/Set
 * storage. Serialization writes all four fields by name and reads them back in the protected
 * constructor.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Newtonsoft.Json;
using UI.Settings.Base;

namespace UI.Settings
{
    [Setting(SettingType.Application)]
    [Serializable]
    public class MeasurementCountSetting : ResettableSettingsBase, ISerializable
    {
        /// <summary>
        /// Readonly and set only in the constructors, so changing MeasurementLimit or resetting
        /// never changes what the default is.
        /// </summary>
        private readonly int _defaultLimit;

        /// <summary>
        /// A new setting starts disabled unless told otherwise, which matches what SetDefaults
        /// restores.
        /// </summary>
        public MeasurementCountSetting(string measurementType, int measurementLimit, bool isEnabled=false)
        {
            MeasurementLimitType = measurementType;
            MeasurementLimit = measurementLimit;
            _defaultLimit = measurementLimit;
            IsEnabled = isEnabled;
        }

        public string MeasurementLimitType
        {
            get => Get<string>();
            // Private, so the display name cannot change after construction.
            private set => Set(value);
        }

        public int MeasurementLimit
        {
            get => Get<int>();
            set => Set(value);
        }
        public bool IsEnabled
        {
            get => Get<bool>();
            set => Set(value);
        }



        /// <summary>
        /// Example: a cone setting built with 9 and later raised to 12 returns to 9 and is disabled
        /// again.
        /// </summary>
        public void SetDefaults()
        {
            MeasurementLimit = _defaultLimit;
            IsEnabled = false;
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("MeasurementLimitType", MeasurementLimitType);
            info.AddValue("IsEnabled", IsEnabled);
            info.AddValue("MeasurementLimit", MeasurementLimit);
            info.AddValue("DefaultLimit", _defaultLimit);
        }

        protected MeasurementCountSetting(SerializationInfo info, StreamingContext context)
        {
            MeasurementLimitType = info.GetValueSafe<string>("MeasurementLimitType");
            IsEnabled = info.GetValueSafe<bool>("IsEnabled");
            MeasurementLimit = info.GetValueSafe<int>("MeasurementLimit");
            // The default is saved beside the limit, so a reset restores the value the settings were
            // first built with; a file written before it was saved falls back to the stored limit.
            _defaultLimit = info.GetValueSafe<int?>("DefaultLimit") ?? MeasurementLimit;
        }
    }
}
