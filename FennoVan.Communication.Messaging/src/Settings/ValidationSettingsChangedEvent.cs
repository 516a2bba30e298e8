/*
 * Settings message holding the validation switch, on by default. It can also be copied from an
 * IValidationSettings instance.
 */
using System;
using LanreFen.FennoVan.Core.Interfaces.Settings;

namespace FennoVan.Communication.Messaging.Settings
{
    [Serializable]
    public class ValidationSettingsChangedEvent : Messaging.Settings.SettingsChangedEvent, IValidationSettings
    {
        public bool EnableValidation { get; set; } = true;

        public ValidationSettingsChangedEvent()
        {
        }

        public ValidationSettingsChangedEvent(IValidationSettings settings)
        {
            EnableValidation = settings.EnableValidation;
        }
    }
}
