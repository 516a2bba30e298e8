/*
 * Maps each measured behaviour type to its own count limit setting and saves the whole map under
 * one key. The first call to SetDefaults builds the map with fixed starting limits. Later calls
 * reset each existing setting in place, so the dictionary object and references to its settings
 * survive a reset. A lookup returns null for a null or unlisted behaviour type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Newtonsoft.Json;
using GARSALIA.Core;
using GARSALIA.Data.Metrology;
using UI.Settings.Base;

namespace UI.Settings
{
    [Setting(SettingType.Application)]
    [Serializable]
    public class MeasurementCountLimits : ResettableSettingsBase, ISerializable
    {
        private GarsaliaThreadSafeDictionary<Type, MeasurementCountSetting> _settings;

        public MeasurementCountLimits()
        {
            SetDefaults();
        }

        public GarsaliaThreadSafeDictionary<Type, MeasurementCountSetting> Settings
        {
            get => _settings;
            private set => _settings = value;
        }

        /// <summary>
        /// Each call builds a new list. Adding to it or removing from it leaves Settings unchanged,
        /// but its items are the same setting objects.
        /// </summary>
        public List<MeasurementCountSetting> LimitSettings => Settings.Values.ToList();

        public void SetDefaults()
        {
            if (_settings == null)
            {
                // Each entry takes its display name from a fresh behaviour instance and its
                // starting limit from the number given. For example, lines start at 3 and cones,
                // tori and paraboloids at 9. All start disabled.
                Settings = new GarsaliaThreadSafeDictionary<Type, MeasurementCountSetting>
                {
                    [typeof(LineBehavior)] = new MeasurementCountSetting(new LineBehavior().DescriptiveName, 3),
                    [typeof(PlaneBehavior)] =
                        new MeasurementCountSetting(new PlaneBehavior().DescriptiveName, 4),
                    [typeof(CircleBehavior)] =
                        new MeasurementCountSetting(new CircleBehavior().DescriptiveName, 4),
                    [typeof(SlotBehavior)] =
                        new MeasurementCountSetting(new SlotBehavior().DescriptiveName, 7),
                    [typeof(EllipseBehavior)] =
                        new MeasurementCountSetting(new EllipseBehavior().DescriptiveName, 5),
                    [typeof(CylinderBehavior)] =
                        new MeasurementCountSetting(new CylinderBehavior().DescriptiveName, 6),
                    [typeof(SphereBehavior)] = new MeasurementCountSetting(new SphereBehavior().DescriptiveName,
                        5),
                    [typeof(ConeBehavior)] =
                        new MeasurementCountSetting(new ConeBehavior().DescriptiveName, 9),
                    [typeof(TorusBehavior)] = new MeasurementCountSetting(new TorusBehavior().DescriptiveName, 9),
                    [typeof(ParaboloidBehavior)] = new MeasurementCountSetting(
                        new ParaboloidBehavior().DescriptiveName, 9)
                };
            }
            else
            {
                // Each setting returns to the limit it was built or loaded with, and its flag is
                // cleared.
                foreach (var setting in Settings.Values)
                {
                    setting.SetDefaults();
                }
            }
        }

        public MeasurementCountSetting MeasurementLimitSettingForBehavior(Type behaviorType)
        {
            if (behaviorType == null)
                return null;

            // Only an exact type key matches here, with no subclass lookup. An unlisted type gives
            // null.
            if (!Settings.TryGetValue(behaviorType, out var _))
                return null;
            return Settings[behaviorType];
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Settings", Settings); 
        }

        protected MeasurementCountLimits(SerializationInfo info, StreamingContext context)
        {
            // Defaults come first so the map exists even if the stored data lacks "Settings". If
            // GetValue assigns the stored map, it replaces the defaults as a whole, and behaviour
            // types missing from the file get no entry.
            SetDefaults();
            info.GetValue("Settings", ref _settings);
        }
    }
}
