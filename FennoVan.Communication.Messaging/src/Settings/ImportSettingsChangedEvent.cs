/*
 * Settings message holding the import auto-rename switch, on by default. Json.NET deserializes it
 * through the parameterless constructor.
 */
using LanreFen.FennoVan.Core.Interfaces.Settings;
using System;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Settings
{
    [Serializable]
    public class ImportSettingsChangedEvent : Messaging.Settings.SettingsChangedEvent, IImportSettings
    {
        public bool AutoRename { get; set; } = true;

        [JsonConstructor]
        public ImportSettingsChangedEvent() { }

        public ImportSettingsChangedEvent(IImportSettings settings)
        {
            AutoRename = settings.AutoRename;
        }
    }
}
