/*
 * A sensor event with no fields of its own; its type is the whole message.
 */
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
[System.Serializable]
public class DisconnectEvent
    : SensorEvent

{
    }
}
