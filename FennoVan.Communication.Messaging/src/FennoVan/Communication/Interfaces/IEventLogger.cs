using FennoVan.Communication.Logging;
using FennoVan.Communication.Messaging;

namespace FennoVan.Communication.Interfaces
{
    /// <summary>
    /// Writes events to a log and reads back saved logs.
    /// </summary>
    public interface IEventLogger
    {
        /// <summary>
        /// Logs the supplied data event. This can be one of a type of events which are relevant to the model.
        /// </summary>
        /// <param name="bfEvent"></param>
        void Log(Event bfEvent);

        /// <summary>
        /// Turns logging on or off; the flag is passed in, not toggled.
        /// </summary>
        void Enable(bool enabled);
        /// <summary>
        /// Reads a previously written log back from the given file.
        /// </summary>
        EventLog Load(string fileName);
    }
}
