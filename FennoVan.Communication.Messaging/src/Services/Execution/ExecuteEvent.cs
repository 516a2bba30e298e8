/*
 * An execution event whose only payload is the BfKey held in CommandId.
 */
using LanreFen.FennoVan.Core.Data;

namespace FennoVan.Communication.Messaging.Services.Execution
{
[System.Serializable]
public class ExecuteEvent
    : ExecutionEvent
{
    public BfKey CommandId { get; set; }
    }
}
