using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Sensors
{
/// <summary>
/// No data; the type is the command.
/// </summary>
[System.Serializable]
// used to connect the sensor to the sensor system (e.g. T-Scan to Alrinor-Tracker)
public class ConnectTrackerEvent
    : SensorEvent
{
    }
}
