/*
 * A service event carrying one immutable double, Delta. Newtonsoft.Json restores it through the
 * annotated constructor, because the property has no setter.
 */
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Preview
{
[System.Serializable]
public class ShowJointPreviewEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public ShowJointPreviewEvent (double delta)
    {
        Delta = delta;
    }

    [Newtonsoft.Json.JsonProperty]
    public double Delta { get; }

    }
}
