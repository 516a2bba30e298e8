using FennoVan.Core.Data;
using Newtonsoft.Json;
using System;

namespace FennoVan.Communication.Messaging.Services.Metrology
{
    /// <summary>
    /// Event to ask Metrology to load database for a filename
    /// </summary>
    [Serializable]
    public class MetrologyRequestLoadEvent : ServiceEvent
    {
        /// <summary>
        /// This property is settable, and the JsonConstructor fills it from the "filename"
        /// argument.
        /// </summary>
        public string Filename { get; set; }

        [JsonConstructor]
        public MetrologyRequestLoadEvent(string filename)
        {
            Filename = filename;
        }
    }

    /// <summary>
    /// Event to ask Metrology to save database for a filename
    /// </summary>
    [Serializable]
    public class MetrologyRequestSaveEvent : ServiceEvent
    {
        public string Filename { get; set; }

        [JsonConstructor]
        public MetrologyRequestSaveEvent(string filename)
        {
            Filename = filename;
        }
    }

    /// <summary>
    /// Event to inform that Metrology has finished load database for a filename
    /// </summary>
    [Serializable]
    public class MetrologyLoadFinishedEvent : ServiceEvent
    {
        /// <summary>
        /// Carries no data. It is only a completion signal.
        /// </summary>
        public MetrologyLoadFinishedEvent()
        {
        }
    }

    /// <summary>
    /// Event to request cad model from Metrology
    /// </summary>
    [Serializable]
    public class MetrologyRequestCadEvent : ServiceEvent
    {
        /// <summary>
        /// The parameterless constructor leaves Item null, so it must be set after construction.
        /// </summary>
        public Item Item { get; set; }

        public MetrologyRequestCadEvent()
        {
        }
    }

    /// <summary>
    /// Event with cad model as response to MetrologyRequestCadEvent
    /// </summary>
    [Serializable]
    public class MetrologyResponseCadEvent : ServiceEvent
    {
        public Item Item { get; set; }
        /// <summary>
        /// Raw CAD bytes. It stays null until it is set.
        /// </summary>
        public byte[] CadModel { get; set; }

        public MetrologyResponseCadEvent()
        {
        }
    }

    /// <summary>
    /// Carries no data. It signals that a load has finished.
    /// </summary>
    [Serializable]
    public class BfLoadFinishedEvent : ServiceEvent
    {
        public BfLoadFinishedEvent()
        {
        }
    }

    /// <summary>
    /// Asks for a load from the given file name.
    /// </summary>
    [Serializable]
    public class BfRequestLoadEvent : ServiceEvent
    {
        public string Filename { get; set; }

        [JsonConstructor]
        public BfRequestLoadEvent(string filename)
        {
            Filename = filename;
        }
    }

    /// <summary>
    /// Asks for a save to the given file name.
    /// </summary>
    [Serializable]
    public class BfRequestSaveEvent : ServiceEvent
    {
        public string Filename { get; set; }

        [JsonConstructor]
        public BfRequestSaveEvent(string filename)
        {
            Filename = filename;
        }
    }

    /// <summary>
    /// Carries no data. A PongEvent is the reply to it.
    /// </summary>
    [Serializable]
    public class PingEvent : ServiceEvent
    {
        [JsonConstructor]
        public PingEvent()
        {
        }
    }

    [Serializable]
    public class PongEvent : ServiceEvent
    {
        [JsonConstructor]
        public PongEvent()
        {
        }

        /// <summary>
        /// The default is false unless the responder sets it.
        /// </summary>
        public bool CanRunMetrologyExternalComponent { get; set; }
    }

    [Serializable]
    public class RequestAppContextSwitchEvent : ServiceEvent
    {
        /// <summary>
        /// Asks the application to switch to the given AppContext.
        /// </summary>
        public RequestAppContextSwitchEvent(AppContext contextToChangeTo)
        {
            ChangeToContext = contextToChangeTo;
        }

        public AppContext ChangeToContext { get; set; }
    }
}
