/*
 * Prompt requests for a user, built on the request-response events: a plain text prompt that can
 * be blocking, a yes/no prompt built on it, and a yes/no prompt with predefined content. The Guid
 * constructors rebuild an event with a known ResponseId, which keeps a reply matched to its
 * request.
 */
using System;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.RequestResponse
{
    [System.Serializable]
    public class PromptYesNoEvent : PromptEvent
    {

        public PromptYesNoEvent(string text)
                                : base(text)
        {
            this.Text = text;
        }

        /// <summary>
        /// Json.NET uses this constructor, so a deserialised answer keeps the request's ResponseId
        /// rather than getting a new one.
        /// </summary>
        [JsonConstructor]
        public PromptYesNoEvent(Guid responseId, bool yes) : base(responseId)
        {
            Yes = yes;
        }

        public bool Yes { get; set; }
    }

    [System.Serializable]
    public class PromptEvent : RequestResponseEvent
    {
        public bool Blocking { get; set; } = true;

        public PromptEvent(string text, bool blocking = true)
            : base(Guid.NewGuid())
        {
            this.Text = text;
            this.Blocking = blocking;
        }

        [JsonConstructor]
        public PromptEvent(Guid responseId) : base(responseId)
        {
        }

        public string Text { get; set; }
    }

    [System.Serializable]
    public class PromptPredefinedYesNoEvent : RequestResponseEvent
    {
        public PromptPredefinedYesNoEvent(PromptContent content)
                                   : base(Guid.NewGuid())
        {
            Content = content;
        }

        /// <summary>
        /// Reuses an existing id, so the reply is matched to that earlier request.
        /// </summary>
        public PromptPredefinedYesNoEvent(PromptContent content, Guid requestId)
            : base(requestId)
        {
            Content = content;
        }

        [JsonConstructor]
        public PromptPredefinedYesNoEvent(Guid responseId, bool yes) : base(responseId)
        {
            Yes = yes;
        }

        public string ItemName { get; set; }

        public PromptContent Content { get; set; }

        public BfKey ItemId { get; set; }

        public bool Yes { get; set; }
    }
}
