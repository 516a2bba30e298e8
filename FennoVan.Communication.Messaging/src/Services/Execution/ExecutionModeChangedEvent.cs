/*
 * An execution event carrying one settable ExecutionMode value, and using ServiceEvent's default
 * visitor dispatch.
 */
using System;
using LanreFen.FennoVan.Core.Services.Execution;

namespace FennoVan.Communication.Messaging.Services.Execution
{
[System.Serializable]
public class ExecutionModeChangedEvent
    : ExecutionEvent
{
    
    public ExecutionMode Mode { get; set; }
    }
}
