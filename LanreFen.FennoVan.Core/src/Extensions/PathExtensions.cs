using System;
using System.IO;
using System.Reflection;

namespace LanreFen.FennoVan.Core.Extensions
{
    /// <summary>
    /// Utilities for determining folder paths
    /// </summary>
    public static class PathExtensions
    {
        /// <summary>
        /// Determine a path below the current user's ApplicationData path
        /// </summary>
        /// <param name="appName"></param>
        /// <param name="directoryName"></param>
        /// <returns></returns>
        public static string GetAppDataDirectory(string appName, string directoryName)
        {
            // Creates both the application folder and the subfolder if they are missing. Example
            // result: ApplicationData\appName\directoryName.
            return GetOrCreateFolderPath(GetOrCreateFolderPath(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), appName), directoryName);
        }

        /// <summary>
        /// Determine a path below the installation path
        /// </summary>
        /// <param name="directoryName"></param>
        /// <returns></returns>
        public static string GetInstallDirectory(string directoryName = null)
        {
            // When no name is given, the install folder is returned as is and nothing is created.
            if (directoryName == null)
                return Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location);

            return GetOrCreateFolderPath(Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location), directoryName);
        }

        public static string GetOrCreateFolderPath(string path, string directoryName)
        {
            // A null or empty base makes the result relative to the current working directory.
            if (string.IsNullOrEmpty(path))
                path = string.Empty;

            string directoryPath = Path.Combine(path, directoryName);

            // CreateDirectory also creates any missing parents. A folder that already exists is
            // left alone.
            if (!Directory.Exists(directoryPath))
                Directory.CreateDirectory(directoryPath);

            return directoryPath;
        }
    }
}
