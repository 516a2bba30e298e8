/*
 * Writes events as serialized lines to a file named by the time of day while logging is enabled,
 * and reads such a file back into an EventLog. Enable(true) opens a fresh file, and Log appends
 * one flushed line per event. Enable(false) only stops writing and leaves the file open.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FennoVan.Communication.Interfaces;
using FennoVan.Communication.Messaging;
using Common.Logging;
using LanreFen.FennoVan.Core.Services.Serialization;

namespace FennoVan.Communication.Logging
{
    internal class EventLogger:IEventLogger
    {
        private readonly ISerializer _serializer;
        private readonly ILog _logger;
        private StreamWriter _writer;
        private const string _extension = "bfelog";
        private bool _enalbed;

        public EventLogger(ISerializer serializer ,ILog logger)
        {
            _serializer = serializer;
            _logger = logger;
        }

        private void OpenFile()
        {
            try
            {
                // Closes any earlier file first, so each Enable(true) starts a new file.
                if(_writer!=null)
                {
                    _writer.Flush();
                    _writer.Close();
                    _writer.Dispose();
                }
                // The name uses the local time of day, so 14:30:05 gives EventLog_143005.bfelog in
                // the working directory. FileMode.Create overwrites a file of the same name, so
                // enabling twice within one second reuses and truncates the file.
                var fileName = "EventLog_" + DateTime.Now.ToString("HHmmss") + "." + _extension;
                var fileStream = File.Open(fileName, FileMode.Create, FileAccess.Write);
                _writer = new StreamWriter(fileStream);
            }
            catch (Exception e)
            {
                // Open errors are logged, not rethrown.
                _logger.Error(f => f("Event log creation failed"), e);
            }
        }
        
        /// <summary>
        /// While enabled, writes the event as one serialized line (the entries Load reads back).
        /// </summary>
        public void Log(Event bfEvent)
        {
            if (!_enalbed || _writer == null) return;
            // Events the serializer cannot handle are skipped without notice.
            if (_serializer.TrySerialize(bfEvent, out var line))
            {
                // Locks the writer so that lines from concurrent callers do not interleave.
                // Flushing each line keeps the file complete up to the last logged event.
                lock (_writer)
                {
                    _writer.WriteLine(line);
                    _writer.Flush();
                }
            }
        }

        public void Enable(bool enabled)
        {
            _enalbed = enabled;
            if (enabled)
            {
                OpenFile();
            }
        }

        public EventLog Load(string fileName)
        {
            // A file that cannot be read gives an empty log rather than an error.
            if (_serializer.TryReadMultiEntryFile(out List<Event> evts,fileName))
            {
                return new EventLog(evts);
            }
            else
            {
                return new EventLog();
            }
        }
    }
}
