/*
 * Stores which unit imported CAD models are assumed to use and turns each unit value into a
 * localized label. The constructor calls LoadDefaults, which assigns millimetres through the
 * property setter. Because of that, construction itself can publish ApplicationOptionChanged.
 * After JSON loading, OnDeserialized only stamps the file schema, because there is a single schema
 * and nothing to migrate.
 */
using System;
using Newtonsoft.Json;
using UI.Localization;
using GARSALIA.CAD;
using UI.Settings.Base;

namespace UI.Settings
{
    [Setting(SettingType.Application)]
    public class CADSettings : OverwriteSettingsProfile<CADSettings>
    {
        public CADSettings()
        {
            LoadDefaults();
        }

        private CADModelUnits _preferredImportCADModelUnits;
        public CADModelUnits PreferredImportCADModelUnits
        {
            get => _preferredImportCADModelUnits;
            set
            {
                // The event is published only when SetProperty returns true, so assigning the
                // value already held notifies nobody. Every listener receives a null payload and
                // must reread the settings it cares about.
                if (SetProperty(ref _preferredImportCADModelUnits, value))
                    SettingsViewModelBase.Aggregator.GetEvent<ApplicationOptionChanged>().Publish(null);
            }
        }


        public override ulong FileSchema { get; protected set; }
        private const int _codeSchema = 0;
        protected override ulong CodeSchema => _codeSchema;

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserialized(System.Runtime.Serialization.StreamingContext context)
        {
            // The code schema is 0 and no older layout exists, so loading just marks the data as
            // current without touching any field.
            FileSchema = _codeSchema;
        }

        public void LoadDefaults()
        {
            PreferredImportCADModelUnits = CADModelUnits.Millimeter;
        }

        public static string GetStringForCADModelUnit(CADModelUnits unit)
        {
            switch (unit)
            {
                case CADModelUnits.Unknown:
                    // Unknown gives an empty label rather than an exception, so a model with no
                    // declared unit can still be shown.
                    return "";
                case CADModelUnits.Millimeter:
                    return Strings.Millimeters;
                case CADModelUnits.Centimeter:
                    return Strings.Centimeters;
                case CADModelUnits.Meter:
                    return Strings.Meters;
                case CADModelUnits.Kilometer:
                    return Strings.CADSettingsViewModel_GetStringForCADModelUnit_Kilometers;
                case CADModelUnits.Point:
                    return Strings.CADSettingsViewModel_GetStringForCADModelUnit_Points;
                case CADModelUnits.Pica:
                    return Strings.CADSettingsViewModel_GetStringForCADModelUnit_Picas;
                case CADModelUnits.Inch:
                    return Strings.Inches;
                case CADModelUnits.Foot:
                    return Strings.Feet;
                case CADModelUnits.Yard:
                    return Strings.CADSettingsViewModel_GetStringForCADModelUnit_Yards;
                case CADModelUnits.Mile:
                    return Strings.CADSettingsViewModel_GetStringForCADModelUnit_Miles;
                default:
                    // Any value without a case throws, including an integer cast to the enum
                    // outside its named members. A new enum member needs its own case here.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
