/*
 * A service event carrying one Block flag, set by the constructor and settable afterwards.
 */
using FennoVan.Communication.Interfaces;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.Updating
{
[System.Serializable]
public class BlockUpdateEngineEvent
    : ServiceEvent
{
    public BlockUpdateEngineEvent (bool block)
    {
        Block = block;
    }


        public bool Block { get; set; }
    }
}
