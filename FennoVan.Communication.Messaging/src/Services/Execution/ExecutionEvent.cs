/*
 * The common base for the execution events; it adds nothing to ServiceEvent.
 */
using System;
using FennoVan.Communication.Interfaces;

namespace FennoVan.Communication.Messaging.Services.Execution
{
[System.Serializable]
public class ExecutionEvent
    : ServiceEvent
{
    }
}
