using System;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Business
{
    /// <summary>
    /// Event to flag the request of adding a condition
    /// to the next command added, so all items that are
    /// being added to the business should have 
    /// it's dependencies watched.
    /// </summary>
    /// <seealso cref="RequestAddItemEvent" />
    public class RequestAddConditionEvent : RequestAddItemEvent
    {
        /// <summary>
        /// Active command to add the condition to.
        /// </summary>
        public BfKey ActiveCommand { get; set; }

        /// <summary>
        /// Passes null to the base and then sets DataType here, so the base value does not count.
        /// </summary>
        [JsonConstructor]
        public RequestAddConditionEvent(Type dataType, BfKey activeCommand)
            : base(null)
        {
            DataType = dataType;
            ActiveCommand = activeCommand;
        }
    }
}
