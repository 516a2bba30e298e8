/*
 * An execution event reporting IsRunning and IsPaused as two flags; the class sets each
 * independently and does not tie one to the other.
 */
using System;
using FennoVan.Communication.Interfaces;

namespace FennoVan.Communication.Messaging.Services.Execution
{
[System.Serializable]
public class StateChangedEvent
    : ExecutionEvent
{
    public bool IsRunning { get; set; }

        public bool IsPaused { get; set; }
    }
}
