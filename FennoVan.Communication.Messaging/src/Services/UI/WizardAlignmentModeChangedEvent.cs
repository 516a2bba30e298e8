/*
 * A service event carrying one read-only Enabled flag, taken from the constructor's state
 * argument.
 */
using FennoVan.Communication.Interfaces;
using Newtonsoft.Json;

namespace FennoVan.Communication.Messaging.Services.UI
{
[System.Serializable]
public class WizardAlignmentModeChangedEvent
    : ServiceEvent
{
    public WizardAlignmentModeChangedEvent (bool state)
    {
        Enabled = state;
    }

        public bool Enabled { get; }
    }
}
