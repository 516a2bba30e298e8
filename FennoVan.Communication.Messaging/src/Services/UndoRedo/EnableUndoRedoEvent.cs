/*
 * A service event carrying one Enable flag, set through the constructor that Newtonsoft.Json uses
 * for deserialization.
 */
using FennoVan.Communication.Interfaces;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.UndoRedo
{
[System.Serializable]
public class EnableUndoRedoEvent
    : ServiceEvent
{
    [Newtonsoft.Json.JsonConstructor]
    public EnableUndoRedoEvent (bool enable)
    {
        Enable = enable;
    }

        public bool Enable { get; set; }
    }
}
