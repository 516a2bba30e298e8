/*
 * A service event carrying one ProgramExecutionCommandType value in CommandType.
 */
using FennoVan.Communication.Interfaces;

namespace FennoVan.Communication.Messaging.Services.UI
{
public class RequestProgramExecutionEvent
    : ServiceEvent
{
    public ProgramExecutionCommandType CommandType { get; set; }
    }
}
