/*
 * Saves and loads settings objects as binary-serialized files in the per-user roaming
 * application-data folder, with one file for each settings type and optional name marker. Both
 * public methods get the path from BuildFileName. Both do nothing when the unit-test flag is set,
 * and both report success as a bool instead of throwing. Saving writes a ".new" sibling file and
 * then swaps it into place. Loading switches off the resolver's exit-on-error flag while it runs
 * and deletes a file it cannot read.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using GARSALIA.Core;
using GARSALIA.Logging;
using UI.Injection;

namespace UI.Settings.Base
{
    public static class SettingsManager
    {
        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("SettingsManager");
        /// <summary>
        /// Returns true only when the file was written. fileExistsAlready tells whether a target
        /// file was found; when overwrite is false, an existing file is left alone and false is
        /// returned.
        /// </summary>
        public static bool SaveSettings<TSettingsClass>(TSettingsClass settingsObject, out bool fileExistsAlready, string nameMarker = null, bool overwrite = true) where TSettingsClass : class
        {
            fileExistsAlready = false;
            if (GARSALIA.Core.Globals.InUnitTest)
            {
                return false;
            }
            try
            {
                var fileName = BuildFileName<TSettingsClass>(nameMarker);

                fileExistsAlready = File.Exists(fileName);
                if (fileExistsAlready)
                {
                    if (!overwrite)
                    {
                        return false;
                    }
                }
                else
                {
                    if (!Directory.Exists(Path.GetDirectoryName(fileName)))
                    {
                        Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                    }
                }

                IFormatter formatter = new BinaryFormatter();
                // Serializing into a separate ".new" file means a failure inside Serialize leaves
                // the current settings file untouched.
                using (var stream = new FileStream(fileName + ".new", FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    formatter.Serialize(stream, settingsObject);
                }

                if (fileExistsAlready)
                {
                    try
                    {
                        // File.Move throws if the destination exists, so the old file must be
                        // removed before the rename.
                        File.Delete(fileName);
                    }
                    catch (Exception e)
                    {
                        logger.Debug("Error deleting settings file " + fileName, e);
                        return false;
                    }
                }

                File.Move(fileName + ".new", fileName);

                return true;
            }
            catch (Exception e)
            {
                // With a debugger attached, execution stops here so save errors get noticed;
                // otherwise they are only logged at debug level.
                if (Debugger.IsAttached)
                {
                    Debugger.Break();
                }

                logger.Debug("Error saving settings file for settings class=" + typeof(TSettingsClass).Name + ", nameMarker=" + nameMarker, e);
                return false;
            }
        }

        /// <summary>
        /// Returns true only when an existing file was read; otherwise settingsObject is a new
        /// default instance. If the stored object is of a different type, the "as" cast yields null
        /// while true is still returned.
        /// </summary>
        public static bool RetrieveSettings<TSettingsClass>(out TSettingsClass settingsObject, string nameMarker = null) where TSettingsClass : class, new()
        {
            if (GARSALIA.Core.Globals.InUnitTest)
            {
                settingsObject = new TSettingsClass();
                return false;
            }

            // With exit-on-error off, type-resolution failures during deserialization surface as
            // exceptions caught below; the finally block turns the flag back on.
            var r = IoC.GetInstance<IAssemblyResolver>();
            if (r != null)
            {
                r.ExitOnError = false;
            }

            try
            {
                var fileName = BuildFileName<TSettingsClass>(nameMarker);

                if (File.Exists(fileName))
                {
                    IFormatter formatter = new BinaryFormatter { Binder = new DeserializationBinder(null) };
                    using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
                    {
                        settingsObject = formatter.Deserialize(stream) as TSettingsClass;
                    }

                    return true;
                }

                settingsObject = new TSettingsClass();
                return false;
            }
            catch (Exception)
            {
                // A file that fails to load is deleted, so later calls fall back to defaults
                // instead of failing again.
                try
                {
                    var fileName = BuildFileName<TSettingsClass>(nameMarker);
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                }
                catch
                {
                    settingsObject = new TSettingsClass();
                    return false;
                }

                settingsObject = new TSettingsClass();
                return false;
            }
            finally
            {
                if (r != null)
                {
                    r.ExitOnError = true;
                }
            }
        }

        private static string BuildFileName<TSettingsClass>(string nameMarker = null) where TSettingsClass : class
        {
            string settingsFilename = null;
            // Type AppSettings with marker "left" gives ".AppSettings.left.settings"; a null or
            // whitespace marker gives ".AppSettings.settings".
            if (!string.IsNullOrWhiteSpace(nameMarker))
            {
                settingsFilename = "." + typeof(TSettingsClass).Name + "." + nameMarker + ".settings";
            }
            else
            {
                settingsFilename = "." + typeof(TSettingsClass).Name + ".settings";
            }

            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Contoso Measurement", "Inspire", "Settings", settingsFilename);
        }
    }
}
