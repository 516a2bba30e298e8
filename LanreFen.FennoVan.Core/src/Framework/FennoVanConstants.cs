using LanreFen.FennoVan.Core.Extensions;

namespace LanreFen.FennoVan.Core.Framework
{
    /// <summary>
    /// Fixed names and folders of the FennoVan application.
    /// </summary>
    public static class FennoVanConstants
    {
        public const string ApplicationName = "FennoVan";

        /// <summary>The folder directoryName below the user's FennoVan app data folder, created if missing.</summary>
        public static string GetAppDataDirectory(string directoryName)
        {
            return PathExtensions.GetAppDataDirectory(ApplicationName, directoryName);
        }

        /// <summary>The folder directoryName below the install folder, created if missing.</summary>
        public static string GetInstallDirectory(string directoryName)
        {
            return PathExtensions.GetInstallDirectory(directoryName);
        }
    }
}
