/*
 * A service event that pairs a JointSet with the BfKey of a machine. Both properties are
 * getter-only and are set once in the constructor, which Newtonsoft.Json also uses when
 * deserializing.
 */
using FennoVan.Communication.Interfaces;
using LanreFen.FennoVan.Core.Data;
using LanreFen.FennoVan.Core.Math;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Preview
{
[System.Serializable]
public class ShowMachinePreviewEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public ShowMachinePreviewEvent (JointSet jointSet, BfKey machineId)
    {
        JointSet = jointSet;
        MachineId = machineId;
    }

    [Newtonsoft.Json.JsonProperty]
    public JointSet JointSet { get; }

    [Newtonsoft.Json.JsonProperty]
    public BfKey MachineId { get; }
    }
}
