/*
 * A service event carrying one read-only BfKey. The JsonConstructor attribute lets Newtonsoft.Json
 * rebuild it through the constructor, because the getter-only property has no setter to fill.
 */
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.GoPro
{
[System.Serializable]
public class OpenGoProModeEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public OpenGoProModeEvent (BfKey objectToAttachTo)
    {
        ObjectToAttachTo = objectToAttachTo;
    }

    [Newtonsoft.Json.JsonProperty]
    public BfKey ObjectToAttachTo { get; }

    }
}
