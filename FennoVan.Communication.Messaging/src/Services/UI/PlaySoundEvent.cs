/*
 * A service event naming one Jingle, set in the constructor and still settable later.
 */
using FennoVan.Communication.Interfaces;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.UI
{
[System.Serializable]
public class PlaySoundEvent
    : ServiceEvent
{
    public PlaySoundEvent (Jingle jingle)
    {
        Jingle = jingle;
    }


        public Jingle Jingle { get; set; }
    }
}
