using System;
using FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.StatusObjects.ErrorObjects;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Model
{
    /// <summary>
    /// This event is used to load the repository. It 
    /// will either have an entire repository or a filename,
    /// NOT BOTH!
    /// </summary>
    /// <seealso cref="ServiceEvent" />
    [Serializable]
    public class LoadRepositoryEvent : ServiceEvent
    {
        /// <summary>
        /// The get-only properties are set only through the JsonConstructor. The parameterless
        /// constructor leaves both of them null.
        /// </summary>
        [JsonProperty]
        public Repository Repository { get; }

        [JsonProperty]
        public string FileName { get; }

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        public LoadRepositoryEvent()
        {

        }

        /// <summary>
        /// Creates an instance of this class.
        /// </summary>
        /// <param name="repository">Root repository.</param>
        /// <param name="fileName">Repository filename.</param>
        [JsonConstructor]
        public LoadRepositoryEvent(Repository repository, string fileName)
        {
            // Nothing here enforces that only one of repository and fileName is set, so the
            // receiver has to check which one is present.
            Repository = repository;
            FileName = fileName;
        }
    }
}
