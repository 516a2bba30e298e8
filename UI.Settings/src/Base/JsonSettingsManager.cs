/*
 * Saves settings objects to disk and loads them back, and provides a JSON serializer that keeps
 * type names and shared references in the object graph. JsonSerializer writes indented JSON with
 * type and reference metadata. On reading, it accepts only types that DeserializationBinder
 * reports as saved. JsonSettingsManager maps each settings class to a file under
 * Globals.SettingsFilePath and writes one segment keyed by the class name. It writes to a
 * temporary file first and then moves it over the target. On load it reads the header first, so
 * the settings object can handle its schema through LoadNew before the segments are read. Both
 * methods skip the disk during unit tests, log any exception and report failure by returning
 * false.
 */
using System.IO.Compression;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using GARSALIA.Core;
using GARSALIA.Logging;
using System;
using System.IO;
using System.Runtime.Serialization;
using UI.Injection;

namespace UI.Settings.Base
{
    public class JsonSerializer : ISerializer
    {
        public void Serialize(Stream stream, object graph)
        {
            MemoryTraceWriter memoryTraceWriter = new MemoryTraceWriter();
            // TypeNameHandling.Objects writes a $type entry for each object so derived types come
            // back as themselves, and PreserveReferencesHandling.All writes $id/$ref entries so an
            // object reached twice, or through a cycle, is read back as a single instance.
            var jsonText = Newtonsoft.Json.JsonConvert.SerializeObject(graph, Formatting.Indented,
                new JsonSerializerSettings
                {
                    TraceWriter = memoryTraceWriter,
                    TypeNameHandling = TypeNameHandling.Objects,
                    TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,  // easier to remove and reference version changes
                    PreserveReferencesHandling = PreserveReferencesHandling.All              // keep track of same object in graph across serialization/anywhere
                }); 
            // The buffer is sized to the whole text, and leaveOpen is true, so disposing the
            // writer flushes into the caller's stream without closing it.
            using (var writer = new StreamWriter(stream, System.Text.Encoding.UTF8, jsonText.Length, true))
            {
                writer.Write(jsonText);   
            }
        }

        public TType Deserialize<TType>(Stream stream) where TType : class
        {
            // The resolver is only looked up when an IoC container is current; ExitOnError is
            // turned off while reading and set back to true after a read that completes.
            var assemblyResolver = IoC.Current?.Container.GetInstance<IAssemblyResolver>();
            if (assemblyResolver != null)
            {
                assemblyResolver.ExitOnError = false;
            }

            // Byte-order-mark detection is off and leaveOpen is true; ReadToEnd takes everything
            // from the stream's current position, and the caller keeps ownership of the stream.
            var strmRdr = new StreamReader(stream, System.Text.Encoding.UTF8, false, 1024, true);
            var text = strmRdr.ReadToEnd();
            
            // The type and reference settings must match Serialize, or the $type and $id/$ref
            // metadata would not be honoured; with CheckAdditionalContent false, text after the
            // first JSON value is ignored instead of raising an error.
            var data = Newtonsoft.Json.JsonConvert.DeserializeObject<TType>(text,
                                       new JsonSerializerSettings
                                       {
                                           TypeNameHandling = TypeNameHandling.Objects,
                                           TypeNameAssemblyFormatHandling = TypeNameAssemblyFormatHandling.Simple,   // easier to remove and reference version changes
                                           PreserveReferencesHandling = PreserveReferencesHandling.All,              // keep track of same object in graph
                                           SerializationBinder = new SavedTypesJsonBinder(),                         // only the types the program saves
                                           CheckAdditionalContent = false
                                       });
            if (assemblyResolver != null)
            {
                assemblyResolver.ExitOnError = true;
            }

            return data;
        }

        /// <summary>Resolves a written type name as Newtonsoft does, then refuses a type the program does not save.</summary>
        private sealed class SavedTypesJsonBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The base binder turns the assembly and type name into a Type; the saved-type
                // check then rejects any other type and stops the read by throwing.
                var type = base.BindToType(assemblyName, typeName);
                if (!DeserializationBinder.IsSavedType(type))
                {
                    throw new JsonSerializationException("Type " + typeName + ", " + assemblyName + " is not one the program saves");
                }

                return type;
            }
        }
    }

    public static class JsonSettingsManager
    {
        /// <summary>
        /// This logger is used for errors, while the one below logs each file being saved or
        /// loaded.
        /// </summary>
        private static readonly GARSALIA.Logging.ILogIt Logger = LogItFactory.Instance.GetLogger("Settings");

        private static readonly ILogIt logger = LogItFactory.Instance.GetLogger("JsonSettingsManager");

        /// <summary>
        /// Returns true only when the new file has been written and moved into place;
        /// fileExistsAlready tells the caller whether the target was there when checked, and with
        /// overwrite false an existing file is left alone and false is returned.
        /// </summary>
        public static bool SaveSettings<TSettingsClass>(TSettingsClass settingsObject, out bool fileExistsAlready,
            string nameMarker = null, bool overwrite = true) where TSettingsClass : class, ISettingsSchema
        {
            fileExistsAlready = false;
            if (Globals.InUnitTest)
            {
                return false;
            }
            try
            {
                var settingsFile = BuildFileName<TSettingsClass>(nameMarker);

                fileExistsAlready = File.Exists(settingsFile);
                if (fileExistsAlready && !overwrite)
                {
                    return false;
                }

                // Writing to a sibling .tmp file first means a failed Save leaves any earlier
                // settings file untouched; FileMode.Create truncates a stale temp file left
                // behind.
                var tempFile = settingsFile + ".tmp";
                if (!fileExistsAlready)
                {
                    var dirName = Path.GetDirectoryName(settingsFile);
                    if (!Directory.Exists(dirName))
                    {
                        Directory.CreateDirectory(dirName);
                    }
                }

                using (Stream stm = new FileStream(tempFile, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    logger.Info("Saving: " + settingsFile);
                    // The segment key is the class's short Name, which RetrieveSettings uses to
                    // find the header and the segment again.
                    var fileSettings = new SegmentedSettingsFile();
                    fileSettings.Segments.Add(new FileSegment
                    {
                        key = typeof(TSettingsClass).Name, data = settingsObject, schema = settingsObject.FileSchema
                    });
                    if (fileSettings.Save(stm) == false)
                    {
                        throw new SerializationException("Unable to save out " + typeof(TSettingsClass).Name + " to " +
                                                         settingsFile);
                    }
                }

                // File.Move throws when the destination exists, so the old file is deleted first;
                // if the delete fails, false is returned and the temp file stays on disk.
                if (fileExistsAlready)
                {
                    try
                    {
                        System.IO.File.Delete(settingsFile);
                    }
                    catch (Exception e)
                    {
                        Logger.Error("Error deleting settings file " + settingsFile + ".", e);
                        return false;
                    }
                }

                File.Move(tempFile, settingsFile);

                return true;
            }
            // io or security
            catch (Exception e)
            {
                Logger.Error("Error saving settings file for settings class=" + typeof(TSettingsClass).Name +
                             ", nameMarker=" + nameMarker + ".", e);
                return false;
            }
        }

        /// <summary>
        /// On every path settingsObject ends up non-null: a fresh instance on failure, in unit
        /// tests or when no file exists, and also when the loaded segment does not cast to the
        /// class. True means the file was found and either LoadNew accepted its schema or its
        /// segment was loaded.
        /// </summary>
        public static bool RetrieveSettings<TSettingsClass>(out TSettingsClass settingsObject,
            string nameMarker = null) where TSettingsClass : class, ISettingsSchema, new()
        {
            if (Globals.InUnitTest)
            {
                settingsObject = new TSettingsClass();
                return false;
            }

            try
            {
                var settingsFile = BuildFileName<TSettingsClass>(nameMarker);
                if (File.Exists(settingsFile))
                {
                    settingsObject = new TSettingsClass();
                    using (Stream stm = new FileStream(settingsFile, FileMode.Open, FileAccess.Read,
                               FileShare.Read))
                    {
                        logger.Info("Loading: " + settingsFile);
                        var fileSettings = new SegmentedSettingsFile();
                        // Only the header is read here; a null header returns false, and
                        // settingsObject is then the new instance created above.
                        var fileHeader = fileSettings.LoadHeader(stm);
                        if (fileHeader == null)
                        {
                            return false;
                        }

                        var name = typeof(TSettingsClass).Name;
                        var hdr = fileHeader.FindHeader(name);
                        // A missing header entry makes hdr null, and the exception that follows is
                        // caught below. When LoadNew returns true, the instance is returned as it
                        // is and the segment data is not read.
                        if (settingsObject.LoadNew(hdr.segmentSchema))
                        {
                            return true;
                        }
                        // Load continues from the stream position after the header and uses the
                        // header already read.
                        if (fileSettings.Load(stm, fileHeader) == false)
                        {
                            throw new SerializationException();
                        }
                        // The as-cast gives null when the segment holds another type, and that
                        // null is replaced with a default instance below.
                        settingsObject = fileSettings.FindSegment(name).data as TSettingsClass;
                    }
                    if (settingsObject == null)
                    {
                        settingsObject = new TSettingsClass();
                    }

                    return true;
                }

                settingsObject = new TSettingsClass();
                return false;
            }
            // serializationException, securityException, io
            catch (Exception e)
            {
                Logger.Error("Error retrieving settings file for settings class=" + typeof(TSettingsClass).Name +
                             ", nameMarker=" + nameMarker + ".", e);
                settingsObject = new TSettingsClass();
                return false;
            }
        }

        /// <summary>
        /// For a class named AppSettings and nameMarker "main" the file is
        /// ".AppSettings.main.settings" under Globals.SettingsFilePath; a null or whitespace marker
        /// gives ".AppSettings.settings". Only Name is used, without namespace, so classes with the
        /// same name share a file.
        /// </summary>
        public static string BuildFileName<TSettingsClass>(string nameMarker = null) where TSettingsClass : class
        {
            string settingsFile = null;
            if (!string.IsNullOrWhiteSpace(nameMarker))
            {
                settingsFile = "." + typeof(TSettingsClass).Name + "." + nameMarker + ".settings";
            }
            else
            {
                settingsFile = "." + typeof(TSettingsClass).Name + ".settings";
            }

            settingsFile = Path.Combine(Globals.SettingsFilePath, settingsFile);
            return settingsFile;
        }
    }
}
