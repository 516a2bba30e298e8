/*
 * A service event holding overlay text, an OverlayMode and an optional BfKey id.
 */
using System;
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.UI
{
[System.Serializable]
public class RequestShowOverlayEvent
    : ServiceEvent
{
    public RequestShowOverlayEvent ()
    {
    }

        /// <summary>
        /// Passing text also selects OverlayMode.PlainText. The parameterless constructor leaves
        /// Mode at its enum default.
        /// </summary>
        public RequestShowOverlayEvent(string text)
        {
            Text = text;
            Mode = OverlayMode.PlainText;
        }

    public BfKey Id { get; set; }

        public string Text { get; set; }

        public OverlayMode Mode { get; set; }
    }
}
