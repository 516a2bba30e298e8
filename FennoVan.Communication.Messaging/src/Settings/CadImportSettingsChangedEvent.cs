/*
 * Settings message carrying the CAD library folders and the import database file. It can be filled
 * from default app-data and install locations or copied from any ICadImportSettings.
 */
using LanreFen.FennoVan.Core.Framework;
using LanreFen.FennoVan.Core.Interfaces.Settings;
using System;

namespace FennoVan.Communication.Messaging.Settings
{
    [Serializable]
    public class CadImportSettingsChangedEvent : Messaging.Settings.SettingsChangedEvent, ICadImportSettings
    {
        public string CadLibraryFolderPath { get; set; } = FennoVanConstants.GetAppDataDirectory("CadLibrary");
        public string SystemCadLibraryFolderPath { get; set; } = FennoVanConstants.GetInstallDirectory("SystemCadLib");
        /// <summary>
        /// The file name is joined with a backslash, so the default path uses Windows separators.
        /// </summary>
        public string CadImportDbFile { get; set; } = FennoVanConstants.GetAppDataDirectory("CadLibrary") + "\\cadDB.dat";

        public CadImportSettingsChangedEvent()
        {
        }

        /// <summary>
        /// Property initializers run before this body, so the default directory lookups still
        /// happen and are then overwritten. A null settings argument throws.
        /// </summary>
        public CadImportSettingsChangedEvent(ICadImportSettings settings)
        {
            CadLibraryFolderPath = settings.CadLibraryFolderPath;
            SystemCadLibraryFolderPath = settings.SystemCadLibraryFolderPath;
            CadImportDbFile = settings.CadImportDbFile;
        }
    }
}
