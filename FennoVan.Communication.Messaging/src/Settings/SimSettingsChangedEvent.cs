/*
 * Settings message with no fields. The copying constructor ignores its argument, so both
 * constructors yield the same empty event.
 */
using LanreFen.FennoVan.Core.Interfaces.Settings;
using System;

namespace FennoVan.Communication.Messaging.Settings
{
    [Serializable]
    public class SimSettingsChangedEvent : Messaging.Settings.SettingsChangedEvent, ISimSettings
    {
        public SimSettingsChangedEvent()
        {
        }

        public SimSettingsChangedEvent(ISimSettings settings)
        {
        }
    }
}
