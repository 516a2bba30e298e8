/*
 * A service event carrying a single immutable Transform named Delta. It is set in the constructor
 * that Newtonsoft.Json is told to use for deserialization.
 */
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Preview
{
[System.Serializable]
public class ShowToolPreviewEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public ShowToolPreviewEvent (Transform delta)
    {
        Delta = delta;
    }

    [Newtonsoft.Json.JsonProperty]
    public Transform Delta { get; }
    }
}
