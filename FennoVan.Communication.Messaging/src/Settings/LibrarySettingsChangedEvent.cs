/*
 * Settings message holding the library folder path. It defaults to a Library folder under the app
 * data directory, or is copied from an ILibrarySettings.
 */
using LanreFen.FennoVan.Core.Framework;
using LanreFen.FennoVan.Core.Interfaces.Settings;
using System;

namespace FennoVan.Communication.Messaging.Settings
{
    [Serializable]
    public class LibrarySettingsChangedEvent : Messaging.Settings.SettingsChangedEvent, ILibrarySettings
    {
        public string LibraryFolderPath { get; set; } = FennoVanConstants.GetAppDataDirectory("Library");

        public LibrarySettingsChangedEvent()
        {
        }

        public LibrarySettingsChangedEvent(ILibrarySettings settings)
        {
            LibraryFolderPath = settings.LibraryFolderPath;
        }
    }
}
